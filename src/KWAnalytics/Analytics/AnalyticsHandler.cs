/*
 * Sends the game's analytics events. No analytics service is connected: each event, with its
 * parameters, is written to the log (Debug.Log).
 */
using UnityEngine;

namespace KWAnalytics.Analytics
{
    /// <summary>
    /// Formats each event name and its key=value pairs into one log line per call. Nothing is
    /// queued, batched or sent anywhere else.
    /// </summary>
    public class AnalyticsHandler
    {
        public class Param
        {
            public readonly string key;
            public readonly object value;

            public Param(string key, object value)
            {
                this.key = key;
                this.value = value;
            }
        }

        public void SendEvent(string eventName, params Param[] parameters)
        {
            string line = "Analytics: " + eventName;
            // Example: SendEvent("skip_level", new Param("level", 3)) logs "Analytics: skip_level
            // level=3". A null value prints as nothing after '='.
            foreach (Param param in parameters)
            {
                line += " " + param.key + "=" + param.value;
            }
            Debug.Log(line);
        }

        public void SendProductPurchased(decimal price, string currency, string productId, string transactionId, string receipt)
        {
            // Purchases take the same path, logged as product_purchased with these five parameters
            // in this order.
            SendEvent("product_purchased", new Param("price", price), new Param("currency", currency),
                new Param("product_id", productId), new Param("transaction_id", transactionId), new Param("receipt", receipt));
        }
    }
}
