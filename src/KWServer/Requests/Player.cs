/*
 * The player the server made for this install, with the country the server placed it in.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class Player : ServerObjectDocument
    {
        public string countryCode;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("countryCode", () => countryCode);
        }
    }
}
