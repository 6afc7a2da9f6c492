/*
 * Wraps a CrossPromotion in a popup that shows one ad and a close button behind a countdown. Init
 * must run before Start: it initializes the CrossPromotion on the same object, arms the countdown
 * and returns the popup for chaining. Start closes the popup at once when nothing can be shown.
 * Otherwise it plays once with Close as the error callback and sends a displayed event. The close,
 * click and displayed paths each send an analytics event with the ad's name and location label.
 * When an ad was played, OnDestroy broadcasts the ad-shown events, which unmutes CrossPromotion
 * instances via HandleAdShown.
 */
using FensaTec.Ads;
using KWAnalytics.Analytics;
using CyviVio;
using DradaVia;
using DradaVia.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace KWCrossPromotion.UI
{
    public class CrossPromotionInterstitialPopup : PopUpBase
    {
        /// <summary>
        /// Counts down the whole seconds left before the X icon replaces the timer.
        /// </summary>
        [SerializeField] private Text m_closeButtonTimerText;
        [SerializeField] private GameObject m_closeButtonIconObject;
        [SerializeField] private GameObject m_closeButtonTimerObject;

        private CrossPromotion m_crossPromotion;
        private System.Action m_closedInterstitialCallback;

        private bool m_prevStateOfBannerAds;
        private bool m_prevStateOfSFX;
        private bool m_prevStateOfMusic;
        private float m_closeButtonTimer;
        private string m_locationName;
        private string m_analyticsLocation = string.Empty;
        private bool m_adPlayed;

        private void Start()
        {
            if (!m_crossPromotion.HasVideosToShow())
            {
                Close();
            }
            else
            {
                // Set only when playback begins, so popups closed for lack of ads do not report an
                // ad as shown.
                m_adPlayed = true;
                // Playing without continued play shows a single ad, and any failure to show it
                // closes the popup.
                m_crossPromotion.PlayAd(null, Close, false);
                SendEllavioInterstialEvent("ellavio_intersitial_displayed");
            }
        }

        public CrossPromotionInterstitialPopup Init(KWCrossPromotion.CrossPromotion.CrossPromotionLocation crossPromotionLocation, string analitycsLocation)
        {
            m_analyticsLocation = analitycsLocation;
            m_crossPromotion = GetComponent<CrossPromotion>();
            m_crossPromotion.Initialize(crossPromotionLocation);
            ConfigureCloseButton(crossPromotionLocation);
            m_locationName = crossPromotionLocation.Name;
            return this;
        }

        private void ConfigureCloseButton(KWCrossPromotion.CrossPromotion.CrossPromotionLocation crossPromotionLocation)
        {
            m_closeButtonTimer = crossPromotionLocation.GetDelayBeforeClose();
            // A delay of zero or less shows the X straight away; otherwise the text rounds up,
            // e.g. 2.3 s displays "3".
            if (m_closeButtonTimer <= 0f)
            {
                ShowCloseButtonTimer(false);
            }
            else
            {
                ShowCloseButtonTimer(true);
                m_closeButtonTimerText.text = Mathf.CeilToInt(m_closeButtonTimer).ToString();
            }
        }

        private void ShowCloseButtonTimer(bool showTimer)
        {
            m_closeButtonTimerObject.SetActive(showTimer);
            m_closeButtonIconObject.SetActive(!showTimer);
        }

        private void Update()
        {
            // Ticks only while the timer is visible; once it reaches zero the X icon is shown and
            // the countdown stops.
            if (m_closeButtonTimerObject.activeSelf)
            {
                m_closeButtonTimer -= Time.deltaTime;
                if (m_closeButtonTimer <= 0f)
                {
                    ShowCloseButtonTimer(false);
                }
                else
                {
                    m_closeButtonTimerText.text = Mathf.CeilToInt(m_closeButtonTimer).ToString();
                }
            }
        }

        public void PressedAdd()
        {
            GetComponent<CrossPromotion>().PressedAdd();
            Close();
            SendEllavioInterstialEvent("ellavio_intersitial_clicked");
        }

        private void SendEllavioInterstialEvent(string eventName)
        {
            string adName = m_crossPromotion.GetCurrentAdAnalyticName();

            List<AnalyticsHandler.Param> paramList = new List<AnalyticsHandler.Param>();
            paramList.Add(new AnalyticsHandler.Param("name", adName));
            paramList.Add(new AnalyticsHandler.Param("location", m_analyticsLocation));

            Umbrella.Instance.Analytics.SendEvent(eventName, paramList.ToArray());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_adPlayed)
            {
                AdEvents.SendCrossPromotionAdShownEvent(m_locationName);
                // Both the cross-promotion event and the general ad-shown event carry the
                // location's name.
                AdEvents.SendAdShownEvent(m_locationName);
            }
        }

        public void PressedX()
        {
            var audio = Umbrella.Instance.Audio;
            audio.PlaySFX(audio.AudioSoundList.ButtonNegative);
            Close();
            SendEllavioInterstialEvent("ellavio_intersitial_closed");
        }
    }
}
