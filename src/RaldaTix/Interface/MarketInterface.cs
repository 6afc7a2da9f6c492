/*
 * The scene's side of the market: hands MarketManager the special offer popup prefab that the
 * special offers are shown with.
 */
using RaldaTix.Market;
using UnityEngine;

namespace RaldaTix.Interface
{
    public class MarketInterface : MonoBehaviour, MarketManager.IDelegate
    {
        [SerializeField] private GameObject m_prefabSpecialOffer;

        public GameObject GetSpecialOfferPrefab()
        {
            return m_prefabSpecialOffer;
        }
    }
}
