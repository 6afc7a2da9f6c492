/*
 * Drives a CrossPromotion on the same object as a looping ambient ad. A caller first passes the
 * location, analytics label and dependencies to the public Init. Start, and every later OnEnable,
 * run the private Init, which hides the ad, checks connectivity and the location's three CanShow
 * gates, and then plays with continued play. The CrossPromotion is initialized only the first time
 * or once it has nothing left to show. Clicks open the ad's URL and send an analytics event.
 */
using KWAnalytics.Analytics;
using DradaVia;
using System.Collections.Generic;
using UnityEngine;

namespace KWCrossPromotion.UI
{
    public class CrossPromotionAmbient : MonoBehaviour
    {
        private CrossPromotion m_crossPromotion;
        private KWCrossPromotion.CrossPromotion.CrossPromotionLocation m_crossPromoLocation;

        private string m_analyticsLocation;
        /// <summary>
        /// OnEnable runs before Start on first activation, so this flag leaves the first run to
        /// Start and lets each later re-enable restart playback, which CrossPromotion's OnDisable
        /// had stopped.
        /// </summary>
        private bool m_started = false;
        private List<CrossPromotion.VisualDependency> m_visualDependencies;

        public void PressedButton()
        {
            m_crossPromotion.PressedAdd();

            string adName = m_crossPromotion.GetCurrentAdAnalyticName();

            List<AnalyticsHandler.Param> paramList = new List<AnalyticsHandler.Param>();
            paramList.Add(new AnalyticsHandler.Param("name", adName));
            paramList.Add(new AnalyticsHandler.Param("location", m_analyticsLocation));

            // Sent with the ad's name and the location label given to the public Init.
            Umbrella.Instance.Analytics.SendEvent("ambient_video_clicked", paramList.ToArray());
        }

        public void Init(KWCrossPromotion.CrossPromotion.CrossPromotionLocation crossPromoLocation, string analyticsLocation, List<CrossPromotion.VisualDependency> dependencies = null)
        {
            m_analyticsLocation = analyticsLocation;
            m_crossPromoLocation = crossPromoLocation;
            m_visualDependencies = dependencies;
        }

        private void Start()
        {
            Init();
            m_started = true;
        }

        private void OnEnable()
        {
            if (m_started == true)
            {
                Init();
            }
        }

        private void Init()
        {
            bool newCrossPromotion = false;

            if (m_crossPromotion == null)
            {
                m_crossPromotion = GetComponent<CrossPromotion>();
                newCrossPromotion = true;
            }
            // Hiding first keeps the ad invisible when any gate below fails.
            m_crossPromotion.Hide();

            bool deviceCanSeeContent = Application.internetReachability != NetworkReachability.NotReachable;

            if (deviceCanSeeContent && m_crossPromoLocation != null &&
                m_crossPromoLocation.CanShow() &&
                m_crossPromoLocation.CanShow_BootsBetween() &&
                m_crossPromoLocation.CanShow_TimeBefore())
            {
                // Re-initializing after the location runs out lets CanShow be rechecked for the
                // same CrossPromotion.
                if (newCrossPromotion || !m_crossPromotion.HasVideosToShow())
                {
                    m_crossPromotion.Initialize(m_crossPromoLocation, m_visualDependencies);
                    // The dependencies are handed over only once, so later re-initializations pass
                    // null and CrossPromotion's Show and Hide stop toggling them.
                    m_visualDependencies = null;
                }
                m_crossPromotion.PlayAd(null, null, true);
            }
        }
    }
}
