/*
 * Save-data bucket for ad state; it is stored under its own bucket key and claims three value
 * keys.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketAds : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_ADS";
        
        public const string ADS_WATCHED = "ads_watched";
        public const string FREE_NO_ADS_TIME = "free_no_ads_time";
        public const string HAS_PURCHASED_NO_ADS = "has_purchased_no_ads";

        public BucketAds()
            :   base()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// Maps each key to this bucket in the shared lookup. Dictionary.Add throws if another
        /// bucket has already claimed the same key.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(ADS_WATCHED, this);
            keyBucketDict.Add(FREE_NO_ADS_TIME, this);
            keyBucketDict.Add(HAS_PURCHASED_NO_ADS, this);
        }
    }
}
