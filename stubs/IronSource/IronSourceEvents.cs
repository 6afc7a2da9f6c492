/*
 * Stand-in for the ad network SDK's event component (ironSource's IronSourceEvents): the game adds
 * it to an object and subscribes to its static events. The agent schedules each callback here, and
 * the component raises it from its Update on the main thread, in the frame when it falls due (the
 * next frame at the earliest), in real time, so a paused game (timeScale 0) still gets its ad
 * callbacks. While a full-screen ad is on screen, the component draws the ad's Close button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    private const string CLOSE_BUTTON = "Close";

    private class Scheduled
    {
        public float time;
        public Action action;
    }

    private static readonly List<Scheduled> s_scheduled = new List<Scheduled>();

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;

    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;

    internal static void Schedule(float delay, Action action)
    {
        s_scheduled.Add(new Scheduled { time = Time.unscaledTime + delay, action = action });
    }

    internal static void ClearScheduled()
    {
        s_scheduled.Clear();
    }

    private void Update()
    {
        // What is scheduled while these run waits for a later frame.
        float now = Time.unscaledTime;
        List<Scheduled> due = s_scheduled.FindAll(item => item.time <= now);
        s_scheduled.RemoveAll(item => due.Contains(item));

        foreach (Scheduled item in due)
        {
            item.action();
        }
    }

    private void OnGUI()
    {
        if (IronSource.Agent.IsShowingAd && GUI.Button(new Rect(0, 0, 100, 50), CLOSE_BUTTON))
        {
            IronSource.Agent.CloseShowingAd();
        }
    }

    internal static void InterstitialAdReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialAdLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
    internal static void InterstitialAdShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialAdShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void InterstitialAdOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void InterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }

    internal static void BannerAdLoaded() { onBannerAdLoadedEvent?.Invoke(); }
    internal static void BannerAdLoadFailed(IronSourceError error) { onBannerAdLoadFailedEvent?.Invoke(error); }

    internal static void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAdStarted() { onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RewardedVideoAdEnded() { onRewardedVideoAdEndedEvent?.Invoke(); }
    internal static void RewardedVideoAdRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RewardedVideoAdShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
}
