/*
 * Base of every object the server sends. A subclass names its fields in AddMappings, pairing each
 * JSON key with a field through a lambda (() => field); Parse then sets each named field from the
 * JSON object: strings, numbers and bools, arrays, lists, dictionaries, other server objects and
 * plain serializable classes (read by their field names). Keys that are absent or null leave the
 * field as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace KWServer.Requests
{
    [Serializable]
    public class ServerObjectBase
    {
        // Only set while Parse runs, for AddMapping to read from.
        [NonSerialized] private JObject m_json;

        public void Parse(JObject json)
        {
            m_json = json;
            AddMappings();
            m_json = null;
        }

        protected virtual void AddMappings()
        {
        }

        protected void AddMapping<T>(string jsonKey, Expression<Func<T>> member)
        {
            JToken token = m_json[jsonKey];
            if (token == null || token.Type == JTokenType.Null)
            {
                return;
            }

            FieldInfo field = (FieldInfo)((MemberExpression)member.Body).Member;
            field.SetValue(this, ReadValue(token, field.FieldType));
        }

        public void Print(string msg, int debugType)
        {
            Debug.Log(msg);
        }

        private static object ReadValue(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }

            if (typeof(ServerObjectBase).IsAssignableFrom(type))
            {
                ServerObjectBase obj = (ServerObjectBase)Activator.CreateInstance(type);
                obj.Parse((JObject)token);
                return obj;
            }

            if (type.IsArray)
            {
                JArray items = (JArray)token;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ReadValue(items[i], type.GetElementType()), i);
                }
                return array;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in (JArray)token)
                {
                    list.Add(ReadValue(item, type.GetGenericArguments()[0]));
                }
                return list;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    dictionary[property.Name] = ReadValue(property.Value, type.GetGenericArguments()[1]);
                }
                return dictionary;
            }

            if (type == typeof(object))
            {
                return ReadUntyped(token);
            }

            return token.ToObject(type);
        }

        // Values of untyped slots keep their JSON kind: whole numbers that fit become Int32 (callers
        // unbox them as int), other numbers double, and bools Boolean.
        private static object ReadUntyped(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer:
                    long value = token.Value<long>();
                    if (value >= int.MinValue && value <= int.MaxValue)
                    {
                        return (int)value;
                    }
                    return value;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Object:
                    return ReadValue(token, typeof(Dictionary<string, object>));
                case JTokenType.Array:
                    return ReadValue(token, typeof(List<object>));
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
