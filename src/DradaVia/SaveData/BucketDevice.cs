/*
 * Save-data bucket holding a single vendor ID key under the device bucket key.
 */
using System.Collections.Generic;


namespace DradaVia.SaveData
{
    public class BucketDevice : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_DEVICE";

        public const string VENDOR_ID = "vendor_id";

        public BucketDevice()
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
            keyBucketDict.Add(VENDOR_ID, this);
        }

        /// <summary>
        /// Overrides the load hook but only runs the base processing, so loaded device data is
        /// handled exactly as in BucketBase.
        /// </summary>
        protected override void ProcessDataFromDisk()
        {
            base.ProcessDataFromDisk();
        }
    }
}
