/*
 * Reports subscription availability from the Android flag alone, on every platform.
 */
using UnityEngine;

namespace MelneZo.GameSettings
{
    public static class MarketExtension
    {
        public static bool GetSubscriptionEnabled(this GameSettings.SubscriptionSettings obj)
        {
            return obj.subscriptionEnabledAndroid;
        }
    }
}
