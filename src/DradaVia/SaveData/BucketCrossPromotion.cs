/*
 * Save-data bucket for cross-promotion state: boot counters, interstitial display records, banner
 * counters, and the hash, index and day values. Several constant names differ from their strings,
 * and the string, not the name, is the key that gets registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DradaVia.SaveData
{
    public class BucketCrossPromotion : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_CROSS_PROMOTION";

        public const string CROSSPROMO_BOOT_COUNTER = "interstitial_boot_counter";
        public const string CROSSPROMO_BOOT_FIRST = "interstitial_boot_first";
        public const string INTERSTITITAL_SHOWN_TIMESTAMP = "interstitial_shown_timestamp";
        public const string INTERSTITITAL_SHOWN_THIS_SESSION = "interstitial_shown_this_session";
        public const string CROSSPROMO_ADD_COUNTER = "banner_counter";
        public const string CROSSPROMO_ADD_FIRST = "banner_first";
        public const string PROMOTION_HASH = "CrossPromotionLocHash";
        public const string PROMOTION_INDEX = "CrossPromotionLocIndex";
        public const string PROMOTION_DAY = "CrossPromotionLocDay";

        /// <summary>
        /// This constructor has no explicit base() call, but C# still runs the parameterless base
        /// constructor implicitly.
        /// </summary>
        public BucketCrossPromotion()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// Registers nine keys. Their order differs from the declarations, which has no effect on a
        /// dictionary. A clash with another bucket's key string throws at Add.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(CROSSPROMO_BOOT_COUNTER, this);
            keyBucketDict.Add(CROSSPROMO_BOOT_FIRST, this);
            keyBucketDict.Add(INTERSTITITAL_SHOWN_TIMESTAMP, this);
            keyBucketDict.Add(INTERSTITITAL_SHOWN_THIS_SESSION, this);
            keyBucketDict.Add(CROSSPROMO_ADD_FIRST, this);
            keyBucketDict.Add(CROSSPROMO_ADD_COUNTER, this);
            keyBucketDict.Add(PROMOTION_HASH, this);
            keyBucketDict.Add(PROMOTION_INDEX, this);
            keyBucketDict.Add(PROMOTION_DAY, this);
        }
    }
}
