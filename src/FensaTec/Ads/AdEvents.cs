/*
 * Static ad events raised through the Send methods: an ad started or was shown, interstitial and
 * reward ads shown or skipped, their availability, failed shows, and cross-promotion ads shown
 * (which count as interstitials for the cooldowns). Raising an event with no handlers does nothing.
 */
using System;

namespace FensaTec.Ads
{
    /// <summary>
    /// Each Send method invokes its one static event with the location or flag it is given. The
    /// call runs synchronously on the caller's thread, and handlers run in the order they were
    /// added. Because the events are static, a handler stays attached until it is removed, and a
    /// handler added twice runs twice. A destroyed listener therefore has to unsubscribe, as
    /// GameManager does with its gameplay events.
    /// </summary>
    public static class AdEvents
    {
        public static event Action AdStartedShow;
        public static event Action<string> AdShown;
        public static event Action AdFailedShow;
        public static event Action<string> InterstitialAdShown;
        public static event Action InterstitialAboutToShow;
        public static event Action<bool> InterstitialAdAvailability;
        public static event Action<string> RewardAdShown;
        public static event Action<string> RewardAdSkippedEvent;
        public static event Action<bool> RewardAdAvailability;
        public static event Action PlayableAdShown;
        public static event Action<string> CrossPromotionAdShown;

        public static void SendAdStartedShowEvent()
        {
            // The ?. operator reads the delegate once, so if the last handler is removed between
            // the check and the call, no null invocation results.
            AdStartedShow?.Invoke();
        }

        public static void SendAdShownEvent(string location)
        {
            AdShown?.Invoke(location);
        }

        public static void SendAdFailedShowEvent()
        {
            AdFailedShow?.Invoke();
        }

        public static void SendInterstitialAdShownEvent(string location)
        {
            InterstitialAdShown?.Invoke(location);
        }

        public static void SendInterstitialAboutToShowEvent()
        {
            InterstitialAboutToShow?.Invoke();
        }

        /// <summary>
        /// The flag is passed through as given; nothing here remembers the last value, so sending
        /// the same availability twice raises the event twice.
        /// </summary>
        public static void SendInterstitialAdAvailabilityEvent(bool available)
        {
            InterstitialAdAvailability?.Invoke(available);
        }

        public static void SendRewardAdShownEvent(string location)
        {
            RewardAdShown?.Invoke(location);
        }

        public static void SendRewardAdSkipped(string location)
        {
            RewardAdSkippedEvent?.Invoke(location);
        }

        public static void SendRewardAdAvailabilityEvent(bool available)
        {
            RewardAdAvailability?.Invoke(available);
        }

        public static void SendPlayableAdShownEvent()
        {
            PlayableAdShown?.Invoke();
        }

        /// <summary>
        /// Only CrossPromotionAdShown is raised here. The interstitial events are not raised as
        /// well, so a listener counting interstitials has to subscribe to this event too.
        /// </summary>
        public static void SendCrossPromotionAdShownEvent(string location)
        {
            CrossPromotionAdShown?.Invoke(location);
        }
    }
}
