/*
 * A store category; products name theirs by its objectID.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class ProductCategory : ServerObjectDocument
    {
        public string code;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("code", () => code);
        }
    }
}
