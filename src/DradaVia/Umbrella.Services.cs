/*
 * The services part of the Umbrella: the rating and cross promotion accesses, and the boot of cross
 * promotion, GDPR consent, rating and the network settings from the components found under the
 * Umbrella, with the player's consent record from the server. The boot interstitial is tried once
 * the services are up.
 */
using System;
using DradaVia.Network;
using DradaVia.UI;
using FensaTec.Ads;
using KWCrossPromotion.CrossPromotion;
using KWCrossPromotion.Interface;
using KWGDPR.GDPR;
using KWGDPR.Interface;
using KWRating.Interface;
using KWRating.Rating;
using UnityEngine;

namespace DradaVia
{
    public partial class Umbrella
    {
        public class RatingAccess
        {
            private RatingsManager m_ratingsManager;

            public RatingAccess(RatingsManager ratingsManager)
            {
                m_ratingsManager = ratingsManager;
            }

            public void TryShowRatingPopUp()
            {
                m_ratingsManager.TryShowRatingsPopUp();
            }
        }

        public class CrossPromotionAccess
        {
            private CrossPromotionDisplay m_crossPromotionDisplay;

            public CrossPromotionAccess(CrossPromotionDisplay crossPromotionDisplay)
            {
                m_crossPromotionDisplay = crossPromotionDisplay;
            }

            public bool TryShowCrossPromotionAmbient(Transform containerTransform)
            {
                return m_crossPromotionDisplay.TryShowCrossPromotionAmbient(containerTransform);
            }

            public bool TryShowBootPromotionInterstitial(Action onFinish = null)
            {
                return m_crossPromotionDisplay.TryShowBootPromotionInterstitial(onFinish);
            }
        }

        /// <summary>
        /// Set during BootServices, so it stays null until then;
        /// CoreAccess.CheckForConnectionToPlay reads it through the Umbrella.
        /// </summary>
        public NetworkSettingsManager NetworkSettings { get; private set; }

        /// <summary>
        /// Kept as a field so OnApplicationPause can reach it; it is null until BootServices runs,
        /// which is why that handler uses a null-conditional call.
        /// </summary>
        private GDPRManager m_gdprManager;

        /// <summary>
        /// Cross promotion is set up first because the ad manager below is handed its display.
        /// </summary>
        private partial void BootServices()
        {
            CrossPromotionManager crossPromotionManager = new CrossPromotionManager();
            crossPromotionManager.Initialise();
            CrossPromotionDisplay crossPromotionDisplay = new CrossPromotionDisplay();
            crossPromotionDisplay.Initialise(GetComponentInChildren<CrossPromotionInterface>(), crossPromotionManager);
            CrossPromotion = new CrossPromotionAccess(crossPromotionDisplay);

            // This finds the AdsManager that BootMarket added, since GetComponentInChildren
            // searches the Umbrella's own object before its children.
            AdsManager adsManager = GetComponentInChildren<AdsManager>();
            // The ad manager and the GDPR manager hold references to each other, and both links
            // are set before the GDPR manager's Initialise.
            m_gdprManager = new GDPRManager();
            m_gdprManager.SetAdsManager(adsManager);
            adsManager.SetCrossPromotionDisplay(crossPromotionDisplay);
            adsManager.SetGDPRManager(m_gdprManager);
            m_gdprManager.Initialise(GetComponentInChildren<GDPRInterface>());
            // When the server has no consent record, the GDPR manager keeps the state its
            // Initialise gave it.
            if (Server.GetGDPRConsentRecord() != null)
            {
                m_gdprManager.SetConsentRecord(Server.GetGDPRConsentRecord());
            }

            RatingsManager ratingsManager = new RatingsManager();
            ratingsManager.Initialise(GetComponentInChildren<RatingInterface>());
            Rating = new RatingAccess(ratingsManager);

            NetworkSettings = new NetworkSettingsManager();
            // The connection popup's prefab comes from whichever component under the Umbrella
            // implements CoreUI.IDelegate.
            NetworkSettings.Initialise(GetComponentInChildren<CoreUI.IDelegate>());

            // The boot interstitial is tried last, once the display and ads are linked; its result
            // is ignored and no callback is given.
            CrossPromotion.TryShowBootPromotionInterstitial();
        }
    }
}
