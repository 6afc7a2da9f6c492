/*
 * Turns the objects of a server answer into classes by their "type" name. The game registers its
 * own types (ServerInterface.RegisterServerObjects); the framework's are registered by the
 * ServerManager.
 */
using System;
using System.Collections.Generic;
using KWServer.Requests;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace KWServer.Server
{
    public static class ServerObjectFactory
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        public static void RegisterType<T>(string typeName) where T : ServerObjectBase, new()
        {
            s_types[typeName] = typeof(T);
        }

        // Null for a type that nobody registered.
        public static ServerObjectBase Create(JObject json)
        {
            string typeName = json.Value<string>("type") ?? "";
            Type type;
            if (!s_types.TryGetValue(typeName, out type))
            {
                Debug.LogWarning("ServerObjectFactory: no type registered as '" + typeName + "'");
                return null;
            }

            ServerObjectBase obj = (ServerObjectBase)Activator.CreateInstance(type);
            obj.Parse(json);
            return obj;
        }
    }
}
