/*
 * Decides whether the game may be played while the device is offline. NetworkSettings infers
 * airplane mode from Unity's reachability value. AndroidNetworkSettings first asks a Java plugin
 * class and falls back to that reachability check. NetworkSettingsManager always uses the Android
 * variant and needs Initialise to supply a delegate first. When the device is offline and the game
 * settings' play, boot and session thresholds are all reached, CheckCanPlay sends an analytics
 * event, shows the force-connection popup and reports that play is blocked.
 */
using DradaVia.UI;
using UnityEngine;

namespace DradaVia.Network
{
    public class NetworkSettings
    {
        /// <summary>
        /// The plugin's result is compared against this string, and any other result defers to the
        /// reachability check.
        /// </summary>
        protected static string NETWORK_STATUS_AIRPLANE_MODE_TRUE = "true";
        protected static string AIRPLANE_MODE_FUNCTION = "isAirplaneModeOn";

        public NetworkSettings()
        {
        }

        public virtual bool IsAirplaneMode()
        {
            // Starts true, so NotReachable, or any value not listed below, counts as airplane
            // mode. Every offline state is treated alike, not only the airplane setting.
            bool isAirplaneModeActive = true;
            var internetReachability = Application.internetReachability;
            if (internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
                internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                isAirplaneModeActive = false;
            }
            return isAirplaneModeActive;
        }
    }

    public class AndroidNetworkSettings : NetworkSettings
    {
        private AndroidJavaClass m_androidNetworkSettingsClass;

        public AndroidNetworkSettings()
            : base()
        {
        }

        /// <summary>
        /// Creates the Java class wrapper on first use and reuses it on later calls.
        /// </summary>
        private AndroidJavaClass GetNetworkSettingsClass()
        {
            if (m_androidNetworkSettingsClass == null)
            {
                m_androidNetworkSettingsClass = new AndroidJavaClass("com.kwaleeplugins.networksettings.NetworkSettings");
            }
            return m_androidNetworkSettingsClass;
        }

        public override bool IsAirplaneMode()
        {
            bool isAirplaneMode;

            // Get Activity
            using AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            // Get App Context
            using AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");

            // Get Function
            string functionResult = GetNetworkSettingsClass().CallStatic<string>(AIRPLANE_MODE_FUNCTION, context);
            // An exact match returns true at once. Otherwise reachability decides, so a
            // non-matching plugin answer can still yield true when there is no network.
            if (functionResult == NETWORK_STATUS_AIRPLANE_MODE_TRUE)
            {
                isAirplaneMode = true;
            }
            else
            {
                isAirplaneMode = base.IsAirplaneMode();
            }

            return isAirplaneMode;
        }
    }

    public class NetworkSettingsManager
    {
        private NetworkSettings m_settings;

        private CoreUI.IDelegate m_delegate;

        public NetworkSettingsManager()
        {
        }

        public NetworkSettings Settings
        {
            get { return m_settings; }
        }

        public void Initialise(CoreUI.IDelegate del)
        {
            m_delegate = del;
            // Initialise must run before CheckCanPlay or Settings, because m_settings stays null
            // until this line.
            m_settings = new AndroidNetworkSettings();
        }

        public bool CheckCanPlay()
        {
            // Online devices return true at once, without reading stats or game settings.
            if (m_settings.IsAirplaneMode())
            {
                bool forcePopup = false;
                // Without a delegate or popup, the popup path is skipped and play is allowed even
                // when offline.
                if (m_delegate != null && m_delegate.GetForceConnectionPopUp() != null)
                {
                    DradaVia.Stats.UseStatsManager useStats = Umbrella.Instance.Core.GetUseStats();
                    MelneZo.GameSettings.GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
                    if (gameSettings !=null && gameSettings.forceConnectionSettings != null && gameSettings.forceConnectionSettings.enabled)
                    {
                        // All three counters must reach their thresholds. For example, with
                        // showAfterXGames at 3, a player with 2 plays is not blocked even after 10
                        // boots.
                        if (useStats.GetTotalNumberOfPlays() >= gameSettings.forceConnectionSettings.showAfterXGames &&
                            useStats.GetNumberOfBoots() >= gameSettings.forceConnectionSettings.showAfterXBoots &&
                            useStats.GetNumberOfSessions() >= gameSettings.forceConnectionSettings.showAfterXSessions)
                        {
                            forcePopup = true;
                        }
                    }
                    if (forcePopup)
                    {
                        Umbrella.Instance.Analytics.SendEvent("no_internet_connection");
                        DradaVia.UI.PopUpBase.ShowPopup<DradaVia.UI.PopUpForceConnection>(m_delegate.GetForceConnectionPopUp(), null);
                    }
                }
                // Returns false only when the popup was shown.
                return !forcePopup;
            }
            return true;
        }
    }
}
