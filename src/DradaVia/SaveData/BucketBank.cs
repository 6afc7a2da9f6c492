/*
 * Save-data bucket for the stored currency amount and a gift-registration value, grouped under the
 * bank bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketBank : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_BANK";

        public const string BANK_CURRENCY_AMMOUNT = "bank_currency_ammount";
        public const string BANK_CURRENCY_GIFT_REGISTRATION = "bank_currency_gift_registration";

        public BucketBank()
            : base()
        {
        }
        
        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// Both keys point back to this bucket, so a lookup by key finds it. Running this twice on
        /// one dictionary throws on the duplicate keys.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(BANK_CURRENCY_AMMOUNT, this);
            keyBucketDict.Add(BANK_CURRENCY_GIFT_REGISTRATION, this);
        }
    }
}
