/*
 * The app store side of the market, over the store's billing (UnityEngine.Purchasing). FetchProducts
 * asks the store for the products that need a store receipt, by kind, and hands the store's list
 * (availability, prices, receipts) to the delegate. BuyProductID starts a purchase of a listed
 * product, and the delegate hears of its completion or failure; RestorePurchases asks the store to
 * replay what the account owns, each through the same completion call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace RaldaTix.Market
{
	public class AppStore : IStoreListener
	{
		public interface IDelegate
		{
			void OnFetchedAppStoreProducts(ProductCollection appStoreProducts);
			void OnAppStorePurchasedComplete(Product purchasedProduct);
			void OnAppStorePurchasedFailed();
		}

		private IDelegate m_delegate;
		private IStoreController m_storeController;
		private IExtensionProvider m_storeExtensions;

		public AppStore()
		{
		}

		public void Initialise(IDelegate del)
		{
			m_delegate = del;
		}

		public void FetchProducts(List<string> nonConsumableIDs, List<string> consumableIDs, List<string> subscriptionIDs)
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			foreach (string id in nonConsumableIDs)
			{
				builder.AddProduct(id, ProductType.NonConsumable);
			}

			foreach (string id in consumableIDs)
			{
				builder.AddProduct(id, ProductType.Consumable);
			}

			foreach (string id in subscriptionIDs)
			{
				builder.AddProduct(id, ProductType.Subscription);
			}

			UnityPurchasing.Initialize(this, builder);
		}

		public void BuyProductID(string productID)
		{
			Product product = m_storeController != null ? m_storeController.products.WithID(productID) : null;

			if (product != null && product.availableToPurchase)
			{
				m_storeController.InitiatePurchase(product);
			}
			else
			{
				m_delegate.OnAppStorePurchasedFailed();
			}
		}

		public void RestorePurchases()
		{
			if (m_storeExtensions != null)
			{
				m_storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions((bool result) =>
				{
					Debug.Log("AppStore: restore finished: " + result);
				});
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_storeController = controller;
			m_storeExtensions = extensions;

			m_delegate.OnFetchedAppStoreProducts(controller.products);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("AppStore: initialise failed: " + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			m_delegate.OnAppStorePurchasedComplete(e.purchasedProduct);

			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log("AppStore: purchase of " + product.definition.id + " failed: " + failureReason);

			m_delegate.OnAppStorePurchasedFailed();
		}
	}
}
