/*
 * Compile-time configuration strings for the game: package identifiers, the ad provider chosen for
 * each ad type, service keys, and share and social links. Because these are const, each value is
 * copied into every caller at build time, so changing one means rebuilding the code that reads it.
 */
namespace DradaVia.Utils
{
    public static class EmbededCoreConfig
    {
        public const string IOS_PACKAGE_NAME = "com.ellavio.gunpuzzle";
        public const string CLOUDFRONT_URL = "assets-cdn.example";
        public const string TENJIN_KEY = "YOUR_TENJIN_KEY";
        public const string ITUNES_APP_ID = "YOUR_ITUNES_APP_ID";
        public const string TWITTER_LINK = "https://twitter.com/ellavio";
        public const string ANDROID_PACKAGE_NAME = "com.ellavio.gunpuzzle";
        public const string AUTH_GAME_ID = "gunpuzzle";
        public const string SUPERSONIC_APP_KEY_ANDROID = "YOUR_SUPERSONIC_APP_KEY_ANDROID";
        public const string FACEBOOK_LINK = "https://www.facebook.com/kwaleeteam/";
        /// <summary>
        /// Reward, interstitial and banner ads all name the same provider, while the playable ad
        /// type names a different one.
        /// </summary>
        public const string ADS_REWARD_PROVIDER = "IronSource";
        public const string ADS_PLAYABLE_PROVIDER = "AppOnBoard";
        public const string SUPERSONIC_APP_KEY_AMAZON = "";
        public const string ADS_ADMOB_APP_ID_IOS = "YOUR_ADMOB_APP_ID_IOS";
        public const string ADS_INTERSTITIAL_PROVIDER = "IronSource";
        public const string GAME_NAME = "Gun Puzzle";
        public const string NATIVE_SHARE_LINK = "http://share.example/gunpuzzle";
        public const string APPSFLYER_DEV_KEY = "";
        public const string ADS_BANNER_PROVIDER = "IronSource";
        public const string SUPERSONIC_APP_KEY_IOS = "YOUR_SUPERSONIC_APP_KEY_IOS";
    }
}
