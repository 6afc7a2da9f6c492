/*
 * Decides whether and how the ambient view, the interstitial popups and the banners are shown.
 * Initialise must run first. It stores the prefab delegate and the manager, then takes each
 * location name from the delegate, falling back to the CrossPromotionTypes defaults when the
 * delegate returns null or empty. The Can/Try methods look up a CrossPromotionLocation through the
 * manager and combine its counters with internet reachability and the no-ads purchase. The Show
 * methods instantiate the delegate's prefabs. The time of the last interstitial is kept in the
 * Core store as epoch seconds under "interstitial_shown_timestamp"; ShowCrossPromotionInterstitial
 * writes it and IsCrossPromotionCoolingDown reads it.
 */
using KWServer.Requests;
using KWServer.Server;

using DradaVia.Audio;
using DradaVia.Utils;

using KWCrossPromotion.UI;

using UnityEngine;
using UnityEngine.UI;
using System;

using DradaVia.UI;

namespace KWCrossPromotion.CrossPromotion
{
	public class CrossPromotionDisplay
	{
		public interface IDelegate
		{
			GameObject GetPrefabCrossPromotionAmbient();
			GameObject GetPrefabCrossPromotionInterstitial();
			GameObject GetPrefabCrossPromotionBanner();

			string GetCrossPromotionInterstitialLocation();
			string GetCrossPromotionBootInterstitialLocation();
			string GetCrossPromotionBannerLocation();
		}

		private IDelegate m_delegate;
		private CrossPromotionManager m_crossPromotionManager;

		private string m_crossPromotionInterstitialLocation;
		private string m_crossPromotionBootInterstitialLocation;
		private string m_crossPromotionBannerLocation;

		/// <summary>
		/// Set on the first boot check that passes the internet and no-ads test, even when the
		/// location then refuses. Afterwards this instance never attempts a boot interstitial
		/// again.
		/// </summary>
		private bool m_bootCrossPromoInterstititalRequested = false;

		/// <summary>
		/// Banner currently on screen, or null. ShowCrossPromotionBanner destroys it before
		/// creating a new one.
		/// </summary>
		private CrossPromotionBanner m_crossPromotionBanner;

		public CrossPromotionDisplay()
		{
		}

        public void Initialise( IDelegate del, CrossPromotionManager crossPromotionManager)
		{
			m_delegate = del;
			m_crossPromotionManager = crossPromotionManager;

			m_crossPromotionInterstitialLocation = CrossPromotionTypes.INTERSTITIAL;
			m_crossPromotionBootInterstitialLocation = CrossPromotionTypes.BOOT_INTERS;
			m_crossPromotionBannerLocation = CrossPromotionTypes.BANNER;

			//Get locations from delegate (optional)
			if (m_delegate != null)
			{
				// The delegate getter is called once to test and once more to read. Only a
				// non-empty result overrides the default.
				m_crossPromotionInterstitialLocation = string.IsNullOrEmpty(m_delegate.GetCrossPromotionInterstitialLocation()) ? m_crossPromotionInterstitialLocation : m_delegate.GetCrossPromotionInterstitialLocation();
				m_crossPromotionBootInterstitialLocation = string.IsNullOrEmpty(m_delegate.GetCrossPromotionBootInterstitialLocation()) ? m_crossPromotionBootInterstitialLocation : m_delegate.GetCrossPromotionBootInterstitialLocation();
				m_crossPromotionBannerLocation = string.IsNullOrEmpty(m_delegate.GetCrossPromotionBannerLocation()) ? m_crossPromotionBannerLocation : m_delegate.GetCrossPromotionBannerLocation();
			}			
		}

