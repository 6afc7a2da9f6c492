/*
 * Stands in for the Unity engine: UnityEvent and UnityAction, and the event system's record of
 * the selected object (EventSystem.current.currentSelectedGameObject).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_calls.Clear();
        }

        // Listeners that call a method of an engine object are what Unity keeps in a prefab
        // (persistent calls): a clone calls the same method on the clone of that object. Other
        // listeners (lambdas) are added at run time and, as in Unity, are not copied.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in m_calls)
            {
                if (call.Target is Object target)
                {
                    Object mapped = map.TryGetValue(target, out Object clone) ? clone : target;
                    copy.m_calls.Add(Delegate.CreateDelegate(call.GetType(), mapped, call.Method));
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate call in m_calls.ToArray())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in m_calls.ToArray())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        GameObject m_currentSelected;

        public GameObject currentSelectedGameObject { get { return m_currentSelected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_currentSelected = selected;
        }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
