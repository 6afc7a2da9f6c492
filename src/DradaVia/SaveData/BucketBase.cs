/*
 * A group of saved values, kept in PlayerPrefs as one JSON object under the bucket's key. Values
 * are kept as text, so a value set as a bool reads back as 0/1 through an int. A stored key is the
 * value key with the storage key after it, e.g. "agreed_" + "1.0".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DradaVia.SaveData
{
    public abstract class BucketBase
    {
        private Dictionary<string, string> m_values = new Dictionary<string, string>();
        private bool m_dirty;

        public abstract string GetBucketKey();

        /// <summary>
        /// Each bucket maps the value keys it holds to itself.
        /// </summary>
        public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
        }

        public void Load()
        {
            string json = PlayerPrefs.GetString(GetBucketKey(), string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                m_values = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            }
            ProcessDataFromDisk();
        }

        /// <summary>
        /// Runs after the bucket's values are read back from disk.
        /// </summary>
        protected virtual void ProcessDataFromDisk()
        {
        }

        /// <summary>
        /// Runs once every bucket is loaded, for a bucket whose keys have moved to another one.
        /// </summary>
        public virtual void TransferAnyKeysToAnotherBucket()
        {
        }

        public bool TryGetValue(string storedKey, out string value)
        {
            return m_values.TryGetValue(storedKey, out value);
        }

        public void SetValue(string storedKey, string value)
        {
            m_values[storedKey] = value;
            m_dirty = true;
        }

        public void Save()
        {
            if (m_dirty)
            {
                PlayerPrefs.SetString(GetBucketKey(), JsonConvert.SerializeObject(m_values));
                m_dirty = false;
            }
        }
    }
}
