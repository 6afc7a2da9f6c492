/*
 * What the player owns from the market, kept in the save data: each product bought (products
 * bucket, by product code), no-ads (ads bucket) and the soft currency balances (bank bucket, by
 * currency code). A product's side effects are its ownership and, for the no-ads product, no-ads;
 * they are added when a purchase completes and removed when the server revokes it.
 */
using DradaVia;
using DradaVia.SaveData;
using RaldaTix.Events;
using Product = KWServer.Requests.Product;

namespace RaldaTix.Market
{
	public class InventoryItemManager
	{
		private bool m_hasInventory = false;

		public InventoryItemManager()
		{
		}

		/// <summary>
		/// The inventory is the saved one, so it is there as soon as the market starts.
		/// </summary>
		public void Initialise()
		{
			m_hasInventory = true;
			MarketEvents.SendInventoryFetchedEvent();
		}

		public bool HasInventory()
		{
			return m_hasInventory;
		}

		public void PurchaseInventoryItemsFromProduct(Product product)
		{
			AddProductSideEffectsToPlayerInventory(product);
		}

		public void AddProductSideEffectsToPlayerInventory(Product product)
		{
			SetProductSideEffects(product, true);
		}

		public void RemoveProductSideEffectsFromPlayerInventory(Product product)
		{
			SetProductSideEffects(product, false);
		}

		private void SetProductSideEffects(Product product, bool owned)
		{
			if (product == null)
			{
				return;
			}

			Umbrella.Instance.Core.SetBool(BucketProducts.PURCHASED_PRODUCT, owned, storageKey: product.code);
			if (product.clientID == MarketManager.NO_ADS_CLIENT_ID)
			{
				Umbrella.Instance.Core.SetBool(BucketAds.HAS_PURCHASED_NO_ADS, owned);
			}

			Umbrella.Instance.Core.SaveBucketData();
		}

		public bool HasPurchasedProduct(Product product)
		{
			return product != null && Umbrella.Instance.Core.GetBool(BucketProducts.PURCHASED_PRODUCT, false, storageKey: product.code);
		}

		public bool HasPurchasedNoAds()
		{
			return Umbrella.Instance.Core.GetBool(BucketAds.HAS_PURCHASED_NO_ADS, false);
		}

		public int GetCurrency(string currency)
		{
			return Umbrella.Instance.Core.GetInt(BucketBank.BANK_CURRENCY_AMMOUNT, 0, storageKey: currency);
		}

		public bool CanAffordProduct(Product product)
		{
			return GetCurrency(product.GetCostCurrency()) >= product.GetCost();
		}

		/// <summary>
		/// Adds the delta (negative to spend) to the currency's balance; the reason names what it
		/// was for.
		/// </summary>
		public void DoCurrencyTransaction(string currency, int delta, string reason)
		{
			Umbrella.Instance.Core.SetInt(BucketBank.BANK_CURRENCY_AMMOUNT, GetCurrency(currency) + delta, storageKey: currency);
			Umbrella.Instance.Core.SaveBucketData();
		}
	}
}
