/*
 * The game's settings, from the server (the "game_settings" object with the id "settings") or,
 * until it answers, from the offline copy shipped with the game. Times are in ms. A new
 * GameSettings has every part that callers read directly; adSettingsAndroid (an Android override
 * of adSettings) and adsPlacementProvider (the default providers when absent) stay null unless
 * given.
 */
using System;
using KWServer.Requests;

namespace MelneZo.GameSettings
{
    /// <summary>
    /// Each part is read by ToObject, since the nested classes are not server objects, and JSON
    /// keys are matched to field names.
    /// </summary>
    [Serializable]
    public class GameSettings : ServerObjectDocument
    {
        [Serializable]
        public class TipTriggers
        {
            public string tipMultiEnemy;
            public string tipSelfShot;
        }

        [Serializable]
        public class FTUETriggers
        {
            public string FTUE1;
            public string FTUE2;
            public string FTUE3;
            public string FTUE4;
        }

        [Serializable]
        public class GameplaySettings
        {
            public int repeatLastXLevels;
            public float snapAngle;
            public float dragSpeed;
            public float verticalSensitivityForTutorial;
            public bool hapticsOnRotationSnap;
            public bool skipEnabled;
            public int skipFailCount;
            /// <summary>
            /// Durations are longs, so ms values past the int range (about 24.8 days) still fit.
            /// </summary>
            public long timeUntilSkip;
            public long endOfStageDelay;
            public long protectNoticeDelay;
            public bool oneLastChanceActive;
            public int oneLastChanceMinLevel;
            public long oneLastChanceTimer;
            public bool oneLastChanceOptIn;
            public bool onLoseResetWorld;
            /// <summary>
            /// Has a default so that a gameplaySettings object without a tipTriggers key still
            /// yields one. ToObject builds the part through its constructor, which sets this value.
            /// </summary>
            public TipTriggers tipTriggers = new TipTriggers();
            public FTUETriggers ftueTriggers = new FTUETriggers();
        }

        [Serializable]
        public class GemSettings
        {
            public bool gemsEnabled;
            public bool autoAwardGems;
            public int levelCompleteGems;
            public int stageCompleteGems;
            public int levelsBeforeGemMultiplier;
            public long timeBeforeGemNoThanks;
        }

        /// <summary>
        /// Read by the field names clientID and cost, both inside the cosmetics array and in
        /// vipCosmetic.
        /// </summary>
        [Serializable]
        public class Cosmetic
        {
            public string clientID;
            public int cost;
        }

        [Serializable]
        public class CosmeticSettings
        {
            /// <summary>
            /// Empty rather than null when the cosmeticSettings object has no cosmetics key.
            /// </summary>
            public Cosmetic[] cosmetics = new Cosmetic[0];
            public Cosmetic vipCosmetic = new Cosmetic();
            public int gamesBetweenUnlocks;
        }

        [Serializable]
        public class CrossPromotionSettings
        {
            public long videoCacheExpireTime;
            public long ambientImageBackupDisplayTime;
            public bool noAdsGivesBootAds;
        }

        [Serializable]
        public class GDPRSettings
        {
            public bool enabled;
            /// <summary>
            /// Empty rather than null on a new GameSettings, and when the gdpr object has no
            /// euCountries key.
            /// </summary>
            public string[] euCountries = new string[0];
            public float interstitialGlobalCoolDownNoConsentMultiplier;
        }

        [Serializable]
        public class RatingsSettings
        {
            public bool androidEnabled;
            public int ratingReviewThreshold;
        }

        [Serializable]
        public class Links
        {
            public string appstoreAndroidURL;
            public string appstoreIOSURL;
        }

        [Serializable]
        public class SubscriptionSettings
        {
            public bool subscriptionEnabledAndroid;
        }

        [Serializable]
        public class AdSettings
        {
            public long interstitialGlobalCoolDown;
            public long bannerCountUpTime;
        }

        [Serializable]
        public class AdsPlacementProvider
        {
            public string interstitial;
            public string banner;
            public string reward;
            public string playable;
        }

        public string abGroup;
        /// <summary>
        /// The defaults stand until the server's object has this key. Then the whole part is
        /// replaced, so a field missing inside that object gets its type's default or its
        /// initializer's value, not the value it had before.
        /// </summary>
        public GameplaySettings gameplaySettings = new GameplaySettings();
        public GemSettings gemSettings = new GemSettings();
        public CosmeticSettings cosmeticSettings = new CosmeticSettings();
        public CrossPromotionSettings crossPromotionSettings = new CrossPromotionSettings();
        public ForceConnectionSettings forceConnectionSettings = new ForceConnectionSettings();
        public GDPRSettings gdpr = new GDPRSettings();
        public RatingsSettings ratingsSettings = new RatingsSettings();
        public Links links = new Links();
        public SubscriptionSettings subscriptionSettings = new SubscriptionSettings();
        public AdSettings adSettings = new AdSettings();
        /// <summary>
        /// Null by default; a null or absent key keeps it null, because AddMapping skips such keys.
        /// </summary>
        public AdSettings adSettingsAndroid;
        /// <summary>
        /// Like adSettingsAndroid, this stays null until the server object names it.
        /// </summary>
        public AdsPlacementProvider adsPlacementProvider;

        protected override void AddMappings()
        {
            // Maps "id" into objectID before the settings parts are read.
            base.AddMappings();
            AddMapping<string>("abGroup", () => abGroup);
            // Each mapping sets its field only when the key is present and not null, so the new
            // object's defaults stay for the parts the server leaves out.
            AddMapping<GameplaySettings>("gameplaySettings", () => gameplaySettings);
            AddMapping<GemSettings>("gemSettings", () => gemSettings);
            AddMapping<CosmeticSettings>("cosmeticSettings", () => cosmeticSettings);
            AddMapping<CrossPromotionSettings>("crossPromotionSettings", () => crossPromotionSettings);
            AddMapping<ForceConnectionSettings>("forceConnectionSettings", () => forceConnectionSettings);
            AddMapping<GDPRSettings>("gdpr", () => gdpr);
            AddMapping<RatingsSettings>("ratingsSettings", () => ratingsSettings);
            AddMapping<Links>("links", () => links);
            AddMapping<SubscriptionSettings>("subscriptionSettings", () => subscriptionSettings);
            AddMapping<AdSettings>("adSettings", () => adSettings);
            // Read as the same AdSettings type as adSettings, so its fields follow the same keys.
            AddMapping<AdSettings>("adSettingsAndroid", () => adSettingsAndroid);
            AddMapping<AdsPlacementProvider>("adsPlacementProvider", () => adsPlacementProvider);
        }
    }
}
