/*
 * The shared base of the ad providers. On its own it is the no-op provider that AdsManager uses for
 * a network with no provider here: it deals no ads, nothing is ever ready or available, and loads
 * and shows do nothing. A provider overrides the calls for its network and reports its network's
 * callbacks through the protected On... methods, which raise the static events that AdsManager
 * subscribes to; the Deal... flags say which ad types the provider serves.
 */
using System;
using UnityEngine;

namespace FensaTec.Ads
{
    /// <summary>
    /// Every virtual has a neutral default, false for the Is... queries and an empty body for the
    /// rest, so a subclass overrides only what its network supports. The events are static, so one
    /// subscription hears the callbacks of every provider instance without learning which one
    /// raised them. A C# event can only be raised inside its declaring class, which is why
    /// subclasses go through the protected On... methods to report their network's callbacks.
    /// </summary>
    public class AdsProviderBase
    {
        /// <summary>
        /// These are set only through the write-only Deal... properties and are never read in the
        /// base; they are kept for subclasses to consult.
        /// </summary>
        protected bool m_dealInterstitials;
        protected bool m_dealBanners;
        protected bool m_dealRewards;
        protected bool m_dealPlayable;

        /// <summary>
        /// A handler added twice runs twice, so subscribers must remove exactly what they added.
        /// </summary>
        public static event Action OnInterstitialAdReadyEvent;
        public static event Action<string> OnInterstitialAdLoadFailedEvent;
        public static event Action OnInterstitialAdShowSucceededEvent;
        public static event Action<string> OnInterstitialAdShowFailedEvent;
        public static event Action OnInterstitialAdClickedEvent;
        public static event Action OnInterstitialAdOpenedEvent;
        public static event Action<string> OnInterstitialAdClosedEvent;

        public static event Action OnBannerAdLoadedEvent;
        public static event Action<string> OnBannerAdLoadFailedEvent;
        public static event Action OnBannerAdClickedEvent;
        public static event Action OnBannerAdScreenPresentedEvent;
        public static event Action OnBannerAdScreenDismissedEvent;
        public static event Action OnBannerAdLeftApplicationEvent;

        public static event Action OnRewardedVideoAdOpenedEvent;
        public static event Action<bool> OnRewardedVideoAvailabilityChangedEvent;
        public static event Action OnRewardedVideoAdStartedEvent;
        public static event Action OnRewardedVideoAdEndedEvent;
        public static event Action<AdPlacement> OnRewardedVideoAdRewardedEvent;
        public static event Action<int, string> OnRewardedVideoAdShowFailedEvent;
        public static event Action<AdPlacement> OnRewardedVideoAdClickedEvent;
        public static event Action OnRewardedVideoAdClosedEvent;

        public static event Action OnPlayableVideoAdStartedEvent;
        public static event Action OnPlayableVideoAdClosedEvent;
        public static event Action<AdPlacement> OnPlayableVideoAdRewardedEvent;
        public static event Action<AdPlacement> OnPlayableVideoAdClickedEvent;
        public static event Action<int, string> OnPlayableVideoAdShowFailedEvent;

        /// <summary>
        /// These setters have no getter, so outside code can choose which ad types a provider
        /// serves but cannot read the choice back.
        /// </summary>
        public bool DealInterstial { set { m_dealInterstitials = value; } }
        public bool DealBanners { set { m_dealBanners = value; } }
        public bool DealRewards { set { m_dealRewards = value; } }
        public bool DealPlayable { set { m_dealPlayable = value; } }

        /// <summary>
        /// Init receives a GameObject from its caller; the base ignores it.
        /// </summary>
        public virtual void Init(GameObject parentObject) { }
        /// <summary>
        /// These are named like Unity's MonoBehaviour messages, but this class is not a
        /// MonoBehaviour, so they run only when some caller forwards them.
        /// </summary>
        public virtual void OnEnable() { }
        public virtual void OnDisable() { }
        public virtual void OnApplicationPause(bool isPaused) { }
        public virtual void SetConsent(bool consented) { }

