using System.Collections.Generic;

using KWServer.Requests;
using KWServer.Server;

using DradaVia.Utils;

using UnityEngine;
using UnityEngine.UI;

namespace KWCrossPromotion.CrossPromotion
{
	public class CrossPromotionManager : CrossPromotionServer.IDelegate
	{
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
		}
		
		private void HandleNewPlayer( Player player)
		{
            
        }
		
		private void HandleServerRecievedCountryCode(  )
		{
            
		}
		
		public CrossPromotionLocation GetLocationSettings(string location)
		{
			return null;
        }

        private void ClearLocationAds()
        {
            
        }
		
		private void AddLocation( string location, CrossPromotionLocationInfo info, CrossPromotionAd ad)
		{
            
		}

		public bool CanShowCrossPromotionAtLocation(string location)
		{
			return false;
		}

		#region CrossPromotionServer delegate methods
		public void GetCrossPromotionSuccess( ResponseObjectHandler objHandler)
		{
		}
		
		public void GetCrossPromotionCache( ResponseObjectHandler objHandler)
		{
		}
		
		public void GetCrossPromotionFailed()
		{
            
		}
		
		private void HandleCrossPromotionResponse( ResponseObjectHandler objHandler)
		{
            
		}
		#endregion
	}
}
