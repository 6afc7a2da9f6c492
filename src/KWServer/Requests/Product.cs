/*
 * A product of the game's store. Store products (requiresStoreReceipt) are bought through the app
 * store at price in currencyCode; the others cost price units of the soft currency named by
 * currencyCode.
 */
using System;

namespace KWServer.Requests
{
    /// <summary>
    /// Holds a store product's fields and registers each one under its JSON key in AddMappings,
    /// after the base's own mappings. GetCost and GetCostCurrency give the soft-currency view of
    /// the price.
    /// </summary>
    [Serializable]
    public class Product : ServerObjectDocument
    {
        public string code;
        public string clientID;
        public string name;
        public string productType;
        public string category;
        public bool requiresStoreReceipt;
        public bool consumable;
        public bool showInShop;
        public bool active;
        public string localizedPrice;
        public string currencyCode;
        /// <summary>
        /// A decimal keeps prices such as 0.99 exact, which a float would not.
        /// </summary>
        public decimal price;

        protected override void AddMappings()
        {
            // Calling the base first keeps the base document's mappings alongside the ones below.
            base.AddMappings();
            AddMapping<string>("code", () => code);
            AddMapping<string>("clientID", () => clientID);
            AddMapping<string>("name", () => name);
            AddMapping<string>("productType", () => productType);
            AddMapping<string>("category", () => category);
            AddMapping<bool>("requiresStoreReceipt", () => requiresStoreReceipt);
            AddMapping<bool>("consumable", () => consumable);
            AddMapping<bool>("showInShop", () => showInShop);
            AddMapping<bool>("active", () => active);
            AddMapping<string>("localizedPrice", () => localizedPrice);
            AddMapping<string>("currencyCode", () => currencyCode);
            AddMapping<decimal>("price", () => price);
        }

        public int GetCost()
        {
            // The cast truncates toward zero, so 4.99 gives 4 and -1.5 gives -1. A price outside
            // int's range throws OverflowException.
            return (int)price;
        }

        public string GetCostCurrency()
        {
            return currencyCode;
        }
    }
}
