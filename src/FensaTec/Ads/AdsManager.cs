/*
 * Runs interstitial, rewarded, banner and playable ads. It picks one provider object per ad type
 * from game settings, listens to the static AdsProviderBase events, and turns those events into
 * result callbacks, analytics events and AdEvents notifications. Initialise must run before most
 * other members, because it creates m_adsCheckCanShow and fills the provider fields that they
 * dereference. Shared state (m_adStarted, the pending callbacks, and the rewarded/closed flags)
 * lets a rewarded result be settled whichever provider event arrives first. Banners run in a loop:
 * LoadBanner shows a cross-promotion banner or loads a provider banner, and success, timer,
 * dismissal and failure handlers call back into LoadBanner, with failed loads retried after a
 * delay that doubles each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KWAnalytics.Analytics;
using DradaVia;
using DradaVia.Utils;
using KWCrossPromotion.CrossPromotion;
using MelneZo.GameSettings;
using KWGDPR.GDPR;
using RaldaTix.Events;
using UnityEngine;

namespace FensaTec.Ads
{
    /// <summary>
    /// A MonoBehaviour so it can run its banner timer as a coroutine and forward Unity's enable,
    /// disable and destroy callbacks; the other delays run on CoroutineHelper.Instance.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        private const string IRONSOURCE_NAME = "IronSource";
        private const string MOPUB_NAME = "MoPub";
        private const string APPONBOARD_NAME = "AppOnBoard";
        /// <summary>
        /// These four fields can point to the same object, because ClasifyPlacementProvider hands
        /// out one shared m_ironsourceProvider for every ad type mapped to IRONSOURCE_NAME.
        /// </summary>
        private AdsProviderBase m_interstitialAdsProvider;
        private AdsProviderBase m_rewardAdsProvider;
        private AdsProviderBase m_bannerAdsProvider;
        private AdsProviderBase m_playableAdsProvider;

        /// <summary>
        /// The outcome passed once to a rewarded or playable callback; FailedNoInternet is chosen
        /// only when the provider error code equals ERROR_CODE_NO_INTERNET.
        /// </summary>
        public enum VideoResult
        {
            Failed,
            FailedNoInternet,
            Skipped,
            Finished,
        }

        /// <summary>
        /// Passed unchanged to the banner provider by SetBannerPosition.
        /// </summary>
        public enum BannerPosition
        {
            TOP = 1,
            BOTTOM = 2,
        }

        /// <summary>
        /// Holds each provider instance once; the Contains checks in InitProviders stop a shared
        /// instance from being initialised or notified twice.
        /// </summary>
        private List<AdsProviderBase> m_allProviders = new List<AdsProviderBase>();

        private AdsProviderIronSource m_ironsourceProvider;
        private AdsProviderBase m_baseProvider;

        /// <summary>
        /// Seconds WaitRewardAdSkipped waits after a close before it reports Skipped, giving a late
        /// rewarded event time to arrive.
        /// </summary>
        private const float REWARD_FAILED_WAIT = 2f;

        /// <summary>
        /// Delay before an interstitial reload after a load failure, and the starting banner retry
        /// delay.
        /// </summary>
        private const float AD_RELOAD_WAIT_TIME = 5f;

        private const int ERROR_CODE_NO_INTERNET = 520;
        /// <summary>
        /// Pending rewarded-ad result callback; CallRewardCallback or WaitRewardAdSkipped clears it
        /// after one use, so each request gets at most one result.
        /// </summary>
        private Action<VideoResult> m_userRequestedVideoCallback;

        private Action<VideoResult> m_playableAdVideoCallback;

        private Action m_interstitialCallback;

        private bool m_wasAudioEnabled;

        /// <summary>
        /// True between an ad opening or starting and its finish, failure or close; WaitLoadBanner
        /// holds banner reloads while it is set.
        /// </summary>
        private bool m_adStarted;

        private string m_currentInterstitialLocation;

        private bool m_bannerAdsEnabled;

        /// <summary>
        /// m_rewardAdRewarded and m_rewardAdClosed record which of the two rewarded-ad events came
        /// first, so the second one can settle the result.
        /// </summary>
        private bool m_rewardAdRewarded;
        private bool m_playableAdRewarded;
        private bool m_rewardAdClosed;

        private string m_currentAdRewardLocation;
        private string m_currentPlayableAdLocation;

        private bool m_adsEnabled = true;

        /// <summary>
        /// End of the free no-ads period in epoch milliseconds; zero or less means no free time is
        /// active.
        /// </summary>
        private long m_freeNoAdsEndTime = 0;

        /// <summary>
        /// Keeps LoadBanner from starting a second load while a banner is loading or on screen.
        /// </summary>
        private bool m_bannerLoadingOrShowing;

        /// <summary>
        /// While true, LoadBanner only schedules WaitLoadBanner; that coroutine clears the flag
        /// before it calls LoadBanner again.
        /// </summary>
        private bool m_firstTimeBannerInit = true;

        /// <summary>
        /// Banner retry delay in seconds; WaitLoadBanner doubles it (5, 10, 20, ...) and
        /// BannerAdLoadedEvent resets it to 5.
        /// </summary>
        private float m_adReloadTime = AD_RELOAD_WAIT_TIME;

        private bool m_bannerLoaded;

        private IEnumerator m_skippedWaitCoroutine;
        private IEnumerator m_waitLoadBannerCoroutine;

        private AdsCheckCanShow m_adsCheckCanShow;

        /// <summary>
        /// Set when the banner timer expires, so LoadBanner runs even while a banner is showing and
        /// checks cross-promotion again.
        /// </summary>
        private bool m_forceCheckForCrossPromoCounter;
        private Coroutine m_bannerCountDownTimerCoroutine;


        public bool AdStarted => m_adStarted;

        private CrossPromotionDisplay m_crossPromotionCheckCanShow;
        private GDPRManager m_gdprManager;

        public void SetCrossPromotionDisplay(CrossPromotionDisplay crossPromotionDisplay)
        {
            m_crossPromotionCheckCanShow = crossPromotionDisplay;
        }

        public void SetGDPRManager(GDPRManager gdprManager)
        {
            m_gdprManager = gdprManager;
            // m_adsCheckCanShow is created in Initialise, so calling this earlier throws a
            // NullReferenceException.
            m_adsCheckCanShow.SetGDPRManager(gdprManager);
        }

        /// <summary>
        /// Must be called once before the ad methods are used. The handlers are added to static
        /// events, so a second call would add them again and each event would be handled twice.
        /// </summary>
        public void Initialise()
        {
            m_adsCheckCanShow = new AdsCheckCanShow();
            InitProviders();

            // Static events: the handlers receive events raised by any provider, whichever ad type
            // it serves.
            AdsProviderBase.OnInterstitialAdReadyEvent += InterstitialReadyEvent;
            AdsProviderBase.OnInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
            AdsProviderBase.OnInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
            AdsProviderBase.OnInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
            AdsProviderBase.OnInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            AdsProviderBase.OnInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            AdsProviderBase.OnInterstitialAdClosedEvent += InterstitialAdClosedEvent;

            AdsProviderBase.OnBannerAdLoadedEvent += BannerAdLoadedEvent;
            AdsProviderBase.OnBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
            AdsProviderBase.OnBannerAdClickedEvent += BannerAdClickedEvent;
            AdsProviderBase.OnBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
            AdsProviderBase.OnBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
            AdsProviderBase.OnBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

            AdsProviderBase.OnRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            AdsProviderBase.OnRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            AdsProviderBase.OnRewardedVideoAdStartedEvent += RewardedVideoStartEvent;
            AdsProviderBase.OnRewardedVideoAdEndedEvent += RewardedVideoEndEvent;
            AdsProviderBase.OnRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            AdsProviderBase.OnRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            AdsProviderBase.OnRewardedVideoAdClickedEvent += RewardedVideoClickedEvent;
            AdsProviderBase.OnRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

            AdsProviderBase.OnPlayableVideoAdStartedEvent += PlayableVideoAdStartedEvent;
            AdsProviderBase.OnPlayableVideoAdClosedEvent += PlayableVideoAdClosedEvent;
            AdsProviderBase.OnPlayableVideoAdRewardedEvent += PlayableVideoAdRewardedEvent;
            AdsProviderBase.OnPlayableVideoAdClickedEvent += PlayableVideoClickedEvent;
            AdsProviderBase.OnPlayableVideoAdShowFailedEvent += PlayableVideoAdShowFailedEvent;
            MarketEvents.ProductsFetched += HandleProductsFetched;
            MarketEvents.InventoryFetched += HandleInventoryFetched;
            MarketEvents.ProductPurchased += HandleProductPurchased;
        }

        protected void OnDestroy()
        {
            MarketEvents.ProductsFetched -= HandleProductsFetched;
            MarketEvents.InventoryFetched -= HandleInventoryFetched;
            MarketEvents.ProductPurchased -= HandleProductPurchased;
        }

        private void ClasifyPlacementProvider(out AdsProviderBase providerObject, string providerName)
        {
            // Matches the name ignoring case. Any other name, including MOPUB_NAME or
            // APPONBOARD_NAME, gets a new plain AdsProviderBase, and a null name throws at
            // ToLower.
            if (providerName.ToLower() == IRONSOURCE_NAME.ToLower())
            {
                if (m_ironsourceProvider == null)
                {
                    m_ironsourceProvider = new AdsProviderIronSource();
                }

                providerObject = m_ironsourceProvider;
                return;
            }

            providerObject = new AdsProviderBase();
        }

        void InitProviders()
        {
            var gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();

            // With no placement settings, three ad types share the single IronSource instance and
            // playables get a plain AdsProviderBase.
            if (gameSettings.adsPlacementProvider != null)
            {
                ClasifyPlacementProvider(out m_interstitialAdsProvider, gameSettings.adsPlacementProvider.interstitial);
                ClasifyPlacementProvider(out m_bannerAdsProvider, gameSettings.adsPlacementProvider.banner);
                ClasifyPlacementProvider(out m_rewardAdsProvider, gameSettings.adsPlacementProvider.reward);
                ClasifyPlacementProvider(out m_playableAdsProvider, gameSettings.adsPlacementProvider.playable);
            }
            else
            {
                ClasifyPlacementProvider(out m_interstitialAdsProvider, IRONSOURCE_NAME);
                ClasifyPlacementProvider(out m_bannerAdsProvider, IRONSOURCE_NAME);
                ClasifyPlacementProvider(out m_rewardAdsProvider, IRONSOURCE_NAME);
                ClasifyPlacementProvider(out m_playableAdsProvider, APPONBOARD_NAME);
            }

            // A shared instance can end up with several of these flags set.
            m_interstitialAdsProvider.DealInterstial = true;
            m_bannerAdsProvider.DealBanners = true;
            m_rewardAdsProvider.DealRewards = true;
            m_playableAdsProvider.DealPlayable = true;

            m_allProviders.Add(m_interstitialAdsProvider);
            if (!m_allProviders.Contains(m_rewardAdsProvider))
            {
                m_allProviders.Add(m_rewardAdsProvider);
            }

            if (!m_allProviders.Contains(m_bannerAdsProvider))
            {
                m_allProviders.Add(m_bannerAdsProvider);
            }

            if (!m_allProviders.Contains(m_playableAdsProvider))
            {
                m_allProviders.Add(m_playableAdsProvider);
            }

            foreach (AdsProviderBase adsProvider in m_allProviders)
            {
                // Each distinct provider is initialised once with this component's GameObject.
                adsProvider.Init(gameObject);
            }
        }

        private void HandleProductsFetched()
        {
            // Re-reads the no-ads purchase state first, so the LoadBanner call that follows
            // removes the banner if ads are now disabled.
            ConfigureAdsEnabled();
            LoadBanner();
        }

        private void HandleProductPurchased()
        {
            ConfigureAdsEnabled();
            LoadBanner();
        }

        private void HandleInventoryFetched()
        {
            ConfigureAdsEnabled();
            LoadBanner();
        }

        protected void Start()
        {
            // Uses the purchase state known at startup; the market handlers run this check again
            // when store data arrives.
            ConfigureAdsEnabled();
        }

        private void ConfigureAdsEnabled()
        {
            bool hasPurchasedNoAds = Umbrella.Instance.Market.HasPurchasedNoAds();
            SetAdsEnabled(!hasPurchasedNoAds);
        }

        public void EnableBannerAds(bool enabled)
        {
            // Reloads or removes the banner only when the setting actually changes; repeated calls
            // with the same value do nothing.
            if (enabled != m_bannerAdsEnabled)
            {
                m_bannerAdsEnabled = enabled;
                LoadBanner();
            }
        }


        public AdsProviderBase GetBannerAdsProvider()
        {
            return m_bannerAdsProvider;
        }

        public AdsProviderBase GetInterstitialAdsProvider()
        {
            return m_interstitialAdsProvider;
        }

        public AdsProviderBase GetRewardsAdsProvider()
        {
            return m_rewardAdsProvider;
        }

        public AdsProviderBase GetPlayableAdsProvider()
        {
            return m_playableAdsProvider;
        }

        public bool AreBannerAdsEnabled()
        {
            return m_bannerAdsEnabled;
        }

        protected void OnEnable()
        {
            // If this runs before Initialise, m_allProviders is still empty and no provider is
            // notified.
            foreach (AdsProviderBase adsProvider in m_allProviders)
            {
                adsProvider.OnEnable();
            }
        }

        protected void OnDisable()
        {
            foreach (AdsProviderBase adsProvider in m_allProviders)
            {
                adsProvider.OnDisable();
            }
        }

        public void LoadInterstitial()
        {
            m_interstitialAdsProvider.LoadInterstitial();
        }


        public bool IsInterstitialReady()
        {
            return true;
        }


        public bool TryToShowInterstitial(string location, Action onFinish = null)
        {
            JniSdk.CallPosAds("intervalmainmenu", "TryToShowInterstitial-location:" + location);
            if (onFinish != null)
            {
                onFinish();
                return false;
            }

            return false;
        }

        public bool CanShowIntersitial(string location)
        {
            return true;
        }

        /// <summary>
        /// Replaces any earlier playable callback. The result arrives later through the Playable
        /// event handlers, not from this call.
        /// </summary>
        public void ShowPlayableAd(Action<VideoResult> onFinish, string location)
        {
            m_currentPlayableAdLocation = location;

            Umbrella.Instance.Analytics.SendEvent("ad_playable_displayed", "location", location);
            OnAdStarted();
            m_playableAdVideoCallback = onFinish;
            AdEvents.SendAdStartedShowEvent();
            m_playableAdsProvider.ShowRewardedVideo(location);
        }

        public bool CanShowPlayableAd(string location)
        {
            return m_playableAdsProvider.IsPlayableVideoAvailable(location);
        }

        public bool CanShowUserRequestedAd(string location)
        {
            return m_rewardAdsProvider.IsRewardedVideoAvailable(location);
        }

        public bool ShowUserRequestedAd(string location, Action<VideoResult> onFinish)
        {
            m_currentAdRewardLocation = location;

            Umbrella.Instance.Analytics.SendEvent("ad_reward_displayed", "location", m_currentAdRewardLocation);

            // A new request cancels a pending skipped-ad wait from an earlier ad and clears its
            // flags, so the earlier ad's Skipped result is never delivered.
            if (m_skippedWaitCoroutine != null)
            {
                CoroutineHelper.Instance.StopCoroutine(m_skippedWaitCoroutine);
                m_skippedWaitCoroutine = null;
                m_rewardAdClosed = false;
                m_rewardAdRewarded = false;
            }

            OnAdStarted();
            m_userRequestedVideoCallback = onFinish;
            AdEvents.SendAdStartedShowEvent();
            // Always returns true; success or failure is reported only through onFinish.
            m_rewardAdsProvider.ShowRewardedVideo(location);
            return true;
        }

        public void DoOnApplicationPause(bool isPaused)
        {
            foreach (AdsProviderBase adsProvider in m_allProviders)
            {
                adsProvider.OnApplicationPause(isPaused);
            }
        }

        public bool GetAdsEnabled()
        {
            return m_adsEnabled;
        }

        private void SetAdsEnabled(bool enabled)
        {
            m_adsEnabled = enabled;
            // Turning ads off removes any banner at once; turning them on does not load one here.
            if (!m_adsEnabled)
            {
                DestroyBanner();
            }
        }

        public void OnPurchasedNoAds()
        {
            ConfigureAdsEnabled();
        }

        public void OnAdStarted()
        {
            // Both methods are idempotent, so an ad-opened event followed by a started event still
            // counts as one ad.
            if (m_adStarted)
            {
                return;
            }

            m_adStarted = true;
        }

        public void OnAdFinished()
        {
            if (!m_adStarted)
            {
                return;
            }

            m_adStarted = false;
        }

        public void SetConsent(bool consented)
        {
            // An exception from any provider is discarded and ends the loop, so the providers
            // after it do not get the consent value.
            try
            {
                foreach (AdsProviderBase adsProvider in m_allProviders)
                {
                    adsProvider.SetConsent(consented);
                }
            } catch {}
        }

        #region Banner

        public void LoadBanner()
        {
            // The first call only schedules WaitLoadBanner, which waits m_adReloadTime seconds,
            // clears the first-time flag and calls this method again.
            if (m_firstTimeBannerInit)
            {
                CoroutineHelper.Instance.StartCoroutine(WaitLoadBanner());
                return;
            }
            
            // DoesUserHaveFreeAdTime may itself call LoadBanner when the free period has just
            // expired; that nested call finds the time reset to zero.
            if (m_adsEnabled && m_bannerAdsEnabled && !DoesUserHaveFreeAdTime())
            {
                if (!m_bannerLoadingOrShowing || m_forceCheckForCrossPromoCounter)
                {
                    // Cross-promotion takes priority. A loaded provider banner is removed first,
                    // and the success or failure callbacks call LoadBanner again.
                    if (m_crossPromotionCheckCanShow.CanShowCrossPromotionBanner())
                    {
                        if (m_bannerLoaded)
                        {
                            DestroyBanner();
                        }

                        m_crossPromotionCheckCanShow.ShowCrossPromotionBanner(BannerDisplayedSuccess,
                                                                              FailedLoadCrossPromoBanner);
                    }
                    else
                    {
                        // On a normal load the provider banner is requested. When the timer forced
                        // this check and no cross-promo was due, the current banner stays and the
                        // timer restarts.
                        if (!m_forceCheckForCrossPromoCounter)
                        {
                            m_bannerAdsProvider.LoadBanner();
                        }
                        else
                        {
                            StartBannerCountDownTimer();
                        }
                    }

                    // Set even on the forced path, so later calls wait for the next load,
                    // dismissal or timer event.
                    m_bannerLoadingOrShowing = true;
                    m_forceCheckForCrossPromoCounter = false;
                }
            }
            else
            {
                DestroyBanner();
            }
        }

        public void SetBannerPosition(BannerPosition pos)
        {
            m_bannerAdsProvider.SetBannerPosition(pos);
        }

        /// <summary>
        /// Clears every banner state, so a later LoadBanner starts a fresh load.
        /// </summary>
        public void DestroyBanner()
        {
            m_bannerAdsProvider.DestroyBanner();
            StopBannerCountDownTimer();

            m_bannerLoaded = false;

            // Null-checked because the cross-promotion display is set separately through
            // SetCrossPromotionDisplay.
            if (m_crossPromotionCheckCanShow != null)
            {
                m_crossPromotionCheckCanShow.BannerDestroy();
            }

            m_bannerLoadingOrShowing = false;
        }

        private IEnumerator BannerCountDownTimer()
        {
            // The setting is in milliseconds: for example 30000 gives a 30 second refresh. Zero or
            // less means the banner is never refreshed by timer.
            float countUpTimeInSeconds = Umbrella.Instance.GameSettings.GetGameSettings().adSettings.bannerCountUpTime / 1000f;
            if (countUpTimeInSeconds > 0)
            {
                yield return new WaitForSeconds(countUpTimeInSeconds);
                // Forces the next LoadBanner to re-check cross-promotion even though a banner is
                // still showing.
                m_forceCheckForCrossPromoCounter = true;

                BannerDisplayedSuccess();
            }
        }

        private void StartBannerCountDownTimer()
        {
            // Stopping first keeps at most one timer running.
            StopBannerCountDownTimer();

            m_bannerCountDownTimerCoroutine = StartCoroutine(BannerCountDownTimer());
        }

        private void StopBannerCountDownTimer()
        {
            if (m_bannerCountDownTimerCoroutine != null)
            {
                StopCoroutine(m_bannerCountDownTimerCoroutine);
                m_bannerCountDownTimerCoroutine = null;
            }
        }

        private void BannerDisplayedSuccess()
        {
            // Clears the busy flag and stops the timer, so the LoadBanner that follows starts a
            // new cycle; this is the cross-promo success callback, the timer expiry and the
            // dismissal handler.
            m_bannerLoadingOrShowing = false;
            m_bannerLoadingOrShowing = false;
            StopBannerCountDownTimer();

            LoadBanner();
        }

        private void FailedLoadCrossPromoBanner()
        {
            m_bannerLoadingOrShowing = false;
            LoadBanner();
        }

        private void FailedLoadBanner()
        {
            m_bannerLoadingOrShowing = false;
            // Stops any earlier retry so only one delayed reload is pending, then retries after
            // the current m_adReloadTime.
            if (m_waitLoadBannerCoroutine != null)
            {
                CoroutineHelper.Instance.StopCoroutine(m_waitLoadBannerCoroutine);
            }
            m_waitLoadBannerCoroutine = WaitLoadBanner();
            CoroutineHelper.Instance.StartCoroutine(m_waitLoadBannerCoroutine);
        }

        private IEnumerator WaitLoadInterstitial()
        {
            yield return new WaitForSeconds(AD_RELOAD_WAIT_TIME);
            LoadInterstitial();
        }

        private IEnumerator WaitLoadBanner()
        {
            // Also waits until no ad is showing, so a banner is never requested over a full-screen
            // ad.
            yield return new WaitForSeconds(m_adReloadTime);
            yield return new WaitWhile(() => m_adStarted);
            // Doubles the delay for the next failure: three failures in a row wait 5, 10 and 20
            // seconds.
            m_adReloadTime *= 2;
            m_firstTimeBannerInit = false;
            LoadBanner();
        }

        private IEnumerator WaitRewardAdSkipped()
        {
            yield return new WaitForSeconds(REWARD_FAILED_WAIT);
            // If the rewarded event arrived during the wait, RewardedVideoAdRewardedEvent has
            // already reported Finished and cleared m_rewardAdClosed, so nothing is reported here.
            if (m_rewardAdClosed)
            {
                if (m_userRequestedVideoCallback != null)
                {
                    m_userRequestedVideoCallback(VideoResult.Skipped);
                    m_userRequestedVideoCallback = null;

                    m_rewardAdRewarded = false;
                    m_rewardAdClosed = false;

                    AdEvents.SendRewardAdSkipped(m_currentAdRewardLocation);
                    AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
                    Umbrella.Instance.Analytics.SendEvent("ad_reward_skipped", "location", m_currentAdRewardLocation);
                }
            }

            m_skippedWaitCoroutine = null;
        }

        #region No ads user generation

        public void GiveFreeNoAdsTime(long timeToAdd)
        {
            // Extends an existing period from its current end. For example, an end of 1,000,000
            // plus 60000 becomes 1,060,000.
            if (m_freeNoAdsEndTime > 0)
            {
                m_freeNoAdsEndTime += timeToAdd;
            }
            else
            {
                // With no active period the end becomes now plus timeToAdd (the stored value is
                // zero or less here). For example, 60000 at now = 5,000,000 gives 5,060,000.
                m_freeNoAdsEndTime = timeToAdd + m_freeNoAdsEndTime + TimeUtils.GetEpochTimeMills();
            }

            // Removes the banner while the free time is active.
            LoadBanner();
        }

        public void SetFreeNoAdsTime(long time)
        {
            // Sets the absolute end time directly and does not refresh the banner.
            m_freeNoAdsEndTime = time;
        }

        public long GetFreeNoAdsTime()
        {
            return m_freeNoAdsEndTime;
        }

        public bool DoesUserHaveFreeAdTime()
        {
            if (m_freeNoAdsEndTime <= 0)
            {
                return false;
            }

            // The end time is inclusive: the check still returns true at exactly the end
            // millisecond.
            if (TimeUtils.GetEpochTimeMills() <= m_freeNoAdsEndTime)
            {
                return true;
            }
            else
            {
                // On expiry the end time is reset to zero and the banner is reloaded, so banners
                // come back without any other trigger.
                m_freeNoAdsEndTime = 0;
                LoadBanner();
                return false;
            }
        }

        #endregion

        #endregion

        #region Intersital

        private void CallInterstitialCallback()
        {
            if (m_interstitialCallback != null)
            {
                try
                {
                    // Exceptions from the callback are logged so the ad flow goes on, and the
                    // callback is cleared so it runs at most once.
                    m_interstitialCallback();
                } catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            m_interstitialCallback = null;
        }

        private void InterstitialReadyEvent()
        {
            AdEvents.SendInterstitialAdAvailabilityEvent(true);
        }

        private void InterstitialLoadFailedEvent(string error)
        {
            // A failed load completes any pending callback and retries after AD_RELOAD_WAIT_TIME
            // seconds.
            CallInterstitialCallback();
            CoroutineHelper.Instance.StartCoroutine(WaitLoadInterstitial());
        }

        private void InterstitialShowSuccessEvent()
        {
            AdEvents.SendInterstitialAboutToShowEvent();
            Umbrella.Instance.Analytics.SendEvent("ad_interstitial_displayed", "location", m_currentInterstitialLocation);
        }

        /// <summary>
        /// Completes the pending callback, requests a new interstitial at once, and clears the
        /// ad-started state.
        /// </summary>
        private void InterstitialShowFailEvent(string error)
        {
            CallInterstitialCallback();
            LoadInterstitial();

            Umbrella.Instance.Analytics.SendEvent("ad_interstitial_show_failed", new AnalyticsHandler.Param("location", m_currentInterstitialLocation), new AnalyticsHandler.Param("ads_provider_error", error));

            OnAdFinished();
            AdEvents.SendAdFailedShowEvent();
        }

        private void InterstitialAdClickedEvent()
        {
            Umbrella.Instance.Analytics.SendEvent("ad_interstitial_clicked", "location", m_currentInterstitialLocation);
        }

        private void InterstitialAdOpenedEvent()
        {
            OnAdStarted();
        }

        private void InterstitialAdClosedEvent(string adUnit)
        {
            OnAdFinished();

            // A persistent count of closed interstitials, kept in the Core integer store under
            // "interstitials_watched".
            int interstitialsWatched = Umbrella.Instance.Core.GetInt("interstitials_watched", 0);

            interstitialsWatched++;
            Umbrella.Instance.Core.SetInt("interstitials_watched", interstitialsWatched);
            CallInterstitialCallback();
            LoadInterstitial();

            Umbrella.Instance.Analytics.SendEvent("ad_interstitial_closed", "location", m_currentInterstitialLocation);
            AdEvents.SendInterstitialAdShownEvent(m_currentInterstitialLocation);

            AdEvents.SendAdShownEvent(m_currentInterstitialLocation);
        }

        #endregion

        #region Banner

        private void BannerAdLoadedEvent()
        {
            // A successful load resets the retry delay back to 5 seconds.
            m_bannerLoaded = true;
            m_adReloadTime = AD_RELOAD_WAIT_TIME;
            // Banners may have been disabled while the load was in progress, so the new banner is
            // removed at once.
            if (!m_bannerAdsEnabled)
            {
                m_bannerAdsProvider.DestroyBanner();
                m_bannerLoaded = false;
            }

            // The refresh timer starts even after that removal; when it fires, LoadBanner removes
            // or reloads the banner as the settings require.
            StartBannerCountDownTimer();
        }

        private void BannerAdLoadFailedEvent(string error)
        {
            FailedLoadBanner();
        }

        private void BannerAdClickedEvent()
        {
            Umbrella.Instance.Analytics.SendEvent("ad_banner_clicked");
        }

        private void BannerAdScreenPresentedEvent()
        {
        }

        private void BannerAdScreenDismissedEvent()
        {
            // After a banner's full-screen view closes, the banner cycle restarts through
            // LoadBanner.
            BannerDisplayedSuccess();
        }

        private void BannerAdLeftApplicationEvent()
        {
        }

        #endregion

        #region Reward

        private void CallRewardCallback(VideoResult result)
        {
            if (m_userRequestedVideoCallback != null)
            {
                try
                {
                    // Exceptions are logged and the callback is cleared, so each rewarded request
                    // gets its result only once.
                    m_userRequestedVideoCallback(result);
                } catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            m_userRequestedVideoCallback = null;
        }

        private void RewardedVideoAdOpenedEvent()
        {
            OnAdStarted();
        }

        private void RewardedVideoAdClosedEvent()
        {
            Umbrella.Instance.Analytics.SendEvent("ad_reward_closed", "location", m_currentAdRewardLocation);

            // If the rewarded event came first, the ad finished. Otherwise the close is recorded
            // and a 2 second wait starts: Skipped is reported only if no rewarded event arrives in
            // that time.
            if (m_rewardAdRewarded)
            {
                CallRewardCallback(VideoResult.Finished);
                AdEvents.SendRewardAdShownEvent(m_currentAdRewardLocation);
                AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
                OnAdFinished();
                m_rewardAdRewarded = false;
            }
            else
            {
                OnAdFinished();
                m_rewardAdClosed = true;
                m_skippedWaitCoroutine = WaitRewardAdSkipped();
                CoroutineHelper.Instance.StartCoroutine(m_skippedWaitCoroutine);
            }
        }

        private void RewardedVideoStartEvent()
        {
        }

        private void RewardedVideoEndEvent()
        {
        }

        private void RewardedVideoAdRewardedEvent(AdPlacement placement)
        {
            Umbrella.Instance.Analytics.SendEvent("ad_reward_rewarded", "location", m_currentAdRewardLocation);

            // If the close came first, this settles the request as Finished and clears the flag
            // that WaitRewardAdSkipped checks. Otherwise it records the reward for the close
            // handler.
            if (m_rewardAdClosed)
            {
                CallRewardCallback(VideoResult.Finished);
                AdEvents.SendRewardAdShownEvent(m_currentAdRewardLocation);
                AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
                OnAdFinished();
                m_rewardAdClosed = false;
            }
            else
            {
                m_rewardAdRewarded = true;
            }
        }

        private void RewardedVideoAdShowFailedEvent(int errorCode, string error)
        {
            // The message joins the code and the text with no separator: code 520 and text "x"
            // give "520x".
            Umbrella.Instance.Analytics.SendEvent("ad_reward_failed", new AnalyticsHandler.Param("location", m_currentAdRewardLocation), new AnalyticsHandler.Param("message", errorCode + error));

            if (errorCode == ERROR_CODE_NO_INTERNET)
            {
                CallRewardCallback(VideoResult.FailedNoInternet);
            }
            else
            {
                CallRewardCallback(VideoResult.Failed);
            }

            OnAdFinished();
            AdEvents.SendAdFailedShowEvent();
        }

        private void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            AdEvents.SendRewardAdAvailabilityEvent(available);
        }

        private void RewardedVideoClickedEvent(AdPlacement adPlacement)
        {
        }

        #endregion

        #region Playable

        private void CallPlayableCallback(VideoResult result)
        {
            // Logs and clears the callback just as CallRewardCallback does.
            if (m_playableAdVideoCallback != null)
            {
                try
                {
                    m_playableAdVideoCallback(result);
                } catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            m_playableAdVideoCallback = null;
        }

        private void PlayableVideoAdStartedEvent()
        {
            OnAdStarted();
        }

        private void PlayableVideoAdClosedEvent()
        {
            OnAdFinished();

            Umbrella.Instance.Analytics.SendEvent("ad_playable_closed", "location", m_currentPlayableAdLocation);

            // There is no grace wait here: the rewarded event must arrive before the close, or the
            // result is Failed.
            if (m_playableAdRewarded)
            {
                CallPlayableCallback(VideoResult.Finished);

                m_playableAdRewarded = false;
            }
            else
            {
                CallPlayableCallback(VideoResult.Failed);
            }

            AdEvents.SendPlayableAdShownEvent();
            AdEvents.SendAdShownEvent(m_currentPlayableAdLocation);
        }

        private void PlayableVideoAdRewardedEvent(AdPlacement placement)
        {
            Umbrella.Instance.Analytics.SendEvent("ad_playable_rewarded", "location", m_currentPlayableAdLocation);

            m_playableAdRewarded = true;
        }

        private void PlayableVideoAdShowFailedEvent(int errorCode, string error)
        {
            Umbrella.Instance.Analytics.SendEvent("ad_playable_failed", new AnalyticsHandler.Param("location", m_currentPlayableAdLocation), new AnalyticsHandler.Param("message", errorCode + error));

            // The same error mapping as rewarded ads: ERROR_CODE_NO_INTERNET gives
            // FailedNoInternet and any other code gives Failed.
            if (errorCode == ERROR_CODE_NO_INTERNET)
            {
                CallPlayableCallback(VideoResult.FailedNoInternet);
            }
            else
            {
                CallPlayableCallback(VideoResult.Failed);
            }

            AdEvents.SendAdFailedShowEvent();
            OnAdFinished();
        }

        private void PlayableVideoClickedEvent(AdPlacement adPlacement)
        {
        }

        #endregion
    }
}
