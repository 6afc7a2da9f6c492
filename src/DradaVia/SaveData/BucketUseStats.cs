/*
 * Save-data bucket for the use stats: boots, sessions, plays, the install time and the
 * interstitials watched.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
    public class BucketUseStats : BucketBase
    {
        /// <summary>
        /// The PlayerPrefs key under which BucketBase stores all of this bucket's values as one
        /// JSON object.
        /// </summary>
        const string BUCKET_KEY = "BUCKET_USE_STATS";

        public const string BOOTS = "use_stats_boots";
        public const string SESSIONS = "use_stats_sessions";
        public const string PLAYS = "use_stats_plays";
        public const string INSTALL_TIME = "use_stats_install_time";
        /// <summary>
        /// This key lacks the use_stats_ prefix of the others but still belongs here, because
        /// AddKeys below registers it.
        /// </summary>
        public const string INTERSTITIALS_WATCHED = "interstitials_watched";

        public BucketUseStats()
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
            // Add throws if another bucket has already registered any of these names, so
            // Initialise would fail partway through its loop.
            keyBucketDict.Add(BOOTS, this);
            keyBucketDict.Add(SESSIONS, this);
            keyBucketDict.Add(PLAYS, this);
            keyBucketDict.Add(INSTALL_TIME, this);
            keyBucketDict.Add(INTERSTITIALS_WATCHED, this);
        }
    }
}
