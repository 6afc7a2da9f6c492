/*
 * Holds the save buckets: the framework's and those the project's delegate adds. Each value key
 * belongs to the bucket that registered it; a key made of a registered key and a suffix (e.g.
 * "CrossPromotionLocDay" + a location name) belongs to the bucket of that key. Values are written
 * to disk by Save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DradaVia.SaveData
{
    public class SaveDataManager
    {
        public interface IDelegate
        {
            /// <summary>
            /// The delegate appends its own buckets to the list it receives; they are then
            /// registered and loaded alongside the framework's buckets.
            /// </summary>
            void CreateProjectBuckets(List<BucketBase> bucketsToAdd);
        }

        private readonly List<BucketBase> m_buckets = new List<BucketBase>();
        /// <summary>
        /// Maps each registered value key to its owning bucket. It is filled by the buckets'
        /// AddKeys, and a key registered twice makes Add throw.
        /// </summary>
        private readonly Dictionary<string, BucketBase> m_keyBucketDict = new Dictionary<string, BucketBase>();

        public void Initialise(IDelegate del)
        {
            m_buckets.AddRange(new BucketBase[] { new BucketAds(), new BucketAudio(), new BucketBank(),
                new BucketCrossPromotion(), new BucketDevice(), new BucketGDPR(), new BucketHaptic(),
                new BucketMission(), new BucketPalette(), new BucketProducts(), new BucketRating(),
                new BucketSpecialOffer(), new BucketUseStats() });
            if (del != null)
            {
                del.CreateProjectBuckets(m_buckets);
            }

            // Each bucket registers its keys and loads in turn. Transfers run only in the second
            // loop, after every bucket is loaded, so a transfer sees its target's values already
            // read.
            foreach (BucketBase bucket in m_buckets)
            {
                bucket.AddKeys(m_keyBucketDict);
                bucket.Load();
            }
            foreach (BucketBase bucket in m_buckets)
            {
                bucket.TransferAnyKeysToAnotherBucket();
            }
        }

        public bool TryGetValue(string key, string storageKey, out string value)
        {
            value = null;
            BucketBase bucket = GetBucket(key);
            // The bucket stores the concatenated key, e.g. key "use_stats_plays" with storage key
            // "A" becomes "use_stats_playsA". An unknown key returns false with value null.
            return bucket != null && bucket.TryGetValue(key + storageKey, out value);
        }

        public void SetValue(string key, string storageKey, string value)
        {
            BucketBase bucket = GetBucket(key);
            if (bucket != null)
            {
                // When no bucket owns the key, GetBucket logs an error and the value is dropped.
                bucket.SetValue(key + storageKey, value);
            }
        }

        public void Save()
        {
            foreach (BucketBase bucket in m_buckets)
            {
                bucket.Save();
            }
            // Each bucket writes to PlayerPrefs only if it changed since its last save;
            // PlayerPrefs.Save then flushes everything to disk.
            PlayerPrefs.Save();
        }

        private BucketBase GetBucket(string key)
        {
            if (m_keyBucketDict.TryGetValue(key, out BucketBase bucket))
            {
                return bucket;
            }
            // Without an exact match, the longest registered key that starts the given key wins.
            // For example, with "GEMS" and "GEMS_X" both registered, "GEMS_X2" goes to the bucket
            // of "GEMS_X". Every registered key is checked on each such lookup.
            string longest = null;
            foreach (string registered in m_keyBucketDict.Keys)
            {
                if (key.StartsWith(registered) && (longest == null || registered.Length > longest.Length))
                {
                    longest = registered;
                }
            }
            if (longest == null)
            {
                Debug.LogError("SaveDataManager: no bucket holds the key " + key);
                return null;
            }
            return m_keyBucketDict[longest];
        }
    }
}
