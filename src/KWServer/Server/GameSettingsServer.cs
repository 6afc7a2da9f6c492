/*
 * Fetches the game settings: one "game_settings" hit with the id "settings", kept in the disk
 * cache.
 */
using System.Collections;
using DradaVia;
using DradaVia.Utils;
using KWServer.Requests;

namespace KWServer.Server
{
    public class GameSettingsServer : BaseServer
    {
        public interface IDelegate
        {
            void GetGameSettingsSuccess(ResponseObjectHandler objHandler);
            void GetGameSettingsCache(ResponseObjectHandler objHandler);
            void GetGameSettingsFail();
        }

        private IDelegate m_delegate;

        public GameSettingsServer(IDelegate myDelegate)
        {
            m_delegate = myDelegate;
        }

        /// <summary>
        /// cacheTime is in ms. With 60000 and an answer cached 20000 ms ago, GetGameSettingsCache
        /// gets it first, then GetGameSettingsSuccess gets the same cached answer, and no call
        /// reaches the server.
        /// </summary>
        public void GetGameSettings(int cacheTime)
        {
            // No helperCacheSearch is given, so a cached answer reaches the cache callback with
            // every helper removed.
            Request request = new Request()
            {
                method = "GET",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/settings",
                cacheToDisk = true,
                hitCacheSearch = new CacheSearchCriteria() { type = typeof(MelneZo.GameSettings.GameSettings) },
            };

            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), GetGameSettingsFailed,
                m_delegate.GetGameSettingsSuccess, m_delegate.GetGameSettingsCache, cacheTime, -1f);
        }

        /// <summary>
        /// Only the fact of failure reaches the delegate; the error table is dropped.
        /// </summary>
        private void GetGameSettingsFailed(Hashtable error)
        {
            m_delegate.GetGameSettingsFail();
        }
    }
}
