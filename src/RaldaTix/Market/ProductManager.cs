/*
 * Keeps the server's product catalogue and categories, sends products that need a store receipt
 * through the app store, and sells the rest for soft currency. Initialise loads unverified
 * receipts saved in PlayerPrefs, creates the product server, purchase server and app store, then
 * requests products. Each product response rebuilds the categories and the catalogue and asks the
 * app store for the receipt products, whose store prices are written back in
 * OnFetchedAppStoreProducts. A purchase sets m_purchaseInProgress, which blocks new purchases and
 * restores until FinishedPurchaseRoutine clears it. Each app-store purchase is saved as a
 * ProductData record and sent to the purchase server, and PurchaseSuccess or PurchaseFail drop it,
 * while TryToRestoreSavedRestores sends the remaining records one per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using KWServer.Server;
using KWServer.Requests;
using KWServer.Events;
using KWAnalytics.Analytics;
using DradaVia;
using RaldaTix.Market;
using RaldaTix.Events;
using Product = KWServer.Requests.Product;

namespace RaldaTix.Market
{
	/// <summary>
	/// Implements all three delegate interfaces, so callbacks from the product server, purchase
	/// server and app store all land on this one instance and share the fields below.
	/// </summary>
	public class ProductManager : ProductServer.IDelegate, AppStore.IDelegate, PurchaseServer.IDelegate
	{
		/// <summary>
		/// FinishedPurchaseRoutine treats NONE as "no result": it clears the purchase lock but
		/// neither calls nor drops the stored callback.
		/// </summary>
		public enum PurchaseResult
		{
			NONE = 0,
			SUCCESS = 1,
			SUCCESS_APP_STORE = 2,
			CANNOT_AFFORD = 3,
			ERROR = 4
		}

		/// <summary>
		/// Serialized with JsonUtility into PlayerPrefs under RESTORE_PREFS_KEY, so pending
		/// receipts survive an app restart.
		/// </summary>
		[Serializable]
		public class RestoreProductsData
		{
			public List<ProductData> products = new List<ProductData>();
		}

		/// <summary>
		/// One app-store purchase waiting for server verification; restore is true when it arrived
		/// with no purchase in progress, and localisedPrice holds the decimal price's ToString
		/// rather than the formatted store string.
		/// </summary>
		[Serializable]
		public class ProductData
		{
			public string productDefID;
			public string receipt;
			public bool restore;
			public string localisedPrice;
			public string currencyCode;
			public bool subscription;
			public string transactionID;
		}

		private const int PRODUCTS_REQUEST_CACHE_TIME = 540000;

		/// <summary>
		/// Key of the JSON copy of m_productsToRestore; it is rewritten on every change and deleted
		/// once the list becomes empty.
		/// </summary>
		private const string RESTORE_PREFS_KEY = "products_restore";

		private AppStore m_appStore = null;
		private PurchaseServer m_purchaseServer = null;

		/// <summary>
		/// Stays null until Initialise finds saved JSON or the first app-store purchase completes.
		/// </summary>
		private RestoreProductsData m_productsToRestore = null;
		/// <summary>
		/// A single slot: each BuyProduct or RestorePurchases call replaces it, and only
		/// FinishedPurchaseRoutine with a result other than NONE clears it.
		/// </summary>
		private Action<Product, PurchaseResult> m_finishedCallback = null;

		private ProductServer m_productServer = null;

		private bool m_evrarioProductsReady = false;

		/// <summary>
		/// Products the app store reported as available; BuyIAPProductInternal only goes ahead for
		/// products in this list.
		/// </summary>
		private readonly List<Product> m_storeVerifiedProducts = new List<Product> ();
		/// <summary>
		/// The full catalogue from the product server, cleared and refilled on every product
		/// response.
		/// </summary>
		private readonly List<Product> m_evrarioProducts = new List<Product>();

		/// <summary>
		/// Works as a lock: while set, BuyProduct, RestorePurchases and TryToRestoreSavedRestores
		/// do nothing.
		/// </summary>
		private Product m_purchaseInProgress = null;

		private AnalyticsHandler m_analyticsHandler;
		private InventoryItemManager m_inventoryItemManager;
		private SpecialOfferManager m_specialOfferManager;
		/// <summary>
		/// Keyed by category objectID. The category overload of GetAllShopProducts indexes it with
		/// product.category, so every shop product's category must be among the response's helper
		/// objects or the indexer throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, ProductCategory> m_productCategories = new Dictionary<string, ProductCategory>();

		public void Initialise(InventoryItemManager inventoryItemManager, SpecialOfferManager specialOfferManager)
		{
			m_inventoryItemManager = inventoryItemManager;
			m_specialOfferManager = specialOfferManager;

			// Saved receipts are loaded before products are requested so that TryFetchProducts can
			// reapply and resend them.
			if (PlayerPrefs.HasKey(RESTORE_PREFS_KEY))
			{
				string restoreJson = PlayerPrefs.GetString(RESTORE_PREFS_KEY, string.Empty);
				m_productsToRestore = JsonUtility.FromJson<RestoreProductsData> (restoreJson);
			}

			m_productServer = new ProductServer (this);
			m_purchaseServer = new PurchaseServer (this);

			m_appStore = new AppStore ();
			// The app store gets this instance as its delegate before any product fetch can ask it
			// for products.
			m_appStore.Initialise (this);

			GetServerProducts (0);

			ServerEvents.NewPlayer += HandleNewPlayer;
		}

		public void SetAnalyticsHandler(AnalyticsHandler analyticsHandler)
		{
			m_analyticsHandler = analyticsHandler;
		}

		public bool HasProducts()
		{
			return m_evrarioProducts.Count > 0;
		}

		/// <summary>
		/// A new player gets a fresh product request, and pending receipts are retried on that
		/// player's behalf.
		/// </summary>
		private void HandleNewPlayer(Player player)
		{
			GetServerProducts(0);
			TryToRestoreSavedRestores();
		}

		private void GetServerProducts(int time)
		{
			m_productServer.GetProducts (time);
		}

		/// <summary>
		/// Splits receipt products into subscription, consumable and non-consumable id lists for
		/// the app store; products without a receipt requirement go into the catalogue only.
		/// </summary>
		private void TryFetchProducts (ResponseObjectHandler objHandler)
		{
			// We need to clear the list before adding new ones to it as when the app is not restared and moved to a new submarket the same product has already been fetched and we should
			// make sure to start from a clean slate.
			m_evrarioProducts.Clear();

			// Special offers arrive as helper objects on the same response and are handed over
			// before the catalogue is filled.
			m_specialOfferManager.SetSpecialOffers(objHandler.GetHelperObjects<ProductSpecialOffer>());

			List<string> productIDList = new List<string>();
			List<string> productConsumableIDList = new List<string>();
			List<string> productSubscriptionIDList = new List<string>();

			int numHits = objHandler.GetNumHits();
			for( int i = 0; i < numHits; i++)
			{
				Product product = objHandler.GetHitFromIndex<Product>(i);
				if (product != null)
				{
					product.Print("Evrario product code: "+product.code+" ", (int)Umbrella.DebugType.CODE);
					product.Print("Evrario product productType: "+product.productType+" ", (int)Umbrella.DebugType.CODE);
					product.Print("Evrario product requiresStoreReceipt: "+product.requiresStoreReceipt+" ", (int)Umbrella.DebugType.CODE);

					// For example, a product with requiresStoreReceipt true and productType
					// "subscription" goes in the subscription list whatever its consumable flag
					// says.
					if (product.requiresStoreReceipt == true)
					{
						if (product.productType == "subscription")
						{
							productSubscriptionIDList.Add(product.code);
						}
						else
						{
							if (product.consumable == true)
							{
								productConsumableIDList.Add(product.code);
							}
							else
							{
								productIDList.Add(product.code);
							}
						}

						// A missing price, or a price of exactly 0.01, is shown as "-" until
						// OnFetchedAppStoreProducts writes the store's price over it.
						if (product.localizedPrice == null || product.localizedPrice == "" || product.price == 0.01M)
						{
							product.localizedPrice = "-";
						}
					}
					m_evrarioProducts.Add(product);
				}
			}

			m_appStore.FetchProducts (productIDList, productConsumableIDList, productSubscriptionIDList);
			// Reapplies every pending receipt's side effects so that unverified purchases still
			// appear in the inventory after a reload.
			AddAllRestoreDataToClientInventory ();

			// No point trying to restore purchases if we're not logged in...
			if (Umbrella.Instance.Server.GetHasAuthPlayer() == true)
			{
				TryToRestoreSavedRestores ();
			}
		}

		/// <summary>
		/// Products keep catalogue order. OnFetchedAppStoreProducts moves store-verified products
		/// to the end, so they come after products that need no receipt.
		/// </summary>
		public List<Product> GetAllShopProducts(bool includeInactive = true)
		{
			List<Product> showableProductsInShop = new List<Product>();

			foreach (Product product in m_evrarioProducts)
			{
				if (product.showInShop == true)
				{
					if (includeInactive == true)
					{
						showableProductsInShop.Add(product);
					}
					else
					{
						if (product.active == true)
						{
							showableProductsInShop.Add(product);
						}
					}
				}
			}

			return showableProductsInShop;
		}

		/// <summary>
		/// Compares the category's code, not its objectID, against the given string.
		/// </summary>
		public List<Product> GetAllShopProducts(string category, bool includeInactive = true)
		{
			List<Product> showableProductsInShop = new List<Product>();

			foreach (Product product in m_evrarioProducts)
			{
				if (product.showInShop == true && m_productCategories[product.category].code == category)
				{
					if (includeInactive == true)
					{
						showableProductsInShop.Add(product);
					}
					else
					{
						if (product.active == true)
						{
							showableProductsInShop.Add(product);
						}
					}
				}
			}

			return showableProductsInShop;
		}

		/// <summary>
		/// Linear scan that returns the first product with a matching clientID, or null.
		/// </summary>
		public Product GetProductWithClientID(string clientID)
		{
			foreach (Product item in m_evrarioProducts)
			{
				if (item.clientID == clientID)
				{
					return item;
				}
			}

			return null;
		}

		public Product GetProductWithCode(string code)
		{
			Product product = null;

			if (m_evrarioProducts != null)
			{
				product = m_evrarioProducts.Find(delegate(Product item) {
					return item.code == code;
				});
			}

			return product;
		}

		/// <summary>
		/// Returns null unless the app store listed this code as available to purchase.
		/// </summary>
		public Product GetStoreVerifiedProduct(string productCode)
		{
			Product product = null;

			if (m_storeVerifiedProducts != null)
			{
				product = m_storeVerifiedProducts.Find(delegate(Product item) {
					return item.code == productCode;
				});
			}

			return product;
		}

		/// <summary>
		/// When the product is not store verified, nothing happens: the lock stays clear and the
		/// callback saved by BuyProduct is not called.
		/// </summary>
		private void BuyIAPProductInternal(Product product)
		{
			if (GetStoreVerifiedProduct (product.code) != null)
			{
				// Set before BuyProductID so that OnAppStorePurchasedComplete records this
				// purchase with restore false.
				m_purchaseInProgress = product;
				m_appStore.BuyProductID (product.code);
			}
		}

		/// <summary>
		/// The whole soft-currency purchase runs synchronously, and the lock is set and cleared
		/// within this call.
		/// </summary>
		private void BuySoftCurrencyProductInternal(Product product)
		{
			if (Umbrella.Instance.Market.CanAffordProduct(product))
			{
				m_purchaseInProgress = product;

				m_inventoryItemManager.PurchaseInventoryItemsFromProduct(product);

				// The cost is passed negated, so a product costing 50 in some currency becomes
				// DoCurrencyTransaction(currency, -50, name).
				Umbrella.Instance.Market.DoCurrencyTransaction(product.GetCostCurrency(), -product.GetCost(), product.name);
				SendSoftCurrencyPurchaseEvent(product.objectID, product.GetCostCurrency(), product.GetCost());
				FinishedPurchaseRoutine(PurchaseResult.SUCCESS);
			}
			else
			{
				FinishedPurchaseRoutine(PurchaseResult.CANNOT_AFFORD);
			}
		}

		/// <summary>
		/// A null product, or a purchase already in progress, is ignored without calling
		/// finishedCallback.
		/// </summary>
		public void BuyProduct(Product product, Action<Product, PurchaseResult> finishedCallback)
		{
			if (product != null)
			{
				if (m_purchaseInProgress == null)
				{
					m_finishedCallback = finishedCallback;

					if (product.requiresStoreReceipt == true)
					{
						BuyIAPProductInternal(product);
					}
					else
					{
						BuySoftCurrencyProductInternal(product);
					}				
				}
			}
		}

		private void SendSoftCurrencyPurchaseEvent(string productID, string currencyType, int ammount)
		{
		}

		/// <summary>
		/// Does not set m_purchaseInProgress, so purchases the store replays are saved with restore
		/// true.
		/// </summary>
		public void RestorePurchases(Action<Product, PurchaseResult> finishedCallback)
		{
			if (m_purchaseInProgress == null)
			{
				m_finishedCallback = finishedCallback;
				m_appStore.RestorePurchases ();
			}
		}

		private void FinishedPurchaseRoutine(PurchaseResult result = PurchaseResult.NONE)
		{
			Product product = m_purchaseInProgress;

			// We do this before broadcasting the event so that we can re-request again from within any event handling and not receive a race condition issue.
			m_purchaseInProgress = null;

			if (result != PurchaseResult.NONE)
			{
				if (m_finishedCallback != null)
				{
					m_finishedCallback (product, result);
					m_finishedCallback = null;
				}
			}
		}

		/// <summary>
		/// The server has verified one or more purchases. Each Purchase hit drops its pending
		/// record and applies its side effects; a hit that is not a Purchase is read as a
		/// SubscriptionRecord from index 0, and each of its subscriptions is handled the same way.
		/// </summary>
		public void PurchaseSuccess(ResponseObjectHandler objHandler)
		{
			ProductData succesfullProductData = null;

			for (int i = 0; i < objHandler.GetNumHits(); i++)
			{
				Purchase purchase = objHandler.GetHitFromIndex<Purchase>(i);
				if (purchase != null)
				{
					// Returns null when no pending record matches, which also replaces any record
					// found earlier, so only the last match feeds analytics.
					succesfullProductData = RemoveProductDataFromRestore(purchase.productCode);

					Product product = m_evrarioProducts.Find(delegate(Product item) {
						return item.code == purchase.productCode;
					});

					m_inventoryItemManager.AddProductSideEffectsToPlayerInventory(product);
				}
				else
				{
					SubscriptionRecord subscriptionPurchaseRecord = objHandler.GetHitFromIndex<SubscriptionRecord>(0);
					if (subscriptionPurchaseRecord != null)
					{
						if (subscriptionPurchaseRecord.subscriptions != null && subscriptionPurchaseRecord.subscriptions.Length > 0)
						{
							foreach(SubscriptionRecord.Subscription subscription in subscriptionPurchaseRecord.subscriptions)
							{
								succesfullProductData = RemoveProductDataFromRestore(subscription.productCode);

								Product product = m_evrarioProducts.Find(delegate(Product item) {
									return item.code == subscription.productCode;
								});

								m_inventoryItemManager.AddProductSideEffectsToPlayerInventory(product);
							}
						}
					}
				}
			}

			// Analytics uses the catalogue price, which OnFetchedAppStoreProducts set from the
			// store's localized decimal price, together with the currency, transaction id and
			// receipt that were saved with the record.
			if (succesfullProductData != null)
			{
				Product product = m_evrarioProducts.Find(delegate(Product item) {
					return item.code == succesfullProductData.productDefID;
				});

				if (Umbrella.Instance.Server.GetIsLiveEnvironment() == true)
				{
					m_analyticsHandler.SendProductPurchased(product.price, 
						succesfullProductData.currencyCode, 
						succesfullProductData.productDefID, 
						succesfullProductData.transactionID, 
						succesfullProductData.receipt);
				}
			}

			// Called with NONE: it releases the lock so that the TryToRestoreSavedRestores call
			// below can send the next pending record, but the callback is left in place.
			FinishedPurchaseRoutine();
			MarketEvents.SendProductsFetchedEvent ();
			Umbrella.Instance.Server.WriteOutCache ();
			// Each verified purchase starts the next send, so pending records drain one server
			// round trip at a time.
			TryToRestoreSavedRestores ();		
		}

		public void PurchaseFail(Hashtable errorTable)
		{
			if (errorTable.ContainsKey ("code"))
			{
				// The cast requires the "code" value to be a boxed int.
				int httpCode = (int)errorTable ["code"];

				// We need to let the player know something went wrong with their purchase and even although in most cases not delivering the item is a valid option we need to let them know item is not coming.
				// Sadly because the purchase failed on the server we dont have their name and a link to send them to for support but they should be able to google to find it.

				// Player purchase has expired or playher balance is not matching our records so we need to remove product from their inventory.
				if (httpCode == 403 || httpCode == 424)
				{
					// For 403 or 424, the pending record is dropped and its side effects are taken
					// back out of the inventory.
					RemoveProductDataFromRestore(m_purchaseInProgress.code);
					m_inventoryItemManager.RemoveProductSideEffectsFromPlayerInventory(m_purchaseInProgress);
					FinishedPurchaseRoutine(PurchaseResult.ERROR);
					MarketEvents.SendProductsFetchedEvent ();
					TryToRestoreSavedRestores ();
				}
				else
				{
					// Any other code keeps the pending record, so it is sent again on the next
					// product fetch or new player.
					FinishedPurchaseRoutine(PurchaseResult.NONE);
				}
			}

			MarketEvents.SendProductsFetchedEvent ();
		}

		public void GetProductsSuccess (ResponseObjectHandler objHandler)
		{
			// The network response and the cached response go through the same two steps.
			GetCategories(objHandler);
			TryFetchProducts (objHandler);
		}

		private void GetCategories(ResponseObjectHandler objHandler)
		{
			List<ProductCategory> categories = objHandler.GetHelperObjects<ProductCategory>();

			// Rebuilt from scratch on each response; Add throws if two categories share an
			// objectID.
			m_productCategories.Clear();

			for (int i = 0; i < categories.Count; i++)
			{
				ProductCategory category = categories[i];

				if (category != null)
				{
					m_productCategories.Add(category.objectID, category); //the categories are requested once in scene, they are cached and reloaded from the file, so the payload doesn't include them. We can link them by category
                                                                   //objectIDs or just recreate this dictionary.
                }
			}
		}

		public void GetProductsCacheSuccess(ResponseObjectHandler objHandler)
		{
			GetCategories(objHandler);
			TryFetchProducts (objHandler);
		}

		public void GetProductsFail ()
		{
		}

		public void OnFetchedAppStoreProducts(ProductCollection appStoreProducts)
		{
			// With the upgrade flag set, a restore starts with a null callback, which replaces any
			// callback that was stored.
			if (Umbrella.Instance.Core.GetBool("upgrade_restore_required", false, storageKey: null) == true)
			{
				RestorePurchases(null);
			}

			m_storeVerifiedProducts.Clear ();

			ProductCollection allProducts = appStoreProducts;
			for (int i = 0; i < allProducts.all.Length; i++)
			{
				UnityEngine.Purchasing.Product appStoreProduct = allProducts.all [i];
				// Only products the store marks as available are matched, by store definition id
				// against the catalogue code.
				if (appStoreProduct.availableToPurchase == true)
				{
					Product evrarioProduct = m_evrarioProducts.Find(delegate(Product item) {
						return item.code == appStoreProduct.definition.id;
					});

					if (evrarioProduct != null)
					{
						evrarioProduct.localizedPrice = appStoreProduct.metadata.localizedPriceString;
						evrarioProduct.currencyCode = appStoreProduct.metadata.isoCurrencyCode;
						// Overwrites the "-" placeholder and the server price with the store's
						// localized string, ISO currency and decimal price.
						evrarioProduct.price = appStoreProduct.metadata.localizedPrice;

						// A subscription that has no store receipt but is recorded as purchased in
						// the inventory is sent to the purchase server by its store-specific id,
						// with null transaction and receipt.
						if (appStoreProduct.hasReceipt == false && evrarioProduct.productType == "subscription")
						{
							if (m_inventoryItemManager.HasInventory() && m_inventoryItemManager.HasPurchasedProduct(evrarioProduct) == true)
							{
								m_purchaseServer.PurchaseAppStoreSubscription(appStoreProduct.definition.storeSpecificId, null, null);
							}
						}

						m_storeVerifiedProducts.Add(evrarioProduct);
						// Remove followed by Add moves the product to the end of the catalogue, so
						// verified products follow in the order the store listed them.
						m_evrarioProducts.Remove(evrarioProduct);
						m_evrarioProducts.Add(evrarioProduct);
					}
				}
			}
			MarketEvents.SendProductsFetchedEvent ();
		}

		/// <summary>
		/// Sends only the first pending record whose product is in the catalogue, sets the lock and
		/// stops; later records wait for PurchaseSuccess or PurchaseFail to call this again.
		/// Records whose product is not in the catalogue are skipped and stay saved.
		/// </summary>
		private void TryToRestoreSavedRestores()
		{
			// We cant restore anything while purchase is in progress
			if (m_purchaseInProgress == null)
			{
                // Gives us our pending products that need server verification
                if (m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count > 0)
                {
                    for (int i = 0; i < m_productsToRestore.products.Count; i++)
                    {
                        ProductData productData = m_productsToRestore.products[i];
                        if (productData != null)
                        {
                            Product product = m_evrarioProducts.Find(delegate (Product item) {
                                return item.code == productData.productDefID;
                            });

                            if (product != null)
                            {
                                m_purchaseInProgress = product;

                                // Subscriptions send the transaction id and receipt; other
                                // products also send the restore flag, price string and currency
                                // code.
                                if (productData.subscription)
                                {
                                    m_purchaseServer.PurchaseAppStoreSubscription(productData.productDefID, productData.transactionID, productData.receipt);
                                }
                                else
                                {
                                    m_purchaseServer.PurchaseAppStoreProduct(productData.productDefID, productData.receipt, productData.restore, productData.localisedPrice, productData.currencyCode);
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Removes the first record with the given code and persists the list only if something was
		/// removed. With records A and B, removing A saves JSON holding B, and removing B then
		/// deletes the key.
		/// </summary>
		private ProductData RemoveProductDataFromRestore(string code)
		{
			ProductData restoredProductData = null;

			if (m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count > 0)
			{
				for (int i = 0; i < m_productsToRestore.products.Count; i++)
				{
					ProductData productData = m_productsToRestore.products[i];
					if (productData.productDefID == code)
					{
						restoredProductData = productData;
						m_productsToRestore.products.Remove(productData);
						break;
					}
				}
			}

			if (restoredProductData != null && m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count == 0)
			{
				PlayerPrefs.DeleteKey(RESTORE_PREFS_KEY);
			}
			else if (restoredProductData != null && m_productsToRestore != null && m_productsToRestore.products != null)
			{
				string restoreJSON = JsonUtility.ToJson (m_productsToRestore);
				PlayerPrefs.SetString (RESTORE_PREFS_KEY, restoreJSON);
			}

			return restoredProductData;
		}

		/// <summary>
		/// Applies side effects for every pending record whose product is in the catalogue, whether
		/// or not the server has verified it.
		/// </summary>
		private void AddAllRestoreDataToClientInventory()
		{
			if (m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count > 0)
			{
				for (int i = 0; i < m_productsToRestore.products.Count; i++)
				{
					ProductData productData = m_productsToRestore.products [i];
					Product product = m_evrarioProducts.Find(delegate(Product item) {
						return item.code == productData.productDefID;
					});

					if (product != null)
					{
						m_inventoryItemManager.AddProductSideEffectsToPlayerInventory (product);
					}
				}
			}
		}

		public void OnAppStorePurchasedComplete(UnityEngine.Purchasing.Product purchasedProduct)
		{
			if (Umbrella.Instance.Core.GetBool("upgrade_restore_required", false, storageKey: null) == true)
			{
				// A completed store purchase clears the upgrade flag, so OnFetchedAppStoreProducts
				// stops starting restores.
				Umbrella.Instance.Core.SetBool("upgrade_restore_required", false, storageKey: null);
			}

			// If restore success then we need to add the purchase to the player's local inventory		
			Product product = m_evrarioProducts.Find(delegate(Product item) {
				return item.code == purchasedProduct.definition.id;
			});

			if (product != null)
			{
				// Side effects are applied at once, and the record is saved before the server call
				// so it is resent if verification never arrives.
				m_inventoryItemManager.AddProductSideEffectsToPlayerInventory(product);

				if (m_productsToRestore == null)
				{
					m_productsToRestore = new RestoreProductsData ();
				}

				ProductData restoreProductData = new ProductData ();
				restoreProductData.productDefID = purchasedProduct.definition.id;
				restoreProductData.receipt = purchasedProduct.receipt;
				// A purchase the app reports while no purchase is in progress is a restore.
				restoreProductData.restore = m_purchaseInProgress == null;
				restoreProductData.localisedPrice = purchasedProduct.metadata.localizedPrice.ToString ();
				restoreProductData.currencyCode = purchasedProduct.metadata.isoCurrencyCode;
				// The subscription flag comes from the store definition's type, and
				// TryToRestoreSavedRestores uses it to choose the server call on a resend.
				restoreProductData.subscription = (purchasedProduct.definition.type == UnityEngine.Purchasing.ProductType.Subscription) ? true : false;
				restoreProductData.transactionID = purchasedProduct.transactionID;
				m_productsToRestore.products.Add (restoreProductData);

				string restoreJSON = JsonUtility.ToJson (m_productsToRestore);

				PlayerPrefs.SetString (RESTORE_PREFS_KEY, restoreJSON);

                // Without an authenticated player nothing is sent now; the saved record goes out
                // later from TryFetchProducts or HandleNewPlayer.
                if (Umbrella.Instance.Server.GetHasAuthPlayer() == true)
				{
					if (purchasedProduct.definition.type == UnityEngine.Purchasing.ProductType.Subscription)
					{						
						m_purchaseServer.PurchaseAppStoreSubscription(purchasedProduct.definition.id, purchasedProduct.transactionID, purchasedProduct.receipt);
					}
					else
					{						
						m_purchaseServer.PurchaseAppStoreProduct(purchasedProduct.definition.id, 
							purchasedProduct.receipt,
							restoreProductData.restore,
							purchasedProduct.metadata.localizedPrice.ToString(),
							purchasedProduct.metadata.isoCurrencyCode);						
					}
				}

				if (m_finishedCallback != null)
				{
					// Reports SUCCESS as soon as the store confirms, before server verification.
					// For a restore the product argument is m_purchaseInProgress, which is null,
					// and the callback is not cleared here.
					m_finishedCallback(m_purchaseInProgress, PurchaseResult.SUCCESS);
				}

				MarketEvents.SendProductPurchasedEvent();
			}
		}

		public void OnAppStorePurchasedFailed()
		{
			// Clears the lock and reports ERROR to the stored callback, then drops that callback.
			FinishedPurchaseRoutine(PurchaseResult.ERROR);
		}
	}
}
