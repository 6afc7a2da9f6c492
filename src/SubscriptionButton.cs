/*
 * Sets the VIP button's visibility from the subscription settings and market state, checks again
 * on purchase and product fetch events, and opens the subscription popup when pressed.
 */
using DradaVia;
using DradaVia.Utils;
using MelneZo;
using MelneZo.GameSettings;
using RaldaTix.Events;
using UnityEngine;

public class SubscriptionButton : BaseBehaviour
{
	[SerializeField] private string m_location;
	[SerializeField] private GameObject m_vipButton;
	
    private void Awake()
    {
        MarketEvents.ProductPurchased += CheckSubscription;
		MarketEvents.ProductsFetched += CheckSubscription;
		
        // Runs once in Awake, so the button state is set before any market event arrives.
        CheckSubscription();
    }

    protected override void OnDestroy()
    {
        MarketEvents.ProductPurchased -= CheckSubscription;
		MarketEvents.ProductsFetched -= CheckSubscription;
    }

    private void CheckSubscription()
    {
        if (m_vipButton != null)
        {
            // A disabled subscription hides the button before the market is asked anything.
            if (!Umbrella.Instance.GameSettings.GetGameSettings().subscriptionSettings.GetSubscriptionEnabled())
            {
                m_vipButton.SetActive(false);
                return;
            }

            if (Umbrella.Instance.Market.GetSubscribed())
            {
				m_vipButton.SetActive(false);
            }
            else
            {
                m_vipButton.SetActive(true);
            }
        }
    }
	
	public void OnVIPPressed()
	{
		// The analytics event is sent only when the popup reports that it was shown, tagged with
		// this button's inspector location.
		if(Umbrella.Instance.Market.ShowUserRequestedSubscriptionFullScreenPopUp())
		{
			Umbrella.Instance.Analytics.SendEvent ("subscription_popup_shown", "location", m_location);
		}
	}
}
