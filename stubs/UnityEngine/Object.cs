/*
 * Stands in for the Unity engine: the base of every engine object, with its null test for
 * destroyed objects, Instantiate (clones a whole object tree, remapping references inside it)
 * and Destroy.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextInstanceID;

        readonly int m_instanceID = --s_nextInstanceID;
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return NameOf(); }
            set { SetName(value); }
        }

        internal virtual string NameOf() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }

        public int GetInstanceID() { return m_instanceID; }

        // A destroyed object still exists in C#, but reads as null, as in Unity.
        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static implicit operator bool(Object o) { return IsAlive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return !IsAlive(a);
            }
            if (aNull)
            {
                return !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode() { return m_instanceID; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        // Unity destroys at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
            {
                // For a child object, this stub moves its whole root and logs nothing. Unity warns
                // that DontDestroyOnLoad only works for root objects.
                go.transform.root.gameObject.m_scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
            }
        }

        // Components on live, active objects, in the order the objects were made.
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            // Only components of game objects are gathered. So a type no component can have, such
            // as a ScriptableObject type, always gives an empty array here, whereas Unity also
            // finds loaded objects of that type.
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (go.activeInHierarchy && Engine.CanRun(go))
                {
                    foreach (Component component in go.m_components)
                    {
                        if (component is T t && !component.m_destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }
}
