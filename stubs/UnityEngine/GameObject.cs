/*
 * Stands in for the Unity engine: GameObject, the node of the scene tree that holds components.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps an object's components, tag and active flag, and answers component searches over it
    /// and the objects above or below it through its Transform; most of this behaves as in Unity.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        readonly Transform m_transform;
        internal bool m_activeSelf = true;
        string m_tag = "Untagged";

        // Built in Host.Build or a scene load: waits for the next frame to wake.
        internal bool m_held;
        // A prefab asset (Host.Asset): it and what lies under it never wake.
        internal bool m_asset;
        // The scene of a root object; children follow their root.
        internal SceneManagement.SceneData m_scene;

        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            Engine.Register(this);
            Attach(m_transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is taken here, and CompareTag only compares the texts, whereas Unity throws
        /// when a tag is set that is not defined.
        /// </summary>
        public string tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public bool CompareTag(string tag) { return m_tag == tag; }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_activeSelf = value;
            if (before != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !before);
            }
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // Only the first type named by each RequireComponent is added here, whereas Unity's
            // attribute can name up to three.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            Collect(found, false);
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        void Collect<T>(List<T> found, bool firstOnly)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T t)
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
        }

        // Like Unity, only active objects are searched, starting with this one.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    List<T> found = new List<T>();
                    t.gameObject.Collect(found, true);
                    if (found.Count > 0)
                    {
                        return found[0];
                    }
                }
            }
            return default(T);
        }
    }
}