		#region Ambient Related.
		public bool TryShowCrossPromotionAmbient(Transform containerTransform)
		{
			if (m_delegate != null)
			{
				bool canShowAmbient = m_crossPromotionManager.CanShowCrossPromotionAtLocation (CrossPromotionTypes.AMBIENT);
				// Returns true only when a delegate, an ambient prefab and a showable Ambient
				// location all exist. The instantiated object is parented under the given
				// container.
				if (m_delegate.GetPrefabCrossPromotionAmbient () != null)
				{
					if (canShowAmbient)
					{
						//Instantiate the ambient cross promotion:
						var crossPromotionAmbient = GameObject.Instantiate(m_delegate.GetPrefabCrossPromotionAmbient(), containerTransform);

						//Get the information we need:
						CrossPromotionLocation locationSettings = m_crossPromotionManager.GetLocationSettings (CrossPromotionTypes.AMBIENT);

						//Set up the ambient object.
						CrossPromotionAmbient crossPromotionAmbientComponent = crossPromotionAmbient.GetComponent<CrossPromotionAmbient> ();
						crossPromotionAmbientComponent.Init (locationSettings, "demo_loc");

						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region Interstitial Related.

        public void ShowCrossPromotionInterstitial(Action onFinish, string analitycsLocation, string location = null)
		{
			if ( m_delegate != null && m_delegate.GetPrefabCrossPromotionInterstitial() != null )
			{
				CrossPromotionLocation locationSettings = null;

                // Without an explicit location the configured interstitial location is used. The
                // boot path passes its own boot location here.
                locationSettings = m_crossPromotionManager.GetLocationSettings(location ?? m_crossPromotionInterstitialLocation);

				var controller = PopUpBase.ShowPopup<CrossPromotionInterstitialPopup>(m_delegate.GetPrefabCrossPromotionInterstitial(), onFinish);
				
				controller.Init( locationSettings, analitycsLocation);

				var core = DradaVia.Umbrella.Instance.Core;
				var epochTimeSecs =  DradaVia.Utils.TimeUtils.GetEpochTimeSeconds();
				// Recorded right after the popup is created. IsCrossPromotionCoolingDown measures
				// from this value.
				core.SetLong("interstitial_shown_timestamp", epochTimeSecs);

			}
    	}
		
		public bool CanShowCrossPromotionInterstitial()
		{
    		// When offline this returns false at once and no location counters are touched.
    		bool canShow = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
			bool retValue = false;

			if(canShow)
			{
				CrossPromotionLocation locationSettings = null;
                locationSettings = m_crossPromotionManager.GetLocationSettings(m_crossPromotionInterstitialLocation);
                // Short-circuit order matters. CanShow_AdsBetween runs only when CanShow passes,
                // and it can write state by resetting "banner_counter" and setting "banner_first".
                retValue = locationSettings != null && locationSettings.CanShow() && locationSettings.CanShow_AdsBetween();
			}

            return retValue;
		}

        /// <summary>
        /// Counts an interstitial shown by another source towards this location's adsBetween gap
        /// and its session ad count.
        /// </summary>
        public void OtherInsterstitialShown()
        {
            CrossPromotionLocation inters = m_crossPromotionManager.GetLocationSettings(m_crossPromotionInterstitialLocation);
            if(inters != null)
            {
                inters.IncreaseAdsBetweenCounter();
            }
        }

        public bool IsCrossPromotionCoolingDown()
		{
			CrossPromotionLocation inters = m_crossPromotionManager.GetLocationSettings(m_crossPromotionInterstitialLocation);

			// A missing location gives a cooldown of 0.
			long coolDown = inters != null ? inters.GetIntParam(CrossPromotionLocation.EXTRAPARAM_COOLDOWN) : 0;

			var core = DradaVia.Umbrella.Instance.Core;
			var lastShownTimestamp = core.GetLong("interstitial_shown_timestamp", 0);

			// Milliseconds to seconds, with truncation: 1500 becomes 1.
			coolDown = coolDown / 1000;

			var epochTimeSecs =  DradaVia.Utils.TimeUtils.GetEpochTimeSeconds();

			var timeDif = epochTimeSecs - lastShownTimestamp;

			// Example: cooldown 60000 ms gives 60 s. Last shown at 1000 and now 1050 gives a
			// difference of 50, which is at most 60, so the interstitial is still cooling down.
			// With no stored timestamp the difference is the whole epoch time, so it is not
			// cooling down.
			var inCoolDown = (timeDif <= coolDown);

            return inCoolDown;
		}

        public bool TryShowBootPromotionInterstitial(Action onFinish = null)
		{
			if ( m_delegate != null && m_delegate.GetPrefabCrossPromotionInterstitial() != null )
			{
				var gameSettings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();
				bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
				bool hasNoAds = false;
				hasNoAds = DradaVia.Umbrella.Instance.Market.HasPurchasedNoAds();
				bool noAdsGivesBootAds = gameSettings.crossPromotionSettings.noAdsGivesBootAds;

				if (!m_bootCrossPromoInterstititalRequested)
				{
					// Boot ads are allowed unless the no-ads purchase was made, or even then when
					// the settings let no-ads buyers still see boot ads.
					if(hasInternet && (!hasNoAds || noAdsGivesBootAds))
					{
						CrossPromotionLocation locationSettings = m_crossPromotionManager.GetLocationSettings(m_crossPromotionBootInterstitialLocation);
						// CanShow_BootsBetween advances the persisted boot counter at most once
						// per location object.
						var canShow = locationSettings != null && locationSettings.CanShow_BootsBetween();
	
						// Set before the result is checked, so a refused boot is not retried later
						// in this instance.
						m_bootCrossPromoInterstititalRequested = true;

						if ( canShow)
						{
							ShowCrossPromotionInterstitial(onFinish, "boot", m_crossPromotionBootInterstitialLocation);
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region Banner Related.

        public void BannerDestroy()
        {
            if(m_crossPromotionBanner != null)
            {
                UnityEngine.MonoBehaviour.Destroy(m_crossPromotionBanner.gameObject);
                m_crossPromotionBanner = null;
            }
        }

        public bool CanShowCrossPromotionBanner()
		{
			bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);

			bool hasNoAds = false;
			hasNoAds = DradaVia.Umbrella.Instance.Market.HasPurchasedNoAds();

			// Offline users and no-ads buyers are refused before the location is consulted, and
			// the counters do not move.
			if (!hasInternet || hasNoAds)
			{
				return false;
			}


            CrossPromotionLocation locationSettings = m_crossPromotionManager.GetLocationSettings(m_crossPromotionBannerLocation);
            bool showsBanner = locationSettings != null && locationSettings.CanShow() && locationSettings.CanShow_AdsBetween();
			// A refusal for a known location advances the gap counter. Example with adsBetween 3
			// after the first banner: calls at counter 0, 1 and 2 refuse and increment, and the
			// call at counter 3 shows the banner and resets the counter to 0.
			if (!showsBanner && locationSettings != null)
			{
				locationSettings.IncreaseAdsBetweenCounter();
			}
            return showsBanner ;
		}

		public void ShowCrossPromotionBanner(Action callback, Action failCallback)
		{
            BannerDestroy();

			//Instantiate the banner cross promotion:
			if ( m_delegate != null && DradaVia.Umbrella.Instance.Core.GetCanvas() != null && m_delegate.GetPrefabCrossPromotionBanner() != null )
			{
				var crossPromotionBannerGo = GameObject.Instantiate(m_delegate.GetPrefabCrossPromotionBanner(), DradaVia.Umbrella.Instance.Core.GetCanvas().transform);

				m_crossPromotionBanner = crossPromotionBannerGo.GetComponent<CrossPromotionBanner>();
				if(m_crossPromotionBanner != null)
				{
					CrossPromotionLocation locationSettings = m_crossPromotionManager.GetLocationSettings(m_crossPromotionBannerLocation);

					// The location may be null if no such location was received from the server.
					m_crossPromotionBanner.GetComponent<CrossPromotionBanner>().Init( locationSettings, callback, failCallback );
				}
			}
		}

		#endregion
	}
}
