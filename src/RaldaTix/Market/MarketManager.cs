/*
 * Builds the market's parts and joins them: the inventory (what the player owns), the products
 * (the server's list, checked against the app store) and the special offers, which show their popup
 * from the prefab that the delegate gives. No-ads and the VIP subscription are the products with
 * the client IDs NO_ADS_CLIENT_ID and SUBSCRIPTION_CLIENT_ID.
 */
using System;
using KWAnalytics.Analytics;
using UnityEngine;
using Product = KWServer.Requests.Product;

namespace RaldaTix.Market
{
	public class MarketManager
	{
		public interface IDelegate
		{
			GameObject GetSpecialOfferPrefab();
		}

		public const string NO_ADS_CLIENT_ID = "no_ads";
		public const string SUBSCRIPTION_CLIENT_ID = "vip";

		private InventoryItemManager m_inventoryItemManager;
		private ProductManager m_productManager;
		private SpecialOfferManager m_specialOfferManager;

		public MarketManager()
		{
		}

		/// <summary>
		/// The inventory is loaded first, so the products fetched from the server find the player's
		/// purchases already in place.
		/// </summary>
		public void Initialise(IDelegate del, AnalyticsHandler analyticsHandler)
		{
			m_inventoryItemManager = new InventoryItemManager();
			m_productManager = new ProductManager();
			m_specialOfferManager = new SpecialOfferManager();

			m_inventoryItemManager.Initialise();
			m_specialOfferManager.Initialise(m_productManager, del);
			m_productManager.SetAnalyticsHandler(analyticsHandler);
			m_productManager.Initialise(m_inventoryItemManager, m_specialOfferManager);
		}

		public ProductManager GetProductManager()
		{
			return m_productManager;
		}

		public SpecialOfferManager GetSpecialOfferManager()
		{
			return m_specialOfferManager;
		}

		public InventoryItemManager GetInventoryItemManager()
		{
			return m_inventoryItemManager;
		}

		/// <summary>
		/// Does nothing (and never calls back) while the server has not listed the no-ads product.
		/// </summary>
		public void BuyNoAds(Action<Product, ProductManager.PurchaseResult> finishedCallback)
		{
			m_productManager.BuyProduct(m_productManager.GetProductWithClientID(NO_ADS_CLIENT_ID), finishedCallback);
		}

		/// <summary>
		/// False until the server has listed the subscription product.
		/// </summary>
		public bool GetSubscribed()
		{
			return m_inventoryItemManager.HasPurchasedProduct(m_productManager.GetProductWithClientID(SUBSCRIPTION_CLIENT_ID));
		}

		/// <summary>
		/// The project has no subscription popup of its own: the user's request opens the app
		/// store's full-screen purchase of the subscription. False when the server lists none.
		/// </summary>
		public bool ShowUserRequestedSubscriptionFullScreenPopUp()
		{
			Product subscription = m_productManager.GetProductWithClientID(SUBSCRIPTION_CLIENT_ID);
			if (subscription == null)
			{
				return false;
			}

			m_productManager.BuyProduct(subscription, null);
			return true;
		}

		/// <summary>
		/// The game's own subscription popup (unrequested) has no prefab or class in this project,
		/// so the game shows none.
		/// </summary>
		public void TryShowGameSubscriptionPopUp()
		{
		}
	}
}
