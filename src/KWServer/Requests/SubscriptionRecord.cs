/*
 * The server's record of the player's verified subscriptions.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class SubscriptionRecord : ServerObjectDocument
    {
        [Serializable]
        public class Subscription
        {
            public string productCode;
        }

        public Subscription[] subscriptions;

        protected override void AddMappings()
        {
            // Runs the base mapping first, so the record also gets its objectID from "id" and can
            // be found by id like other documents.
            base.AddMappings();
            // Each array element is a plain class, read by ToObject, which matches productCode by
            // name.
            AddMapping<Subscription[]>("subscriptions", () => subscriptions);
        }
    }
}
