/*
 * Has the server verify store purchases. A verified purchase answers a "purchase" hit, a verified
 * subscription a "subscription_record" hit; a refused one fails with its HTTP status in "code"
 * (403 or 424 when the purchase is not, or no longer, valid).
 */
using System.Collections;
using DradaVia;
using DradaVia.Utils;
using KWServer.Requests;

namespace KWServer.Server
{
    public class PurchaseServer : BaseServer
    {
        /// <summary>
        /// Both purchase kinds answer through PurchaseSuccess, and the hit type (Purchase or
        /// SubscriptionRecord) tells them apart. PurchaseFail gets the error table itself, with its
        /// "code" and "message".
        /// </summary>
        public interface IDelegate
        {
            void PurchaseSuccess(ResponseObjectHandler objHandler);
            void PurchaseFail(Hashtable errorTable);
        }

        private IDelegate m_delegate;

        public PurchaseServer(IDelegate myDelegate)
        {
            m_delegate = myDelegate;
        }

        public void PurchaseAppStoreProduct(string productCode, string receipt, bool restore, string localisedPrice, string currencyCode)
        {
            // cacheToDisk is left false, so a purchase is never answered from or written to the
            // disk cache and goes to the server each time.
            Request request = new Request()
            {
                method = "POST",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/purchase",
            };
            // Send turns these arguments into the JSON body of the POST, so the key names become
            // the body's property names and restore goes as a JSON boolean.
            request.requestData.args["productCode"] = productCode;
            request.requestData.args["receipt"] = receipt;
            request.requestData.args["restore"] = restore;
            request.requestData.args["localisedPrice"] = localisedPrice;
            request.requestData.args["currencyCode"] = currencyCode;

            // There is no cache callback and the cacheTime is 0. With a timeout of -1 the server
            // gets 10 s before PurchaseFail sees code 0.
            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), m_delegate.PurchaseFail, m_delegate.PurchaseSuccess, null, 0, -1f);
        }

        /// <summary>
        /// Same flow as PurchaseAppStoreProduct but against the subscription endpoint, with a
        /// transaction id instead of a price or restore flag.
        /// </summary>
        public void PurchaseAppStoreSubscription(string productCode, string transactionID, string receipt)
        {
            Request request = new Request()
            {
                method = "POST",
                endpoint = EmbededCoreConfig.AUTH_GAME_ID + "/subscription",
            };
            request.requestData.args["productCode"] = productCode;
            request.requestData.args["transactionID"] = transactionID;
            request.requestData.args["receipt"] = receipt;

            Umbrella.Instance.Server.AddRequest(request, GetRequestGroup(), m_delegate.PurchaseFail, m_delegate.PurchaseSuccess, null, 0, -1f);
        }
    }
}
