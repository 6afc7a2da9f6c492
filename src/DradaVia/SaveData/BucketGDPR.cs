/*
 * Save-data bucket for privacy consent; it keeps whether consent was given and when, under the
 * "GDPR" bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketGDPR : BucketBase
    {
        const string BUCKET_KEY = "GDPR";
        /// <summary>
        /// Both values end with an underscore, which is part of the key string registered below.
        /// </summary>
        public const string AGREED = "agreed_";
        public const string TIME_AGREED = "time_agreed_";

        public BucketGDPR()
            :   base()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(AGREED, this);
            keyBucketDict.Add(TIME_AGREED, this);
        }
    }
}
