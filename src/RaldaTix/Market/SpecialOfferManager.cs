using DradaVia;
using DradaVia.UI;
using RaldaTix.Market;
using RaldaTix.UI;
using KWServer.Requests;
using UnityEngine;
using System.Collections.Generic;
using DradaVia.Utils;
using DradaVia.Stats;

namespace RaldaTix.Market
{
	public class SpecialOfferManager
	{
		private const string TRIGGER_TYPE_SESSION_COUNT = "session_count";
		private const string TRIGGER_TYPE_BOOT_COUNT = "boot_count";
		private const string TRIGGER_INTERSTITIALS_WATCHED = "interstitials_watched";
		private const string TRIGGER_TYPE_TIME_SINCE_INSTALL = "time_since_install";
		private const string TRIGGER_TYPE_TIME_SINCE_SESSION_START = "time_since_session_start";
		private const string TRIGGER_TYPE_TIME_SINCE_LAST_OFFER = "time_since_last_offer";

		private ProductManager m_productManager;

		// Used for instantiating popups from the marketing asset
		private MarketManager.IDelegate m_delegate;

		private List<ProductSpecialOffer> m_specialOffers = new List<ProductSpecialOffer> ();

		private Dictionary<string, Texture2D> m_specialOfferTextures = new Dictionary<string, Texture2D>();
		
		public SpecialOfferManager()
		{
		}

		public void Initialise(ProductManager productManager, MarketManager.IDelegate del)
		{
			m_delegate = del;
			m_productManager = productManager;
		}

		public void SetSpecialOffers(List<ProductSpecialOffer> specials)
		{
			m_specialOffers = specials;
			LoadImages();
		}

		private void LoadImages()
		{
			foreach (ProductSpecialOffer specialOffer in m_specialOffers)
			{
				if (string.IsNullOrEmpty(specialOffer.imageURL) == false)
				{
					LoadImage(specialOffer);
				}
			}
		}

		private void AddImageForID(string id, Texture2D texture)
		{
			if (m_specialOfferTextures.ContainsKey(id))
			{
				m_specialOfferTextures[id] = texture;
			}
			else
			{
				m_specialOfferTextures.Add(id, texture);
			}
		}
		
		private void LoadImage(ProductSpecialOffer specialOffer)
		{
			string IMAGE_URL = "offers-cdn.example/" + specialOffer.imageURL;
			DradaVia.Utils.WebImage.Request(IMAGE_URL, (WebImage.ServerImage downloadedImage) =>
			{
				AddImageForID(specialOffer.objectID, downloadedImage.texture);
			},
			(string reason) =>
			{
			},
			null, "SpecialOfferManager");
		}

		public bool CanShowSpecialOfferAtLocation(string location)
		{
			if (PopUpBase.IsTherePopupActive() == false)
			{
				ProductSpecialOffer specialOffer = FindValidSpecialOfferAtLocation(location);
				if (specialOffer != null)
				{
					return true;
				}
			}

			return false;
		}
		
		public bool TryShowSpecialOfferAtLocation(string location, bool allowOverOtherPopup = true)
		{
			if (PopUpBase.IsTherePopupActive() == false || allowOverOtherPopup == true)
			{
				if (m_delegate != null && m_delegate.GetSpecialOfferPrefab() != null)
				{
					ProductSpecialOffer specialOffer = FindValidSpecialOfferAtLocation(location);
					if (specialOffer != null)
					{				
                        Texture2D texture = string.IsNullOrEmpty(specialOffer.imageURL) == false && m_specialOfferTextures.ContainsKey(specialOffer.objectID) ? m_specialOfferTextures[specialOffer.objectID] : null;
						SpecialOfferPopup popup = PopUpBase.ShowPopup<SpecialOfferPopup>(m_delegate.GetSpecialOfferPrefab(), PopupClosed);
                        popup.Initialise(specialOffer, texture);

						return true;
					}
				}
			}

			return false;
		}

        private void PopupClosed()
        {

        }

