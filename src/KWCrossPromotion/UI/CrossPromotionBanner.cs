/*
 * Plays one cross-promotion ad without continued play through the CrossPromotion on the same
 * object, and then destroys itself. Init must run before Start: it stores the caller's played and
 * failure callbacks and initializes the CrossPromotion. Start then plays the ad. Whichever of the
 * played or failure outcomes arrives first is forwarded once, the other callback is cleared, and
 * the banner object is destroyed. A click opens the ad's URL and sends an analytics event.
 */
using DradaVia;
using DradaVia.Utils;
using System.Collections.Generic;
using KWAnalytics.Analytics;

namespace KWCrossPromotion.UI
{
    /// <summary>
    /// This is a special banner for Cross Promotion that can be used in Real Time Bidding. It is supposed to be preloaded with all information, only waiting for a moment to show itself.
    /// </summary>
    public class CrossPromotionBanner : BaseBehaviour
    {
        public const string PREFAB_NAME = "Prefabs/Widgets/CrossPromotionBanner";

        private CrossPromotion m_crossPromotion;
        private static string s_bannerLocation;
        private System.Action m_playedCallback;
        private System.Action m_failCallback;
        private static UnityEngine.GameObject s_banner;

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void Init(KWCrossPromotion.CrossPromotion.CrossPromotionLocation crossPromotionLocation, System.Action callback, System.Action failCallback)
        {
            m_playedCallback = callback;
            m_failCallback = failCallback;
            // If the object has no CrossPromotion, Start plays nothing.
            m_crossPromotion = GetComponent<CrossPromotion>();

            if (m_crossPromotion != null)
            {
                m_crossPromotion.Initialize(crossPromotionLocation);
            }
        }

        private void Start()
        {
            if (m_crossPromotion != null)
            {
                // Passing false means no looping, so the ad ends with exactly one played or error
                // report.
                m_crossPromotion.PlayAd(PlayedCallback, FailCallback, false);
            }
        }

        private void PlayedCallback()
        {
            if (m_playedCallback != null)
            {
                m_playedCallback();
                // Both callbacks are cleared so neither can reach the caller again while the
                // deferred Destroy is pending.
                m_playedCallback = null;
            }
            m_failCallback = null;
            UnityEngine.Object.Destroy(gameObject);
        }

        private void FailCallback()
        {
            if (m_failCallback != null)
            {
                m_failCallback();
                m_failCallback = null;
            }

            m_playedCallback = null;
            UnityEngine.Object.Destroy(gameObject);
        }

        public void PressedButton()
        {
            m_crossPromotion.PressedAdd();

            string adName = m_crossPromotion.GetCurrentAdAnalyticName();

            List<AnalyticsHandler.Param> paramList = new List<AnalyticsHandler.Param>();
            paramList.Add(new AnalyticsHandler.Param("name", adName));

            // Unlike the ambient event, this one carries only the ad's name.
            Umbrella.Instance.Analytics.SendEvent("ellavio_banner_clicked", paramList.ToArray());
        }
    }
}
