/*
 * Owns the table of locations and the single video cache they share, and rebuilds the ad lists
 * from server responses. Initialise sets the wait time, loads the cache list and subscribes to the
 * new-player and country-code server events, each of which triggers a new fetch. It then starts a
 * fetch through CrossPromotionServer, with this object as the delegate. Live responses and cached
 * responses both go through HandleCrossPromotionResponse. It clears the ads of every known
 * location, files each ad under the location info whose objectID matches the ad's location, and
 * re-inits every location. Location objects are never removed, so a location absent from a
 * response keeps existing with no ads.
 */
using System.Collections.Generic;

using KWServer.Events;
using KWServer.Requests;
using KWServer.Server;

using DradaVia.Utils;

using UnityEngine;
using UnityEngine.UI;

namespace KWCrossPromotion.CrossPromotion
{
	public class CrossPromotionManager : CrossPromotionServer.IDelegate
	{
		private const long MAX_WAIT_TIME = 10; //seconds
		/// <summary>
		/// Stays 0 until Initialise sets it to 10 seconds.
		/// </summary>
		private static long s_maxWaitTime = 0;
		
		private CrossPromotionServer m_server;
		
		private Dictionary<string, CrossPromotionLocation> m_locationInfo = new Dictionary<string, CrossPromotionLocation>();
		private CrossPromotionCache m_cache = new CrossPromotionCache();

		///////////////////////////////////////////////////////////////
		///// Instance Methods
		///////////////////////////////////////////////////////////////
		
		public CrossPromotionManager()
		{
		}
		
		public static long MaxWaitTime
		{
			get 
			{
				return s_maxWaitTime;
			}
		}
		
		
		public void Initialise()
		{
			s_maxWaitTime = MAX_WAIT_TIME;
			m_cache.Init();

			ServerEvents.NewPlayer += HandleNewPlayer;
			ServerEvents.ServerRecievedCountryCode += HandleServerRecievedCountryCode;

			m_server = new CrossPromotionServer(this);
			m_server.GetCrossPromotion();
		}
		
		private void HandleNewPlayer( Player player)
		{
			m_server.GetCrossPromotion();
        }
		
		private void HandleServerRecievedCountryCode(  )
		{
			m_server.GetCrossPromotion();
		}
		
		public CrossPromotionLocation GetLocationSettings(string location)
		{
			CrossPromotionLocation locationSettings = null;
			// An unknown location gives null rather than an exception; a null key would throw.
			m_locationInfo.TryGetValue(location, out locationSettings);
			return locationSettings;
        }

        private void ClearLocationAds()
        {
			foreach (CrossPromotionLocation locationSettings in m_locationInfo.Values)
			{
				locationSettings.ClearAds();
			}
        }
		
		private void AddLocation( string location, CrossPromotionLocationInfo info, CrossPromotionAd ad)
		{
			if (!m_locationInfo.ContainsKey(location))
			{
				// The info is captured only when the location is first created. Later responses
				// add ads but keep that object and its session fields.
				m_locationInfo.Add(location, new CrossPromotionLocation(location, info, new List<CrossPromotionAd>(), m_cache));
			}
			m_locationInfo[location].AddAd(ad);
		}

		public bool CanShowCrossPromotionAtLocation(string location)
		{
			CrossPromotionLocation locationSettings = GetLocationSettings(location);
			return locationSettings != null && locationSettings.CanShow();
		}

		#region CrossPromotionServer delegate methods
		public void GetCrossPromotionSuccess( ResponseObjectHandler objHandler)
		{
			HandleCrossPromotionResponse(objHandler);
		}
		
		public void GetCrossPromotionCache( ResponseObjectHandler objHandler)
		{
			HandleCrossPromotionResponse(objHandler);
		}
		
		public void GetCrossPromotionFailed()
		{
            
		}
		
		private void HandleCrossPromotionResponse( ResponseObjectHandler objHandler)
		{
			ClearLocationAds();

			List<CrossPromotionLocationInfo> infos = objHandler.GetHelperObjects<CrossPromotionLocationInfo>();
			for (int i = 0; i < objHandler.GetNumHits(); i++)
			{
				CrossPromotionAd ad = objHandler.GetHitFromIndex<CrossPromotionAd>(i);
				// Ads that are null or have no matching location info are dropped.
				CrossPromotionLocationInfo info = (ad != null) ? infos.Find(x => x.objectID == ad.location) : null;
				if (info != null)
				{
					AddLocation(ad.location, info, ad);
				}
			}

			foreach (CrossPromotionLocation locationSettings in m_locationInfo.Values)
			{
				// Re-init recomputes the content hash, so a changed ad list restarts at index 0
				// and the current ad's video is queued for caching.
				locationSettings.Init();
			}
		}
		#endregion
	}
}
