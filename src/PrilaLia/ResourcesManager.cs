/*
 * Keeps named long-valued resources in memory and mirrors each change to PlayerPrefsExtension
 * under the key PREFS_RESOURCE plus the resource id. Each change also raises ResourceValueChanged
 * with the new value. RegisterResource must be called for an id before any other method uses it,
 * because the rest read the dictionary with its indexer, which throws KeyNotFoundException for a
 * missing id.
 */
using System.Collections.Generic;
using UnityEngine;
using DradaVia.Utils;

namespace PrilaLia {
    public class ResourcesManager : MonoSingleton<ResourcesManager> {
        public delegate void StringLongDelegate(string name, long longInteger);
        
        public static StringLongDelegate ResourceValueChanged;

        public static void SendResourceValueChanged(string resource, long newValue) {
            if (ResourceValueChanged != null) {
                ResourceValueChanged(resource, newValue);
            }
        }

        public const string PREFS_RESOURCE = "Resource_";

        [SerializeField]
        private Dictionary<string, long> m_resourcesValues = new Dictionary<string, long>();

        // -------------------------------
        // Init
        // -------------------------------
        protected override void Init() { }
        public void RegisterResource (string resourceId) {
            // Loads the saved value, passing 0 as the default for an id with nothing stored. The
            // Add that follows throws ArgumentException if the id was already registered.
            long resourceValue = PlayerPrefsExtension.GetLong(PREFS_RESOURCE+resourceId, 0);
            m_resourcesValues.Add(resourceId, resourceValue);

            ResourcesManager.SendResourceValueChanged(resourceId, resourceValue);
        }

        // ----------------------------------
        // --- Access to Resources
        // ----------------------------------
        public long GetResource (string resourceId) { return m_resourcesValues[resourceId]; }

        // ----------------------------------
        // --- Resources Logic
        // ----------------------------------

        public void Add(string resourceId, long value) {
            long currentValue = m_resourcesValues[resourceId];
            // There is no sign or range check: a negative value lowers the total and may take it
            // below zero.
            currentValue += value;

            PlayerPrefsExtension.SetLong(PREFS_RESOURCE+resourceId, currentValue);
            m_resourcesValues[resourceId] = currentValue;

            ResourcesManager.SendResourceValueChanged(resourceId, currentValue);
        }

        public void OverrideValue(string resourceId, long newValue) {
            PlayerPrefsExtension.SetLong(PREFS_RESOURCE+resourceId, newValue);
            m_resourcesValues[resourceId] = newValue;

            ResourcesManager.SendResourceValueChanged(resourceId, newValue);
        }

        public bool Purchase (string resourceId, long cost) {
            long currentValue = m_resourcesValues[resourceId];

            // With 100 held, a cost of 30 leaves 70 and returns true. A cost of 120 returns false
            // and nothing is changed, saved or announced.
            if (currentValue>=cost) {
                currentValue -= cost;

                PlayerPrefsExtension.SetLong(PREFS_RESOURCE+resourceId, currentValue);
                m_resourcesValues[resourceId] = currentValue;

                ResourcesManager.SendResourceValueChanged(resourceId, currentValue);

                return true;
            } else {
                return false;
            }
        }

        public bool CanAfford (string resourceId, long cost) {
            long currentValue = m_resourcesValues[resourceId];
            // Same test as Purchase, without spending anything.
            return currentValue >= cost;
        }
    }
}
