/*
 * Stands in for the Unity engine: MonoBehaviour (the game's scripts, whose messages the frame
 * loop sends) and ScriptableObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Engine side: where the script is in its life.
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_enableSent;
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            m_coroutines.Add(coroutine);
            Coroutine.s_running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.Stop();
            }
        }

        // Stops the coroutine started with this very enumerator, if any.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                if (coroutine.m_routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
