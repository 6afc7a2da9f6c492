/*
 * A special offer for a product (in place of oldProductCode when set): where it may show, how
 * often (repeatCount, -1 for no limit; cooldowns in ms, boots and sessions), the triggers that must
 * match, and its texts and image.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class ProductSpecialOffer : ServerObjectDocument
    {
        [Serializable]
        public class Trigger
        {
            public string conditionType;
            public long value;
        }

        public string productCode;
        public string oldProductCode;
        public string imageURL;
        public string[] locations;
        public int repeatCount;
        public long cooldownTimer;
        public int cooldownBoots;
        public int cooldownSessions;
        public Trigger[] triggers;
        public string title;
        public string subtitle;
        public string body;
        public string previousPricingDescriptor;
        public string currentPricingDescriptor;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("productCode", () => productCode);
            AddMapping<string>("oldProductCode", () => oldProductCode);
            AddMapping<string>("imageURL", () => imageURL);
            AddMapping<string[]>("locations", () => locations);
            AddMapping<int>("repeatCount", () => repeatCount);
            AddMapping<long>("cooldownTimer", () => cooldownTimer);
            AddMapping<int>("cooldownBoots", () => cooldownBoots);
            AddMapping<int>("cooldownSessions", () => cooldownSessions);
            AddMapping<Trigger[]>("triggers", () => triggers);
            AddMapping<string>("title", () => title);
            AddMapping<string>("subtitle", () => subtitle);
            AddMapping<string>("body", () => body);
            AddMapping<string>("previousPricingDescriptor", () => previousPricingDescriptor);
            AddMapping<string>("currentPricingDescriptor", () => currentPricingDescriptor);
        }
    }
}
