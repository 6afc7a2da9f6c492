/*
 * Fetches the cross promotion ads: "cross_promotion_ad" hits (each naming its location) with the
 * "cross_promotion_location" helpers (their objectID is the location name), kept in the disk
 * cache.
 */
using System.Collections;
using DradaVia;
using DradaVia.Utils;
using KWServer.Requests;

namespace KWServer.Server
{
    public class CrossPromotionServer : BaseServer
    {
        /// <summary>
        /// Answers come through these. GetCrossPromotionCache runs inside GetCrossPromotion itself
        /// when a cached answer exists, before the server's answer or failure arrives.
        /// </summary>
        public interface IDelegate
        {
            void GetCrossPromotionSuccess(ResponseObjectHandler objHandler);
            void GetCrossPromotionCache(ResponseObjectHandler objHandler);
            void GetCrossPromotionFailed();
        }

        private IDelegate m_delegate;

        public CrossPromotionServer(IDelegate myDelegate)
        {
            m_delegate = myDelegate;
        }

        public void GetCrossPromotion()
        {
            // Before the cache callback sees a cached answer, it is cut down to these searched
            // types, so only ad hits and location helpers stay.
            Request request = new Request()
            {
                method = "GET",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/crosspromotion",
                cacheToDisk = true,
                hitCacheSearch = new CacheSearchCriteria() { type = typeof(CrossPromotionAd) },
                helperCacheSearch = new CacheSearchCriteria[]
                {
                    new CacheSearchCriteria() { type = typeof(CrossPromotionLocationInfo) },
                },
            };

            // With a cacheTime of 0, a cached answer is never fresh, so the server is called every
            // time. The timeout of -1 falls back to the 10 s default.
            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), GetCrossPromotionFailed,
                m_delegate.GetCrossPromotionSuccess, m_delegate.GetCrossPromotionCache, 0, -1f);
        }

        /// <summary>
        /// The delegate's failure takes no arguments, so the error's code and message are dropped
        /// here.
        /// </summary>
        private void GetCrossPromotionFailed(Hashtable error)
        {
            m_delegate.GetCrossPromotionFailed();
        }
    }
}
