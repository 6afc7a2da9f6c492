/*
 * Save-data bucket for product state, an upgrade-restore flag and a video reward key, stored under
 * the products bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketProducts : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_PRODUCTS";

        public const string UPGRADE_RESTORE_REQUIRED = "upgrade_restore_required";
        /// <summary>
        /// This value ends with an underscore, and only this exact string is registered below, not
        /// any form with a suffix.
        /// </summary>
        public const string VIDEO_REWARD_KEY = "VIDEO_REWARD_KEY_";
        // Followed by a product code: the product is owned.
        public const string PURCHASED_PRODUCT = "purchased_product_";

        public BucketProducts()
            : base()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(UPGRADE_RESTORE_REQUIRED, this);
            keyBucketDict.Add(VIDEO_REWARD_KEY, this);
            keyBucketDict.Add(PURCHASED_PRODUCT, this);
        }
    }
}