        public virtual void LoadInterstitial() { }
        /// <summary>
        /// The base reports no interstitial ready, which matches ShowInterstitial doing nothing.
        /// </summary>
        public virtual bool IsInterstitialReady() { return false; }
        public virtual void ShowInterstitial(string location) { }
        /// <summary>
        /// The base reports no placement limit for any location.
        /// </summary>
        public virtual bool IsInterstitialPlacementCapped(string location) { return false; }

        /// <summary>
        /// Availability is asked per location; the base answers false for every location, for
        /// rewarded and playable ads alike.
        /// </summary>
        public virtual bool IsRewardedVideoAvailable(string location) { return false; }
        public virtual void ShowRewardedVideo(string location) { }
        public virtual bool IsPlayableVideoAvailable(string location) { return false; }

        public virtual void SetBannerPosition(AdsManager.BannerPosition pos) { }
        public virtual void LoadBanner() { }
        public virtual void DestroyBanner() { }

        /// <summary>
        /// Each On... method forwards its arguments unchanged to the matching static event and does
        /// nothing when that event has no subscribers.
        /// </summary>
        protected void OnInterstitialAdReady() { OnInterstitialAdReadyEvent?.Invoke(); }
        protected void OnInterstitialAdLoadFailed(string error) { OnInterstitialAdLoadFailedEvent?.Invoke(error); }
        protected void OnInterstitialAdShowSucceeded() { OnInterstitialAdShowSucceededEvent?.Invoke(); }
        protected void OnInterstitialAdShowFailed(string error) { OnInterstitialAdShowFailedEvent?.Invoke(error); }
        protected void OnInterstitialAdClicked() { OnInterstitialAdClickedEvent?.Invoke(); }
        protected void OnInterstitialAdOpened() { OnInterstitialAdOpenedEvent?.Invoke(); }
        /// <summary>
        /// The close callback carries the ad unit string, whereas the other interstitial callbacks
        /// carry either nothing or an error.
        /// </summary>
        protected void OnInterstitialAdClosed(string adUnit) { OnInterstitialAdClosedEvent?.Invoke(adUnit); }

        protected void OnBannerAdLoaded() { OnBannerAdLoadedEvent?.Invoke(); }
        protected void OnBannerAdLoadFailed(string error) { OnBannerAdLoadFailedEvent?.Invoke(error); }
        protected void OnBannerAdClicked() { OnBannerAdClickedEvent?.Invoke(); }
        protected void OnBannerAdScreenPresented() { OnBannerAdScreenPresentedEvent?.Invoke(); }
        protected void OnBannerAdScreenDismissed() { OnBannerAdScreenDismissedEvent?.Invoke(); }
        protected void OnBannerAdLeftApplication() { OnBannerAdLeftApplicationEvent?.Invoke(); }

        protected void OnRewardedVideoAdOpened() { OnRewardedVideoAdOpenedEvent?.Invoke(); }
        protected void OnRewardedVideoAvailabilityChanged(bool available) { OnRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
        protected void OnRewardedVideoAdStarted() { OnRewardedVideoAdStartedEvent?.Invoke(); }
        protected void OnRewardedVideoAdEnded() { OnRewardedVideoAdEndedEvent?.Invoke(); }
        protected void OnRewardedVideoAdRewarded(AdPlacement placement) { OnRewardedVideoAdRewardedEvent?.Invoke(placement); }
        /// <summary>
        /// The code and the message pass through exactly as the network gave them; the base gives
        /// the code no meaning.
        /// </summary>
        protected void OnRewardedVideoAdShowFailed(int errorCode, string error) { OnRewardedVideoAdShowFailedEvent?.Invoke(errorCode, error); }
        protected void OnRewardedVideoAdClicked(AdPlacement placement) { OnRewardedVideoAdClickedEvent?.Invoke(placement); }
        protected void OnRewardedVideoAdClosed() { OnRewardedVideoAdClosedEvent?.Invoke(); }
    }
}
