/*
 * Asset holding the localisation keys, link entries and version strings for a consent popup. Its
 * version string names the storage bucket where GDPRManager keeps the player's answer.
 */
using UnityEngine;

namespace KWGDPR.GDPR
{
    [CreateAssetMenu(menuName = "Ellavio/GDPR/New Version")]
    public class GDPRData : ScriptableObject
    {
        [System.Serializable]
        public class BodyLink
        {
            public string bodyKey;
            public string linkKey;
            public string link;
        }
        public string revokeConsentIosKey;
        public string revokeConsentAndroidKey;
        public string titleKey;
        public string footerKey;
        public BodyLink[] bodyLinks;
        public string version;
        public string acceptButton;
        public string privacyPolicyVersion;
    }
}
