/*
 * Stands in for the Unity engine: sends a message (Awake, Update, OnTriggerEnter, an animation
 * event...) to a script by the method's name, as Unity does, whatever the method's access.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // The most derived method of that name taking no argument or the arguments given.
        internal static MethodInfo Find(Type type, string name, int argumentCount)
        {
            if (s_methods.TryGetValue((type, name + "/" + argumentCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(FLAGS))
                {
                    if (method.Name == name && method.GetParameters().Length == argumentCount && !method.IsGenericMethodDefinition)
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_methods[(type, name + "/" + argumentCount)] = found;
            return found;
        }

        internal static bool Has(object target, string name, int argumentCount = 0)
        {
            return Find(target.GetType(), name, argumentCount) != null;
        }

        // Sends the message; an exception in the script is logged and the frame goes on, as in Unity.
        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
