/*
 * Tracks GDPR consent for the current data version and for device ad tracking, and switches Unity
 * Analytics, performance reporting and the ads SDK to match. Initialise subscribes to
 * game-settings updates, decides EU status from the device region, asks Unity for the advertising
 * identifier, loads the popup data and may then show the popup. Answers are stored in the Umbrella
 * core store, in a bucket named by the data version or by DEVICE_CONSENT. Once game settings and a
 * server consent record have both arrived, in either order, UpdateRecord reconciles the local and
 * server answers. Each of these paths ends in UpdateConsent, which recomputes whether tracking is
 * allowed.
 */
using System.Collections;
using FensaTec.Ads;
using DradaVia;
using DradaVia.Utils;
using MelneZo.GameSettings;
using KWGDPR.UI;
using KWServer.Requests;
using UnityEngine;
using UnityEngine.Analytics;

namespace KWGDPR.GDPR
{
    public class GDPRManager
    {
        public interface IDelegate
        {
            GDPRData GetGDPRData();
            GameObject GetGDPRPopUpPrefab();
        }

        /// <summary>
        /// Consent id and storage bucket for device-level ad tracking, kept apart from the
        /// per-version popup answer.
        /// </summary>
        public const string DEVICE_CONSENT = "device_constent";
        /// <summary>
        /// Status strings read from server consent records in UpdateConsentRecord; any other status
        /// counts as not consented.
        /// </summary>
        private const string CONSENTED = "consented";
        private const string REFUSED = "refused";
        private const string ADMIN_REVOKED = "admin_revoked";

        private IDelegate m_delegate;
        private GDPRData m_data;
        private GDPRServer m_server;
        private GDPRConsentRecord m_record;
        /// <summary>
        /// Set when the popup is shown and never cleared, so each manager shows the popup at most
        /// once.
        /// </summary>
        private bool m_popupShown;
        private bool m_trackingEnabled;
        /// <summary>
        /// The player's answer for the current data version; UpdateConsent combines it with
        /// m_trackingEnabled.
        /// </summary>
        private bool m_constentGiven = false;
        private bool m_euCountry;
        /// <summary>
        /// Becomes true on the first settings update; SetConsentRecord waits for it before
        /// reconciling.
        /// </summary>
        private bool m_hasGameSettings = false;
        private string m_anonymous_idfa;
        private AdsManager m_adsManager;

        public GDPRManager()
        {

        }

        /// <summary>
        /// Order matters: CheckEUCountry reads the current game settings before any update arrives,
        /// and CheckGPDR runs after SetGDPRData so that it sees this version's stored answer. The
        /// advertising-id callback may come later, and until then m_trackingEnabled stays false.
        /// </summary>
        public void Initialise(IDelegate myDelegate)
        {
            m_delegate = myDelegate;

            m_server = new GDPRServer();

            GameSettingsEvents.GameSettingsUpdated += HandleGameSettingsUpdated;
            CheckEUCountry();

            UnityEngine.Application.RequestAdvertisingIdentifierAsync(GotAdvertisingIdentifier);

            if (m_delegate != null)
            {
                SetGDPRData(m_delegate.GetGDPRData());
            }

            CheckGPDR();
        }

        public void SetAdsManager(AdsManager adsManager)
        {
            m_adsManager = adsManager;
        }

        /// <summary>
        /// Hashes the advertising id when tracking is allowed; otherwise it hashes the current
        /// epoch milliseconds, so the anonymous id differs on each callback.
        /// </summary>
        private void GotAdvertisingIdentifier(string advertisingId, bool trackingEnabled, string error)
        {
            m_trackingEnabled = trackingEnabled;

            if (trackingEnabled)
            {
                m_anonymous_idfa = Encryption.CalculateMD5Hash(advertisingId);
            }
            else
            {
                m_anonymous_idfa = Encryption.CalculateMD5Hash(TimeUtils.GetEpochTimeMills().ToString());
            }

            // GetInt returning -1 means the device bucket has never been written, so the first
            // callback always stores the tracking state and its time; later callbacks store only
            // when the state changes.
            bool oldTracking = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, DEVICE_CONSENT);
            if (oldTracking != m_trackingEnabled || DradaVia.Umbrella.Instance.Core.GetInt("agreed_", -1, DEVICE_CONSENT) == -1)
            {
                long timeNow = TimeUtils.GetEpochTimeMills();

                DradaVia.Umbrella.Instance.Core.SetBool("agreed_", m_trackingEnabled, DEVICE_CONSENT);
                DradaVia.Umbrella.Instance.Core.SetLong("time_agreed_", timeNow, DEVICE_CONSENT);
                DradaVia.Umbrella.Instance.Core.SaveBucketData();
            }

