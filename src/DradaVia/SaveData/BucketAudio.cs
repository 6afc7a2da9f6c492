/*
 * Save-data bucket holding the music and sound-effect toggles under the "Audio" bucket key.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketAudio : BucketBase
    {
        const string BUCKET_KEY = "Audio";

        public const string MUSIC_ENABLED = "MUSIC_ENABLED";
        public const string SFX_ENABLED = "SFX_ENABLED";

        public BucketAudio()
            :   base()
        {
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// The base keys are registered first, then the two toggle keys, each mapped to this
        /// instance.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(MUSIC_ENABLED, this);
            keyBucketDict.Add(SFX_ENABLED, this);
        }
    }
}
