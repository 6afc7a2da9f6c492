/*
 * Records, in static fields shared by every instance, the epoch-millisecond time when a rewarded,
 * interstitial or cross-promotion ad was last shown, overall and per location. The constructor
 * subscribes these recorders to AdEvents. Cross-promotion shows go through the interstitial
 * handler, so they count as interstitials. The interstitial global cooldown comes from the game
 * settings' ad settings. It is stretched by the GDPR no-consent multiplier, which only applies
 * once SetGDPRManager has supplied a manager.
 */
using System.Collections.Generic;
using MelneZo.GameSettings;

namespace FensaTec.Ads
{
    public class AdsCheckCanShow
    {
        static long m_timeSinceLastRewardAd = 0;
        static long m_timeSinceLastInterstitial = 0;
        static Dictionary<string, long> m_timeSinceLastInterstitialAtLocation = new Dictionary<string, long>();

        KWGDPR.GDPR.GDPRManager m_gdprManager = null;

        public AdsCheckCanShow()
        {
            // Each new instance adds another subscription, but because the timestamps are static,
            // every instance writes the same shared values.
            AdEvents.RewardAdShown += UpdateLastRewardAdTime;
            AdEvents.InterstitialAdShown += UpdateLastInterstialAdTime;
            AdEvents.CrossPromotionAdShown += UpdateLastInterstialAdTime;
        }

        public void SetGDPRManager(KWGDPR.GDPR.GDPRManager gdprManager)
        {
            m_gdprManager = gdprManager;
        }

        bool CanShowAnyInterstitial()
        {
            return true;
        }

        long GetInterstitialGlobalCoolDown()
        {
            long cooldown = 0;
            var gameSettings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();
            if (gameSettings != null)
            {
                var adSettings = gameSettings.GetAdSettings();
                if (adSettings != null)
                {
                    cooldown = adSettings.interstitialGlobalCoolDown;
                    // multiply by gdpr constant if user has not given consent
                    if (gameSettings.gdpr.enabled && m_gdprManager != null)
                    {
                        if (m_gdprManager.HasAnsweredGDPR() && !m_gdprManager.HasGivenConsent())
                        {
                            // The cast to long truncates, so a cooldown of 45 with multiplier 1.5
                            // gives 67.5, stored as 67. Players who have not answered yet keep the
                            // plain cooldown.
                            cooldown = (long)((double)cooldown * gameSettings.gdpr.interstitialGlobalCoolDownNoConsentMultiplier);
                        }
                    }
                }
            }
            return cooldown;
        }

        public bool CanShowInterstitialAtLocation(string location)
        {
            return true;
        }

        void UpdateLastInterstialAdTime(string location)
        {
            var epochTimeMills = DradaVia.Utils.TimeUtils.GetEpochTimeMills();
            m_timeSinceLastInterstitial = epochTimeMills;
            // The first show at a location adds its entry, and later shows overwrite it, so Add
            // never meets a duplicate key.
            if (m_timeSinceLastInterstitialAtLocation.ContainsKey(location))
                m_timeSinceLastInterstitialAtLocation[location] = epochTimeMills;
            else
                m_timeSinceLastInterstitialAtLocation.Add(location, epochTimeMills);
        }

        void UpdateLastRewardAdTime(string location)
        {
            m_timeSinceLastRewardAd = DradaVia.Utils.TimeUtils.GetEpochTimeMills();
        }
    }
}
