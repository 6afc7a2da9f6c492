using UnityEngine;
using UnityEngine.SceneManagement;

using DradaVia.Utils;

using KWServer.Requests;

using KWCrossPromotion.CrossPromotion;

namespace KWCrossPromotion.Interface
{
	/// <summary>
	/// Please override both the Cross Promotion Locations!
	/// Either by overriding GetCrossPromotionInterstitialLocation for example:
	/// 
	/// public override string GetCrossPromotionInterstitialLocation()
	/// {
	///		return CrossPromotionTypes.FEATURED;
	/// }
	/// 
	/// Or by double clicking the text on the inspector and change it to featured.
	/// 
	/// </summary>
	public class CrossPromotionInterface : MonoBehaviour, CrossPromotionDisplay.IDelegate
	{
		//Prefabs
		[SerializeField] private GameObject m_prefabCrossPromotionAmbient;
		[SerializeField] private GameObject m_prefabCrossPromotionInterstitial;
		[SerializeField] private GameObject m_prefabCrossPromotionBanner;

		public CrossPromotionInterface() { }

		#region CrossPromotionDisplay.IDelegate interface
		public virtual string GetCrossPromotionInterstitialLocation()
		{
			return null;
		}
		
		public virtual string GetCrossPromotionBootInterstitialLocation()
		{
			return null;
		}

		public virtual string GetCrossPromotionBannerLocation()
		{
			return null;
		}

		public virtual GameObject GetPrefabCrossPromotionAmbient()
		{
			return m_prefabCrossPromotionAmbient;
		}
		
		public virtual GameObject GetPrefabCrossPromotionBanner()
		{
			return m_prefabCrossPromotionBanner;
		}
		
		public virtual GameObject GetPrefabCrossPromotionInterstitial()
		{
			return m_prefabCrossPromotionInterstitial;
		}
		#endregion
	}
}
