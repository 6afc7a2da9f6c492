/*
 * A server object that has its own id ("id" in the JSON), by which responses look it up.
 */
using System;

namespace KWServer.Requests
{
    [Serializable]
    public class ServerObjectDocument : ServerObjectBase
    {
        public string objectID;

        protected override void AddMappings()
        {
            AddMapping<string>("id", () => objectID);
        }
    }
}
