/*
 * Fetches the store: "product" hits with "product_category" and "product_special_offer" helpers,
 * kept in the disk cache.
 */
using System.Collections;
using DradaVia;
using DradaVia.Utils;
using KWServer.Requests;

namespace KWServer.Server
{
    public class ProductServer : BaseServer
    {
        public interface IDelegate
        {
            void GetProductsSuccess(ResponseObjectHandler objHandler);
            void GetProductsCacheSuccess(ResponseObjectHandler objHandler);
            void GetProductsFail();
        }

        private IDelegate m_delegate;

        public ProductServer(IDelegate myDelegate)
        {
            m_delegate = myDelegate;
        }

        /// <summary>
        /// If the cache is fresh (younger than cacheTime ms), GetProductsSuccess gets the cached
        /// answer whole. GetProductsCacheSuccess has already received it, filtered to the types
        /// below.
        /// </summary>
        public void GetProducts(int cacheTime)
        {
            // Helpers of types other than these two are dropped from the answer given to the cache
            // callback, but not from the answer handed to the success callback.
            Request request = new Request()
            {
                method = "GET",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/products",
                cacheToDisk = true,
                hitCacheSearch = new CacheSearchCriteria() { type = typeof(Product) },
                helperCacheSearch = new CacheSearchCriteria[]
                {
                    new CacheSearchCriteria() { type = typeof(ProductCategory) },
                    new CacheSearchCriteria() { type = typeof(ProductSpecialOffer) },
                },
            };

            // The request joins the group named after the runtime class, which HasPendingRequests
            // can check. A timeout of -1 takes the 10 s default.
            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), GetProductsFailed,
                m_delegate.GetProductsSuccess, m_delegate.GetProductsCacheSuccess, cacheTime, -1f);
        }

        /// <summary>
        /// The error table is dropped; the delegate only learns that the request failed.
        /// </summary>
        private void GetProductsFailed(Hashtable error)
        {
            m_delegate.GetProductsFail();
        }
    }
}
