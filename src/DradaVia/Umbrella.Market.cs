/*
 * The Umbrella's market and ads part: BootMarket starts the ad manager and the market, and the Ads
 * and Market facades hand the game's calls on to them (AdsManager; MarketManager's products,
 * special offers and inventory) with no rules of their own.
 */
using System;
using FensaTec.Ads;
using RaldaTix.Interface;
using RaldaTix.Market;
using Product = KWServer.Requests.Product;

namespace DradaVia
{
    public partial class Umbrella
    {
        public class MarketAccess
        {
            private readonly MarketManager m_marketManager;

            public MarketAccess(MarketManager marketManager)
            {
                m_marketManager = marketManager;
            }

            public bool HasPurchasedNoAds()
            {
                return m_marketManager.GetInventoryItemManager().HasPurchasedNoAds();
            }

            public void BuyNoAds(Action<Product, ProductManager.PurchaseResult> finishedCallback)
            {
                m_marketManager.BuyNoAds(finishedCallback);
            }

            public void BuyProduct(Product product, Action<Product, ProductManager.PurchaseResult> finishedCallback)
            {
                m_marketManager.GetProductManager().BuyProduct(product, finishedCallback);
            }

            public Product GetProductWithCode(string code)
            {
                return m_marketManager.GetProductManager().GetProductWithCode(code);
            }

            public bool HasPurchasedProduct(Product product)
            {
                return m_marketManager.GetInventoryItemManager().HasPurchasedProduct(product);
            }

            public bool CanAffordProduct(Product product)
            {
                return m_marketManager.GetInventoryItemManager().CanAffordProduct(product);
            }

            public void DoCurrencyTransaction(string currency, int delta, string reason)
            {
                m_marketManager.GetInventoryItemManager().DoCurrencyTransaction(currency, delta, reason);
            }

            public bool GetSubscribed()
            {
                return m_marketManager.GetSubscribed();
            }

            public void TryShowGameSubscriptionPopUp()
            {
                m_marketManager.TryShowGameSubscriptionPopUp();
            }

            public bool ShowUserRequestedSubscriptionFullScreenPopUp()
            {
                return m_marketManager.ShowUserRequestedSubscriptionFullScreenPopUp();
            }

            public bool TryToShowSpecialOfferAtLocation(string location, bool allowOverOtherPopup = true)
            {
                return m_marketManager.GetSpecialOfferManager().TryShowSpecialOfferAtLocation(location, allowOverOtherPopup);
            }
        }

        public class AdsAccess
        {
            private readonly AdsManager m_adsManager;

            public AdsAccess(AdsManager adsManager)
            {
                m_adsManager = adsManager;
            }

            public bool ShowInterstitialAd(string location, Action onFinish = null)
            {
                return m_adsManager.TryToShowInterstitial(location, onFinish);
            }

            public bool CanShowRewardAd(string location)
            {
                return m_adsManager.CanShowUserRequestedAd(location);
            }

            public bool ShowRewardAd(string location, Action<AdsManager.VideoResult> onFinish)
            {
                return m_adsManager.ShowUserRequestedAd(location, onFinish);
            }
        }

        private AdsManager m_adsManager;
        private MarketManager m_marketManager;

        /// <summary>
        /// The facades are set first, as the ad manager asks the market whether no-ads is owned.
        /// The ad manager subscribes to the market events before the market starts, so it hears
        /// the inventory and the products as they arrive; banners start once both are running.
        /// </summary>
        private partial void BootMarket()
        {
            m_marketManager = new MarketManager();
            Market = new MarketAccess(m_marketManager);

            m_adsManager = gameObject.AddComponent<AdsManager>();
            Ads = new AdsAccess(m_adsManager);
            m_adsManager.Initialise();

            m_marketManager.Initialise(GetComponentInChildren<MarketInterface>(), m_analyticsHandler);
            m_adsManager.EnableBannerAds(true);
        }
    }
}
