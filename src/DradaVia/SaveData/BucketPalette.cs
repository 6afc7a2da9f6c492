/*
 * Save-data bucket keeping the colour-blind mode flag under the palette bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketPalette : BucketBase
    {
        const string BUCKET_KEY = "BUCKET_PALETTE";

        public const string COLOR_BLIND_ON = "COLOR_BLIND_ON";

        public BucketPalette()
            :   base()
        {
        }

        /// <summary>
        /// Registers the single flag key against this bucket after the base class's own keys.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(COLOR_BLIND_ON, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
