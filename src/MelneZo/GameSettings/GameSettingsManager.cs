/*
 * Keeps the current game settings and refreshes them from the server. GetGameSettings returns the
 * cached object and, when more than ten minutes have passed since the last success and no request
 * is pending, also starts a request. The server reports back through the Success, Cache and Fail
 * callbacks. A new player invalidates the settings and forces an immediate request, and each
 * successful response replaces the settings and raises GameSettingsUpdated.
 */
using System.Collections;
using UnityEngine;
using KWServer.Requests;
using KWServer.Server;
using DradaVia.Utils;
using KWServer.Events;

namespace MelneZo.GameSettings
{
    public class GameSettingsManager : GameSettingsServer.IDelegate
    {
        public interface IDelegate
        {
            GameSettings GetGameSettings();
        }

        protected GameSettings m_gameSettings;
        /// <summary>
        /// Zero until the first success, so the first GetGameSettings call always sends a request.
        /// </summary>
        private long m_lastGameSettingsRequestTime = 0;
        private const int GAME_SETTINGS_REQUEST_CACHE_TIME = 9 * 60 * 1000; //9mins
        private const int GAME_SETTINGS_REQUEST_DELAY = 10 * 60 * 1000; //10mins

        private bool m_requestSent = false;
        private bool m_hasSettings = false;
        private IDelegate m_delegate;
        private GameSettingsServer m_server;

        public GameSettingsManager()
        {
 
        }

        public void Initialise(IDelegate del)
        {
            m_delegate = del;

            ServerEvents.NewPlayer += HandleNewPlayer;

            m_server = new GameSettingsServer(this);

            if (m_delegate != null && m_delegate.GetGameSettings() != null)
            {
                m_gameSettings = m_delegate.GetGameSettings();
            }
            else
            {
                m_gameSettings = new GameSettings();
            }
        }

        public void InvalidateSettings()
        {
            m_lastGameSettingsRequestTime = 0;

            m_hasSettings = false;
        }

        public bool HasSettings()
        {
            return m_hasSettings;
        }

        public GameSettings GetGameSettings()
        {
            long currentTime = TimeUtils.GetEpochTimeMills();
            // Example: after a success at T, a call at T+5 minutes returns the cached object, and
            // a call at T+11 minutes sends a request.
            if ((currentTime - m_lastGameSettingsRequestTime > GAME_SETTINGS_REQUEST_DELAY) && (!m_requestSent))
            {
                RequestGameSettings();
            }

            return m_gameSettings;
        }

        private void HandleNewPlayer(Player player)
        {
            InvalidateSettings();
            RequestGameSettings();
        }

        /// <summary>
        /// Polls every frame while no request is pending, so the ten-minute check keeps running
        /// without any other caller.
        /// </summary>
        private IEnumerator RepeatGameSettings()
        {
            while (true)
            {
                if (m_requestSent == false)
                {
                    GetGameSettings();
                }

                yield return null;
            }
        }

        private void RequestGameSettings()
        {
            m_requestSent = true;

            // The 9-minute cache window is passed only once settings exist; after
            // InvalidateSettings it is 0.
            m_server.GetGameSettings((m_hasSettings) ? GAME_SETTINGS_REQUEST_CACHE_TIME : 0);
        }

        public void GetGameSettingsSuccess(ResponseObjectHandler objHandler)
        {
            m_requestSent = false;

            m_hasSettings = true;
            // The time is recorded even if neither lookup yields settings, which postpones the
            // next request by ten minutes.
            m_lastGameSettingsRequestTime = TimeUtils.GetEpochTimeMills();

            GameSettings gameSettings = objHandler.GetHelperObject<GameSettings>();
            if (gameSettings == null)
            {
                gameSettings = objHandler.GetHit<GameSettings>("settings");    
            }

            if (gameSettings != null)
            {
                m_gameSettings = gameSettings;

                DradaVia.Umbrella.Instance.Server.WriteOutCache();

                GameSettingsEvents.SendGameSettingsUpdatedEvent();
            }
        }

        /// <summary>
        /// Replaces the settings without clearing m_requestSent and without raising
        /// GameSettingsUpdated.
        /// </summary>
        public void GetGameSettingsCache(ResponseObjectHandler objHandler)
        {
            m_hasSettings = true;
            m_gameSettings = objHandler.GetHit<GameSettings>("settings");
        }

        /// <summary>
        /// The request time is left unchanged, so the next GetGameSettings call retries at once.
        /// </summary>
        public void GetGameSettingsFail()
        {
            m_requestSent = false;
        }
    }
}
