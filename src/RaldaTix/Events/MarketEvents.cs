/*
 * Static market events raised through the Send methods: products fetched (the store's list or
 * prices changed), a product purchased, and the player's inventory fetched. Each method checks for
 * subscribers first, so raising an event with no handlers attached does nothing.
 */
namespace RaldaTix.Events
{
    public class MarketEvents
    {
        public delegate void BasicEvent();

        public static event BasicEvent ProductsFetched;
        public static void SendProductsFetchedEvent()
        {
            if (ProductsFetched != null)
                ProductsFetched();
        }

        public static event BasicEvent ProductPurchased;
        public static void SendProductPurchasedEvent()
        {
            if (ProductPurchased != null)
                ProductPurchased();
        }

        public static event BasicEvent InventoryFetched;
        public static void SendInventoryFetchedEvent()
        {
            if (InventoryFetched != null)
                InventoryFetched();
        }
    }
}
