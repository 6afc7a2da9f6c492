/*
 * Options of a request: how long a cached answer stays fresh (ms) and the request group.
 */
using System.Collections.Generic;

namespace KWServer.Requests
{
    public class BaseOptions
    {
        public int cacheTimeOut;
        public string requestGroupId;

        // Both options stay with the client, so nothing of them goes into the request's arguments.
        public void UpdateArgs(Dictionary<string, object> args)
        {
        }
    }
}
