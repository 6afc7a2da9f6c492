/*
 * Sets this object's active state once in Start and again on every product fetch, inventory fetch
 * or purchase event. OnDestroy removes each subscription that Start adds.
 */
using RaldaTix.Events;
using UnityEngine;

public class PurchasedNoAdsControlsActive : MonoBehaviour
{
    [SerializeField]
    private bool m_noAdsWillTurnOff;

    private void Start()
    {
        // Runs before subscribing, so the state is set even if no market event ever arrives.
        CheckVisibility();

        MarketEvents.ProductsFetched += HandleMarketUpdated;
        MarketEvents.InventoryFetched += HandleMarketUpdated;
        MarketEvents.ProductPurchased += HandleMarketUpdated;
    }

    private void OnDestroy()
    {
        MarketEvents.ProductsFetched -= HandleMarketUpdated;
        MarketEvents.InventoryFetched -= HandleMarketUpdated;
        MarketEvents.ProductPurchased -= HandleMarketUpdated;
    }

    private void CheckVisibility()
    {
        bool isActive = DradaVia.Umbrella.Instance.Market.HasPurchasedNoAds() != m_noAdsWillTurnOff;

        gameObject.SetActive(isActive);
    }

    private void HandleMarketUpdated()
    {
        CheckVisibility();
    }
}
