/*
 * A second name for the Umbrella's services, used by the game's own classes: each call hands on to
 * Umbrella.Instance.
 */
using System;
using DradaVia;
using FensaTec.Ads;

/// <summary>
/// Gathers settings, the core key store, subscription state, localised text and reward ads into one
/// static class. Only ShowRewardAd adds logic of its own: it turns the ad's VideoResult into one of
/// two plain callbacks.
/// </summary>
public static class Ellavio
{
    public static MelneZo.GameSettings.GameSettings GetGameSettings()
    {
        return Umbrella.Instance.GameSettings.GetGameSettings();
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return Umbrella.Instance.Core.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        Umbrella.Instance.Core.SetInt(key, value);
    }

    /// <summary>
    /// Writes the bucket through SaveBucketData, the same step VendorID and PopUpGDPR take right
    /// after their own sets.
    /// </summary>
    public static void Save()
    {
        Umbrella.Instance.Core.SaveBucketData();
    }

    public static bool GetSubscribed()
    {
        return Umbrella.Instance.Market.GetSubscribed();
    }

    public static string GetLocalisedText(string key)
    {
        return Umbrella.Instance.Localisation.GetLocalisedString(key);
    }

    public static void ShowRewardAd(string location, Action onSuccess, Action onFail)
    {
        Umbrella.Instance.Ads.ShowRewardAd(location, (AdsManager.VideoResult result) =>
        {
            // Only Finished counts as earned. Every other VideoResult goes to onFail, so each
            // reported result runs exactly one of the two callbacks.
            if (result == AdsManager.VideoResult.Finished)
            {
                onSuccess();
            }
            else
            {
                onFail();
            }
        });
    }
}
