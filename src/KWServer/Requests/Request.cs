/*
 * One call to the server: the HTTP method, the endpoint below the server URL, the arguments (the
 * query of a GET, the JSON body of a POST), whether the answer is kept in the disk cache, and which
 * kinds of cached objects answer it from there.
 */
using System.Collections.Generic;

namespace KWServer.Requests
{
    public class Request
    {
        public class RequestData
        {
            public Dictionary<string, object> args = new Dictionary<string, object>();
        }

        public string method;
        public string endpoint;
        public bool cacheToDisk;
        public CacheSearchCriteria hitCacheSearch;
        public CacheSearchCriteria[] helperCacheSearch;
        public RequestData requestData = new RequestData();
    }
}
