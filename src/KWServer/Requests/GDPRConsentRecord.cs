/*
 * The consents the server holds for the player: per consent id its status ("consented",
 * "refused" or "admin_revoked") and the device time (ms) it was given at.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class GDPRConsentRecord : ServerObjectDocument
    {
        [Serializable]
        public class Consent
        {
            public string consentID;
            public string status;
            public long deviceTime;
        }

        public Consent[] consents;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<Consent[]>("consents", () => consents);
        }
    }
}
