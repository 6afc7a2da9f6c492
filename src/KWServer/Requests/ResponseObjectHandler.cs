/*
 * One answer of the server: {"hits":[...], "helpers":[...]}, each object carrying its "type" (the
 * name it is registered under in ServerObjectFactory) and its fields. Hits are the objects asked
 * for; helpers are objects that come with them (an order, categories, locations). Objects of
 * unregistered types are left out.
 */
using System;
using System.Collections.Generic;
using KWServer.Server;
using Newtonsoft.Json.Linq;

namespace KWServer.Requests
{
    public class ResponseObjectHandler
    {
        private readonly List<ServerObjectBase> m_hits = new List<ServerObjectBase>();
        private readonly List<ServerObjectBase> m_helpers = new List<ServerObjectBase>();

        public ResponseObjectHandler(JObject response)
        {
            AddObjects(response["hits"], m_hits);
            AddObjects(response["helpers"], m_helpers);
        }

        private static void AddObjects(JToken objects, List<ServerObjectBase> list)
        {
            if (objects == null)
            {
                return;
            }

            foreach (JToken json in objects)
            {
                ServerObjectBase obj = ServerObjectFactory.Create((JObject)json);
                if (obj != null)
                {
                    list.Add(obj);
                }
            }
        }

        // Keeps only the objects of the searched types, as a cached answer holds them.
        public void KeepSearched(CacheSearchCriteria hitSearch, CacheSearchCriteria[] helperSearch)
        {
            m_hits.RemoveAll(hit => hitSearch == null || !hitSearch.type.IsInstanceOfType(hit));
            m_helpers.RemoveAll(helper => helperSearch == null
                || Array.Find(helperSearch, search => search.type.IsInstanceOfType(helper)) == null);
        }

        public int GetNumHits()
        {
            return m_hits.Count;
        }

        public T GetHit<T>(string objectID) where T : ServerObjectDocument
        {
            foreach (ServerObjectBase obj in m_hits)
            {
                T hit = obj as T;
                if (hit != null && hit.objectID == objectID)
                {
                    return hit;
                }
            }

            return null;
        }

        // Null when the hit at that index is of another type.
        public T GetHitFromIndex<T>(int index) where T : ServerObjectBase
        {
            return m_hits[index] as T;
        }

        public T GetHelperObject<T>() where T : ServerObjectBase
        {
            foreach (ServerObjectBase obj in m_helpers)
            {
                T helper = obj as T;
                if (helper != null)
                {
                    return helper;
                }
            }

            return null;
        }

        public List<T> GetHelperObjects<T>() where T : ServerObjectBase
        {
            List<T> helpers = new List<T>();
            foreach (ServerObjectBase obj in m_helpers)
            {
                T helper = obj as T;
                if (helper != null)
                {
                    helpers.Add(helper);
                }
            }

            return helpers;
        }
    }
}