            UpdateConsent();
        }

        public string GetAnonIDFA()
        {
            return m_anonymous_idfa;
        }

        /// <summary>
        /// Consent keys live in a bucket named by data.version, so data with a new version string
        /// makes earlier answers invisible and HasAnsweredGDPR false again.
        /// </summary>
        private void SetGDPRData(GDPRData data)
        {
            m_data = data;
            
            if (m_data != null)
            {
                m_constentGiven = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, m_data.version);
            }

            UpdateConsent();
        }
        
        public void CheckGPDR()
        {
            if (IsItTimeForGPDR() && m_delegate != null && m_delegate.GetGDPRPopUpPrefab() != null)
            {
                // When the popup closes, PopupClosed rereads agreed_ from the version bucket and
                // recomputes consent.
                PopUpGDPR popupGDPR = DradaVia.UI.PopUpBase.ShowPopup<PopUpGDPR>(m_delegate.GetGDPRPopUpPrefab(), PopupClosed);
                popupGDPR.Configure(m_data);
                m_popupShown = true;
            }
        }

        /// <summary>
        /// True only when the popup has not been shown, data is set, settings enable GDPR, the
        /// device counts as EU and this version is unanswered.
        /// </summary>
        public bool IsItTimeForGPDR()
        {
            if (!m_popupShown && m_data != null)
            {
                DradaVia.Stats.UseStatsManager useStats = DradaVia.Umbrella.Instance.Core.GetUseStats();

                int numBoots = useStats.GetNumberOfBoots();
                int numSessions = useStats.GetNumberOfSessions();

                MelneZo.GameSettings.GameSettings settings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();

                if (settings.gdpr.enabled && m_euCountry)
                {
                    if (!HasAnsweredGDPR())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Non-EU devices always count as answered. For EU devices, any agreed_ entry in the
        /// version bucket counts as an answer, whatever its value.
        /// </summary>
        public bool HasAnsweredGDPR()
        {
            if (m_euCountry)
            {
                if (m_data != null && (DradaVia.Umbrella.Instance.Core.GetInt("agreed_", -1, m_data.version) != -1))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        private void PopupClosed()
        {
            m_constentGiven = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, m_data.version);
            UpdateConsent();
        }

        /// <summary>
        /// Runs on every settings update: it resends device consent to the server, rechecks EU
        /// status against the new country list, and reconciles the record if SetConsentRecord came
        /// first.
        /// </summary>
        private void HandleGameSettingsUpdated()
        {
            long timeAgreed = DradaVia.Umbrella.Instance.Core.GetLong("time_agreed_", 0, DEVICE_CONSENT);
            m_server.UpdateGDPRAgreed(DEVICE_CONSENT, m_trackingEnabled, timeAgreed);
            CheckEUCountry();

            m_hasGameSettings = true;

            if (m_record != null)
            {
                UpdateRecord();
            }
        }

        /// <summary>
        /// An empty region counts as EU. Otherwise the region is upper-cased and looked up in
        /// gdpr.euCountries, so region "fr" matches an entry "FR".
        /// </summary>
        private void CheckEUCountry()
        {
            string country = DradaVia.Umbrella.Instance.Core.DeviceGetRegion();
            m_euCountry = string.IsNullOrEmpty(country);

            if (!m_euCountry)
            {
                MelneZo.GameSettings.GameSettings gameSettings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();

                m_euCountry = (System.Array.IndexOf(gameSettings.gdpr.euCountries, country.ToUpper()) != -1);
            }
        }

        /// <summary>
        /// Reconciles at once only if settings have already arrived; otherwise
        /// HandleGameSettingsUpdated does it later.
        /// </summary>
        public void SetConsentRecord(GDPRConsentRecord record)
        {
            m_record = record;

            if (m_hasGameSettings)
            {
                UpdateRecord();
            }
        }

        /// <summary>
        /// Needs m_data to be set. m_constentGiven is read again after reconciling because an admin
        /// revoke clears the stored answer.
        /// </summary>
        private void UpdateRecord()
        {
            m_constentGiven = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, m_data.version);
            long gdprTimeStamp = DradaVia.Umbrella.Instance.Core.GetLong("time_agreed_", 0, m_data.version);

            long deviceTimeStamp = DradaVia.Umbrella.Instance.Core.GetLong("time_agreed_", 0, DEVICE_CONSENT);

            UpdateConsentRecord(m_record, m_constentGiven, gdprTimeStamp, m_data.version);
            UpdateConsentRecord(m_record, m_trackingEnabled, deviceTimeStamp, DEVICE_CONSENT);
            m_constentGiven = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, m_data.version);

            UpdateConsent();
        }

        /// <summary>
        /// For each record entry with this consentID, the server status is mapped to an answer; an
        /// admin revoke also wipes the local answer and forces agreed to false. The local answer is
        /// sent only when it differs and the server's deviceTime is older: local true at 2000
        /// against server refused at 1000 is sent, against 3000 it is not. With no matching entry,
        /// or no record, the local answer is always sent.
        /// </summary>
        private void UpdateConsentRecord(GDPRConsentRecord record, bool agreed, long timeStamp, string consentID)
        {
            bool found = false;
            bool consented = false;

            if (record != null)
            {
                for (int i = 0; i < record.consents.Length; ++i)
                {
                    if (record.consents[i].consentID == consentID)
                    {
                        found = true;

                        switch (record.consents[i].status)
                        {
                            case CONSENTED:
                                {
                                    consented = true;
                                    break;
                                }
                            case REFUSED:
                                {
                                    consented = false;
                                    break;
                                }
                            case ADMIN_REVOKED:
                                {
                                    DradaVia.Umbrella.Instance.Core.SetBool("agreed_", false, consentID);
                                    DradaVia.Umbrella.Instance.Core.SetLong("time_agreed_", 0, consentID);
                                    DradaVia.Umbrella.Instance.Core.SaveBucketData();
                                    agreed = false;
                                    consented = false;
                                    break;
                                }
                        }

                        if (agreed != consented)
                        {
                            if (record.consents[i].deviceTime < timeStamp)
                            {
                                m_server.UpdateGDPRAgreed(consentID, agreed, timeStamp);
                            }
                        }
                    }
                }
            }

            if (!found)
            {
                m_server.UpdateGDPRAgreed(consentID, agreed, timeStamp);
            }
        }

        /// <summary>
        /// On resume the ad-tracking setting may have changed, so the identifier is requested again
        /// and the popup check reruns.
        /// </summary>
        public void DoOnApplicationPause(bool pause)
        {
            if (pause == false)
            {
                UnityEngine.Application.RequestAdvertisingIdentifierAsync(GotAdvertisingIdentifier);

                CheckGPDR();
            }
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so a non-EU device may always track, while an EU device
        /// needs both ad tracking and consent. An EU device with tracking on but no consent gives
        /// false.
        /// </summary>
        private void UpdateConsent()
        {
            bool canTrack = !m_euCountry || m_trackingEnabled && m_constentGiven;
            DradaVia.Utils.MonoSingleton<DradaVia.Utils.CoroutineHelper>.Instance.StartCoroutine(DelaySetConsent(canTrack));

            // Exceptions from these Unity settings are swallowed, so consent processing continues
            // past them.
            try
            {
                Analytics.enabled = canTrack;
                Analytics.deviceStatsEnabled = canTrack;
                Analytics.limitUserTracking = !canTrack;
                PerformanceReporting.enabled = canTrack;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The value is captured at the call and applied two seconds later. m_adsManager is checked
        /// only at that point, so an ads manager set by SetAdsManager within the window still
        /// receives it.
        /// </summary>
        private IEnumerator DelaySetConsent(bool canTrack)
        {
            yield return new WaitForSeconds(2.0f);

            //Disable 3rd part sdk's on initial detection for gdpr countries, pending user decision

            if (m_adsManager != null)
            {
                m_adsManager.SetConsent(canTrack);
            }
        }

        /// <summary>
        /// Ignores EU status: returns false when settings disable GDPR, true when GDPR is enabled
        /// but no data is set, and otherwise the stored answer for the data version.
        /// </summary>
        public bool HasGivenConsent()
        {
            bool hasConsented = false;

            var settings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();

            hasConsented = settings.gdpr.enabled;

            if (hasConsented && m_data != null)
            {
                hasConsented = DradaVia.Umbrella.Instance.Core.GetBool("agreed_", false, m_data.version);
            }

            return hasConsented;
        }

    }
}
