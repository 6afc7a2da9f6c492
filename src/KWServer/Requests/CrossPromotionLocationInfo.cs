/*
 * The settings of one cross promotion location (its objectID is the location name). customSettings
 * keeps the JSON kinds: whole numbers as Int32, bools as Boolean.
 */
using System;
using System.Collections.Generic;

namespace KWServer.Requests
{
    [Serializable]
    public class CrossPromotionLocationInfo : ServerObjectDocument
    {
        public bool showAds;
        public bool mute;
        public bool dailyReset;
        public Dictionary<string, object> customSettings;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<bool>("showAds", () => showAds);
            AddMapping<bool>("mute", () => mute);
            AddMapping<bool>("dailyReset", () => dailyReset);
            AddMapping<Dictionary<string, object>>("customSettings", () => customSettings);
        }
    }
}
