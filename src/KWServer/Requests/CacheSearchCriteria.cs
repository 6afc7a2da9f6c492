/*
 * Selects the cached objects of one type when a request is answered from the cache.
 */
using System;

namespace KWServer.Requests
{
    public class CacheSearchCriteria
    {
        public Type type;
    }
}
