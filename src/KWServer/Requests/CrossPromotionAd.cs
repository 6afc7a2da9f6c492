/*
 * A cross promotion ad and the location it plays at. status "empty" marks a pause of timer ms in
 * place of an ad; loopCount < 0 loops for ever; backupImageUrl is a path on the ad CDN.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class CrossPromotionAd : ServerObjectDocument
    {
        public string name;
        public string location;
        public string status;
        public string videoUrl;
        public string backupImageUrl;
        public string actionUrl;
        public int loopCount;
        public long timer;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("name", () => name);
            AddMapping<string>("location", () => location);
            AddMapping<string>("status", () => status);
            AddMapping<string>("videoUrl", () => videoUrl);
            AddMapping<string>("backupImageUrl", () => backupImageUrl);
            AddMapping<string>("actionUrl", () => actionUrl);
            AddMapping<int>("loopCount", () => loopCount);
            AddMapping<long>("timer", () => timer);
        }
    }
}
