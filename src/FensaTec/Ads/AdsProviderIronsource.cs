/*
 * Bridges the game's shared ad base class to the ironSource agent for interstitial, rewarded-video
 * and banner ads. Init sets the user id, starts the SDK for only the ad types whose deal flags are
 * on, and then subscribes handlers for those same types. The handlers turn SDK callbacks into
 * calls on the base class's On... methods, and OnDisable removes them under the same flags. The
 * load, show and availability calls go straight to the agent, and the banner position set by
 * SetBannerPosition is read only when LoadBanner runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DradaVia.Utils;

namespace FensaTec.Ads
{
    public class AdsProviderIronSource : AdsProviderBase
    {
        /// <summary>
        /// The banner size never changes here, while the position can be changed by
        /// SetBannerPosition; both are read only by LoadBanner, so a new position shows on the next
        /// load and not on a banner already showing.
        /// </summary>
        IronSourceBannerSize m_bannerSize = IronSourceBannerSize.BANNER;
        IronSourceBannerPosition m_bannerPosition = IronSourceBannerPosition.BOTTOM;

        public AdsProviderIronSource()
        {
        }

        /// <summary>
        /// The user id is set before the SDK starts so that the id is already in place at init, and
        /// the SDK's event component is attached to the caller's object before any callbacks are
        /// subscribed.
        /// </summary>
        public override void Init(GameObject parentObject)
        {
            IronSource.Agent.setUserId(VendorID.get());

            parentObject.AddComponent<IronSourceEvents>();

            // The list holds only the enabled ad types, so with all three flags off the SDK is
            // started with an empty array.
            List<string> adTypes = new List<string>();

            if (m_dealInterstitials)
            {
                adTypes.Add(IronSourceAdUnits.INTERSTITIAL);
            }

            if (m_dealRewards)
            {
                adTypes.Add(IronSourceAdUnits.REWARDED_VIDEO);
            }

            if (m_dealBanners)
            {
               adTypes.Add(IronSourceAdUnits.BANNER);
            }

            //Initialize the instance of IronSource 
            IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", adTypes.ToArray());
            // Handlers are subscribed after init and only for the same enabled types, which keeps
            // the SDK types and the subscribed events in line.
            SetupEvents();
        }

        /// <summary>
        /// Each call adds another delegate to the static events, so a second call would make every
        /// handler fire twice per callback; OnDisable must mirror these groups exactly to undo
        /// them.
        /// </summary>
        void SetupEvents()
        {
            if (m_dealInterstitials)
            {
                IronSourceEvents.onInterstitialAdReadyEvent += InterstitialReadyEvent;
                IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
                IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
                IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
                IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
                IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
                IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            }

            if (m_dealBanners)
            {
                IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
                IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
                IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
                IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
                IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
                IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
            }

            if (m_dealRewards)
            {
                IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
                IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
                IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
                IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoStartEvent;
                IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoEndEvent;
                IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
                IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
                IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoClickedEvent;
            }
        }

        /// <summary>
        /// Unsubscribes under the same three flags that SetupEvents used, so the flags must not
        /// change between the two calls, or handlers stay attached to the static events.
        /// </summary>
        public override void OnDisable()
        {
            if (m_dealInterstitials)
            {
                IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialReadyEvent;
                IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialLoadFailedEvent;
                IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialShowSuccessEvent;
                IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialShowFailEvent;
                IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
                IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
                IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
            }

            if (m_dealBanners)
            {
                IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
                IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
                IronSourceEvents.onBannerAdClickedEvent -= BannerAdClickedEvent;
                IronSourceEvents.onBannerAdScreenPresentedEvent -= BannerAdScreenPresentedEvent;
                IronSourceEvents.onBannerAdScreenDismissedEvent -= BannerAdScreenDismissedEvent;
                IronSourceEvents.onBannerAdLeftApplicationEvent -= BannerAdLeftApplicationEvent;
            }

            if (m_dealRewards)
            {
                IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
                IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
                IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
                IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
                IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoStartEvent;
                IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoEndEvent;
                IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
                IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoClickedEvent;
            }
        }

        /// <summary>
        /// A load is requested only when no interstitial is ready, so repeated calls while one is
        /// waiting do not start new loads.
        /// </summary>
        public override void LoadInterstitial()
        {
            if (!IronSource.Agent.isInterstitialReady())
                IronSource.Agent.loadInterstitial();
        }

        public override bool IsInterstitialReady()
        {
            return IronSource.Agent.isInterstitialReady();
        }

        /// <summary>
        /// When no interstitial is ready, this starts a load and returns without showing anything;
        /// the caller learns of the load through the ready event and must call again to show it.
        /// </summary>
        public override void ShowInterstitial(string location)
        {
            if (!IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.loadInterstitial();
                return;
            }
            IronSource.Agent.showInterstitial(location);		
        }

        /// <summary>
        /// Placement capping is checked by the agent per location name and is not combined with
        /// readiness here, so callers check IsInterstitialReady separately.
        /// </summary>
        public override bool IsInterstitialPlacementCapped(string location)
        {
            return IronSource.Agent.isInterstitialPlacementCapped(location);
        }

        /// <summary>
        /// A null or empty location skips the capping check, so only SDK availability counts; for a
        /// location such as "shop" that is capped, the result is false even when a video is loaded.
        /// </summary>
        public override bool IsRewardedVideoAvailable(string location)
        {
            return (string.IsNullOrEmpty(location) || !IronSource.Agent.isRewardedVideoPlacementCapped(location)) && IronSource.Agent.isRewardedVideoAvailable();
        }

        /// <summary>
        /// No readiness or capping check is made before showing, so callers are expected to use
        /// IsRewardedVideoAvailable first.
        /// </summary>
        public override void ShowRewardedVideo(string location)
        {
            IronSource.Agent.showRewardedVideo(location);
        }

        /// <summary>
        /// Forwards the pause state so the SDK can react when the app is paused or resumed.
        /// </summary>
        public override void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }

        public override void SetBannerPosition(AdsManager.BannerPosition pos)
        {
            // The cast keeps the numeric value, so each AdsManager.BannerPosition member must have
            // the same value as the matching IronSourceBannerPosition member.
            m_bannerPosition = (IronSourceBannerPosition)pos;
        }

        public override void SetConsent(bool consented)
        {
            IronSource.Agent.setConsent(consented);
        }

        public override void LoadBanner()
        {
            // Uses whatever size and position the fields hold at the time of the call.
            IronSource.Agent.loadBanner(m_bannerSize, m_bannerPosition);
        }

        public override void DestroyBanner()
        {
            IronSource.Agent.destroyBanner();
        }


        /// <summary>
        /// The handlers below only adapt SDK callback signatures to the base class methods,
        /// reducing SDK error and placement objects to strings, numbers and AdPlacement.
        /// </summary>
        void InterstitialReadyEvent()
        {
            OnInterstitialAdReady();
        }

        void InterstitialLoadFailedEvent(IronSourceError error)
        {
            // Only the description goes on for load failures, and the error code is dropped.
            OnInterstitialAdLoadFailed(error.getDescription());
        }

        void InterstitialShowSuccessEvent()
        {
            OnInterstitialAdShowSucceeded();
        }

        void InterstitialShowFailEvent(IronSourceError error)
        {
            // The code and description are joined, so code 5 with description "x" gives "5 : x".
            OnInterstitialAdShowFailed(error.getErrorCode() + " : " + error.getDescription());
        }

        void InterstitialAdClickedEvent()
        {
            OnInterstitialAdClicked();
        }

        void InterstitialAdOpenedEvent()
        {
            OnInterstitialAdOpened();
        }

        void InterstitialAdClosedEvent()
        {
            // The SDK's closed event carries no data here, so an empty string is passed.
            OnInterstitialAdClosed(string.Empty);
        }

        void BannerAdLoadedEvent()
        {
            OnBannerAdLoaded();
        }

        void BannerAdLoadFailedEvent(IronSourceError error)
        {
            // As with interstitial load failures, only the description is forwarded.
            OnBannerAdLoadFailed(error.getDescription());
        }

        void BannerAdClickedEvent()
        {
            OnBannerAdClicked();
        }

        void BannerAdScreenPresentedEvent()
        {
            OnBannerAdScreenPresented();
        }

        void BannerAdScreenDismissedEvent()
        {
            OnBannerAdScreenDismissed();
        }

        void BannerAdLeftApplicationEvent()
        {
            OnBannerAdLeftApplication();
        }

        void RewardedVideoAdOpenedEvent()
        {
            OnRewardedVideoAdOpened();
        }

        void RewardedVideoAdClosedEvent()
        {
            OnRewardedVideoAdClosed();
        }

        void RewardedVideoStartEvent()
        {
            OnRewardedVideoAdStarted();
        }

        void RewardedVideoEndEvent()
        {
            OnRewardedVideoAdEnded();
        }

        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            // Copies the placement name, reward name and reward amount into the game's
            // AdPlacement, so game code does not depend on the SDK's placement type.
            AdPlacement placementData = new AdPlacement(placement.getPlacementName(),placement.getRewardName(),placement.getRewardAmount());
            OnRewardedVideoAdRewarded(placementData);
        }

        void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
            // Unlike the interstitial show failure, the code and description are passed as two
            // separate values.
            OnRewardedVideoAdShowFailed(error.getErrorCode(),error.getDescription());
        }

        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            // Passes on the SDK's availability changes, which can arrive at any time after init
            // and not only after a show.
            OnRewardedVideoAvailabilityChanged(available);
        }

        void RewardedVideoClickedEvent(IronSourcePlacement placement)
        {
            // Builds the same AdPlacement as the reward handler, so a click reports the placement
            // and the reward it would grant.
            AdPlacement placementData = new AdPlacement(placement.getPlacementName(),placement.getRewardName(),placement.getRewardAmount());
            OnRewardedVideoAdClicked(placementData);
        }
    }
}
