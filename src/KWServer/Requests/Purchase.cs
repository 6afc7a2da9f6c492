/*
 * The server's record of a verified store purchase.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class Purchase : ServerObjectDocument
    {
        public string productCode;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("productCode", () => productCode);
        }
    }
}