		private ProductSpecialOffer FindValidSpecialOfferAtLocation(string location)
		{
			bool isInternetAvailable = UnityEngine.Application.internetReachability == NetworkReachability.NotReachable ? false : true;
			
			if (isInternetAvailable)
			{
				// Go through all the special offers
				foreach (ProductSpecialOffer specialOffer in m_specialOffers)
				{
					////////////////////////////
					// Cut out items that we'e already purchased (and arn't consumable)
					bool hasPurchased = false;
					bool consumable = false;
					
					if (string.IsNullOrEmpty(specialOffer.oldProductCode) == false)
					{
						Product oldProduct = m_productManager.GetProductWithCode(specialOffer.oldProductCode);
						if (oldProduct != null)
						{
							hasPurchased = Umbrella.Instance.Market.HasPurchasedProduct(oldProduct);
							consumable = oldProduct.consumable;
						}
					}
					
					if (hasPurchased == false)
					{
						if (string.IsNullOrEmpty(specialOffer.productCode) == false)
						{
							Product product = m_productManager.GetProductWithCode(specialOffer.productCode);
							if (product != null)
							{
								hasPurchased = Umbrella.Instance.Market.HasPurchasedProduct(product);
								consumable = product.consumable;
							}
						}
					}
					
					if (hasPurchased == true && consumable == false)
					{
						continue;
					}
					////////////////////////////


					// Valid location?
					bool validLocation = (specialOffer.locations == null || specialOffer.locations.Length == 0); // no locations, means it can be anywhere
					
					if (validLocation == false)
					{
						//for no special case, we just need it at least in one list
						foreach (string locationName in specialOffer.locations)
						{
							if (location == locationName)
							{
								validLocation = true;
								break;
							}
						}
					}
					
					if (validLocation == false)
					{
						continue;
					}
					
					if (string.IsNullOrEmpty(specialOffer.imageURL) == false)
					{
						// If we havent downloaded the texture yet we cant show the special offer
						if (m_specialOfferTextures.ContainsKey(specialOffer.objectID) == false)
						{
							continue;
						}
					}
					
					// Hasn't shown for a while
					int showCount = Umbrella.Instance.Core.GetInt ("repeat_shown_count", 0, storageKey: specialOffer.objectID);

					if(specialOffer.repeatCount != -1 && specialOffer.repeatCount < showCount) //to handle unlimited showability
					{
						continue;
					}
					
					//check if it's the first time we show it
					bool firstTimeShow = (showCount == 0);
					//check for cooldown if it's not the first time we show it, if so, we set it to show (continue)
					UseStatsManager useStats = Umbrella.Instance.Core.GetUseStats ();
					
					if (firstTimeShow == false)
					{
						// Shown recently in time
						long timeSinceLastShownTimeMills = TimeUtils.GetEpochTimeMills() - Umbrella.Instance.Core.GetLong ("repeat_cooldown_last_shown_time", 0, storageKey: specialOffer.objectID);
						if (timeSinceLastShownTimeMills < specialOffer.cooldownTimer)
						{
							continue;
						}
						
						// Shown recently in boots
						int timeSinceLastShownBoots = useStats.GetNumberOfBoots() - Umbrella.Instance.Core.GetInt ("repeat_cooldown_boots_at_last_shown", 0, storageKey: specialOffer.objectID);
						if (timeSinceLastShownBoots < specialOffer.cooldownBoots)
						{
							continue;
						}
						
						// Shown recently in sessions
						int timeSinceLastShownSessions = useStats.GetNumberOfSessions() - Umbrella.Instance.Core.GetInt ("repeat_cooldown_sessions_at_last_shown", 0, storageKey: specialOffer.objectID);
						if (timeSinceLastShownSessions < specialOffer.cooldownSessions)
						{
							continue;
						}
					}
					
					//if is the first time we just jump to the triggers logic (so we can show it where we want the first time but leave the cooldown for later
					bool allTriggersMatch = false;

					// Check item's triggers to see if we should show this item's Special Offer
					foreach (ProductSpecialOffer.Trigger trigger in specialOffer.triggers)
					{
						if(string.IsNullOrEmpty(trigger.conditionType) == false)
						{
							switch (trigger.conditionType)
							{
								case TRIGGER_TYPE_BOOT_COUNT:
								{
									int numBoots = useStats.GetNumberOfBoots();

									allTriggersMatch = numBoots >= trigger.value;

									break;
								}
			
								case TRIGGER_TYPE_SESSION_COUNT:
								{
									int numSessions = useStats.GetNumberOfSessions();

									allTriggersMatch = numSessions  >= trigger.value;

									break;
								}
			
								case TRIGGER_TYPE_TIME_SINCE_INSTALL:
								{
									long timeSinceInstallTimeMills = useStats.GetTimeSinceInstallTime();

									allTriggersMatch = timeSinceInstallTimeMills >= trigger.value;

									break;
								}

								case TRIGGER_TYPE_TIME_SINCE_LAST_OFFER:
								{
									long timeSinceMostRecentOfferMills = TimeUtils.GetEpochTimeMills() - Umbrella.Instance.Core.GetLong ("last_offer_time", 0, storageKey: null);

									allTriggersMatch = timeSinceMostRecentOfferMills >= trigger.value;
			                   
									break;
								}
			
								case TRIGGER_TYPE_TIME_SINCE_SESSION_START:
								{
									long timeSinceSessionStartTimeMills = useStats.GetTimeSinceSessionStartTime();

									allTriggersMatch = timeSinceSessionStartTimeMills >= trigger.value;

									break;
								}
			
								case TRIGGER_INTERSTITIALS_WATCHED:
								{
									int numInterstitials = useStats.GetInterstitialsWatched();
			                
									allTriggersMatch = numInterstitials >= trigger.value;

									break;
								}
							}
						}

						// If trigger failed, go to the next product
						if (allTriggersMatch == false)
						{
							break; //if one is false, no need to check the rest of the triggers
						}
					}
					
					if (allTriggersMatch == true)
					{
						return specialOffer;
					}
				}
			}
			
			return null;
		}
	}
}
