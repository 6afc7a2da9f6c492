/*
 * Save-data bucket recording the rating key under its own bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketRating : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_RATING";

        public const string RATING_SHOWN = "RATING_SHOWN";

        public BucketRating()
            :   base()
        {
        }

        /// <summary>
        /// Registers the rating key for lookup after the base keys. Calling this twice on one
        /// dictionary throws, since Add rejects duplicates.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(RATING_SHOWN, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
