/*
 * Stands in for the Unity engine: UnityEvent and UnityAction (with the editor's
 * UnityEventTools, for persistent calls made in code), and the event system's record of the
 * selected object (EventSystem.current.currentSelectedGameObject).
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
        // Each listener, with the int argument that a persistent call may carry (else null).
        [NonSerialized] internal readonly List<(Delegate call, object argument)> m_calls = new List<(Delegate, object)>();

        // Listeners that call a method of an engine object are what Unity keeps in a prefab
        // (persistent calls): a clone calls the same method on the clone of that object. Other
        // listeners (lambdas) are added at run time and, as in Unity, are not copied.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach ((Delegate call, object argument) in m_calls)
            {
                if (call.Target is Object target)
                {
                    Object mapped = map.TryGetValue(target, out Object clone) ? clone : target;
                    copy.m_calls.Add((Delegate.CreateDelegate(call.GetType(), mapped, call.Method), argument));
                }
            }
            return copy;
        }

        // A persistent call with its own argument; true when the listener was one.
        internal static bool InvokeBound(Delegate call, object argument)
        {
            if (argument is int value)
            {
                ((UnityAction<int>)call)(value);
                return true;
            }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_calls.Add((call, null)); }

        public void Invoke()
        {
            foreach ((Delegate call, object argument) in m_calls.ToArray())
            {
                if (!InvokeBound(call, argument))
                {
                    ((UnityAction)call)();
                }
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_calls.Add((call, null)); }

        public void Invoke(T0 arg0)
        {
            foreach ((Delegate call, object argument) in m_calls.ToArray())
            {
                if (!InvokeBound(call, argument))
                {
                    ((UnityAction<T0>)call)(arg0);
                }
            }
        }
    }
}

// The editor's side of events: how a prefab's button gets a call with a fixed argument. The host,
// which builds prefabs in code, plays the editor's part.
namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            unityEvent.m_calls.Add((call, argument));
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
