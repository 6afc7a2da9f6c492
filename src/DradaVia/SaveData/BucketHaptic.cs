/*
 * Save-data bucket with one flag key for haptics, grouped under the haptic manager bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketHaptic : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_HAPTIC_MANAGER";
        
        public const string HAPTIC_ENABLED = "haptic_enabled";

        public BucketHaptic()
            :   base()
        {
        }

        /// <summary>
        /// Maps the haptic key to this bucket after the base keys, so the shared lookup resolves
        /// that key here.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(HAPTIC_ENABLED, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
