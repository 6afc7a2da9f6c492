/*
 * Stand-in for the ad network's SDK (ironSource): the agent that the game's ad provider calls. It
 * behaves as a network with a fill: interstitials load and show, rewarded videos are available
 * once the SDK has started, banners load and are destroyed. Nothing is raised at once: every
 * callback goes through IronSourceEvents, on the main thread, in a later frame, as the SDK's
 * callbacks do. With no internet connection, loads and shows fail with the SDK's error 520.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// The tests read whether a banner is showing.
[assembly: InternalsVisibleTo("Tests")]

public class IronSource
{
    private const int ERROR_NO_INTERNET = 520;
    private const int ERROR_NO_ADS_TO_SHOW = 509;

    // Seconds that an ad stays on screen before it ends and closes by itself.
    private const float INTERSTITIAL_LENGTH = 3f;
    private const float VIDEO_LENGTH = 5f;

    private const string REWARD_NAME = "Reward";
    private const int REWARD_AMOUNT = 1;

    private static IronSource s_agent;

    private string m_userId;
    private bool m_consent;
    private bool m_paused;
    private readonly List<string> m_adUnits = new List<string>();

    private bool m_interstitialReady;
    private bool m_rewardedVideoAvailable;
    private bool m_bannerShowing;

    // The full-screen ad now on screen, or null; ShowingAd.Close ends it.
    private ShowingAd m_showingAd;

    public static IronSource Agent
    {
        get
        {
            if (s_agent == null)
            {
                s_agent = new IronSource();
            }

            return s_agent;
        }
    }

    internal bool IsBannerShowing => m_bannerShowing;

    internal bool IsShowingAd => m_showingAd != null;

    public void setUserId(string userId)
    {
        m_userId = userId;
    }

    public void setConsent(bool consent)
    {
        m_consent = consent;
    }

    public void onApplicationPause(bool isPaused)
    {
        Debug.Log("IronSource: onApplicationPause " + isPaused);
        m_paused = isPaused;
    }

    /// <summary>
    /// Starts a new session of the SDK for the ad units given: what an earlier session had
    /// loaded or scheduled is dropped, and rewarded videos become available a frame later.
    /// </summary>
    public void init(string appKey, string[] adUnits)
    {
        IronSourceEvents.ClearScheduled();
        m_adUnits.Clear();
        m_adUnits.AddRange(adUnits);
        m_interstitialReady = false;
        m_rewardedVideoAvailable = false;
        m_bannerShowing = false;
        m_showingAd = null;

        Debug.Log("IronSource: init " + appKey + " units [" + string.Join(",", adUnits) + "] user " + m_userId + " consent " + m_consent);

        if (m_adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO))
        {
            IronSourceEvents.Schedule(0f, () =>
            {
                m_rewardedVideoAvailable = true;
                IronSourceEvents.RewardedVideoAvailabilityChanged(true);
            });
        }
    }

    public bool isInterstitialReady()
    {
        return m_interstitialReady;
    }

    public void loadInterstitial()
    {
        IronSourceEvents.Schedule(0f, () =>
        {
            if (IsOffline())
            {
                IronSourceEvents.InterstitialAdLoadFailed(new IronSourceError(ERROR_NO_INTERNET, "No internet connection"));
                return;
            }

            m_interstitialReady = m_adUnits.Contains(IronSourceAdUnits.INTERSTITIAL);
            if (m_interstitialReady)
            {
                IronSourceEvents.InterstitialAdReady();
            }
            else
            {
                IronSourceEvents.InterstitialAdLoadFailed(new IronSourceError(ERROR_NO_ADS_TO_SHOW, "Interstitial was not initialised"));
            }
        });
    }

    public void showInterstitial(string placementName)
    {
        if (!m_interstitialReady || m_showingAd != null)
        {
            IronSourceEvents.Schedule(0f, () => IronSourceEvents.InterstitialAdShowFailed(new IronSourceError(ERROR_NO_ADS_TO_SHOW, "No ads to show")));
            return;
        }

        Debug.Log("IronSource: showInterstitial " + placementName);
        m_interstitialReady = false;
        ShowingAd ad = new ShowingAd();
        m_showingAd = ad;
        ad.onClose = () =>
        {
            m_showingAd = null;
            IronSourceEvents.InterstitialAdClosed();
        };

        IronSourceEvents.Schedule(0f, () =>
        {
            IronSourceEvents.InterstitialAdOpened();
            IronSourceEvents.InterstitialAdShowSucceeded();
        });
        IronSourceEvents.Schedule(INTERSTITIAL_LENGTH, ad.Close);
    }

    public bool isInterstitialPlacementCapped(string placementName)
    {
        return false;
    }

    public bool isRewardedVideoAvailable()
    {
        return m_rewardedVideoAvailable;
    }

    public bool isRewardedVideoPlacementCapped(string placementName)
    {
        return false;
    }

    /// <summary>
    /// The video plays for VIDEO_LENGTH seconds: at its end the reward is granted and the ad
    /// closes. Closed before its end (the ad's Close button), it grants no reward.
    /// </summary>
    public void showRewardedVideo(string placementName)
    {
        if (IsOffline() || !m_rewardedVideoAvailable || m_showingAd != null)
        {
            IronSourceError error = IsOffline() ? new IronSourceError(ERROR_NO_INTERNET, "No internet connection") : new IronSourceError(ERROR_NO_ADS_TO_SHOW, "No ads to show");
            IronSourceEvents.Schedule(0f, () => IronSourceEvents.RewardedVideoAdShowFailed(error));
            return;
        }

        Debug.Log("IronSource: showRewardedVideo " + placementName);
        ShowingAd ad = new ShowingAd();
        m_showingAd = ad;
        ad.onClose = () =>
        {
            m_showingAd = null;
            IronSourceEvents.RewardedVideoAdClosed();
        };

        IronSourceEvents.Schedule(0f, () =>
        {
            IronSourceEvents.RewardedVideoAdOpened();
            IronSourceEvents.RewardedVideoAdStarted();
        });
        IronSourceEvents.Schedule(VIDEO_LENGTH, () =>
        {
            if (m_showingAd != ad)
            {
                return;
            }

            IronSourceEvents.RewardedVideoAdEnded();
            IronSourceEvents.RewardedVideoAdRewarded(new IronSourcePlacement(placementName, REWARD_NAME, REWARD_AMOUNT));
            IronSourceEvents.Schedule(0f, ad.Close);
        });
    }

    /// <summary>
    /// The SDK's IronSourceBannerPosition enum is held by the game's code (which this assembly
    /// cannot see), so the position comes in as an Enum.
    /// </summary>
    public void loadBanner(IronSourceBannerSize size, Enum position)
    {
        Debug.Log("IronSource: loadBanner " + size.getDescription() + " " + position);
        IronSourceEvents.Schedule(0f, () =>
        {
            if (IsOffline() || !m_adUnits.Contains(IronSourceAdUnits.BANNER))
            {
                IronSourceError error = IsOffline() ? new IronSourceError(ERROR_NO_INTERNET, "No internet connection") : new IronSourceError(ERROR_NO_ADS_TO_SHOW, "Banner was not initialised");
                IronSourceEvents.BannerAdLoadFailed(error);
                return;
            }

            m_bannerShowing = true;
            IronSourceEvents.BannerAdLoaded();
        });
    }

    public void destroyBanner()
    {
        if (m_bannerShowing)
        {
            Debug.Log("IronSource: destroyBanner");
        }

        m_bannerShowing = false;
    }

    /// <summary>
    /// The user's press on the Close button of the ad on screen.
    /// </summary>
    internal void CloseShowingAd()
    {
        if (m_showingAd != null)
        {
            m_showingAd.Close();
        }
    }

    private static bool IsOffline()
    {
        return Application.internetReachability == NetworkReachability.NotReachable;
    }

    private class ShowingAd
    {
        public Action onClose;
        private bool m_closed;

        public void Close()
        {
            if (!m_closed)
            {
                m_closed = true;
                onClose();
            }
        }
    }
}
