/*
 * Stands in for the Unity engine: the engine's own side, which wakes, updates and destroys
 * objects in Unity's order, one frame at a time, when the host (Host.Frame) asks for a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal interface ITicking
    {
        void Tick(float deltaTime, float unscaledDeltaTime);
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_rigidbodies = new List<Rigidbody>();
        internal static readonly List<ITicking> s_ticking = new List<ITicking>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<GameObject> s_held = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
        // Work that the device hands back to the game on a later frame (callbacks, pauses).
        internal static readonly List<Action> s_nextFrame = new List<Action>();

        static int s_building;
        static SceneData s_buildScene;

        internal static SceneData CurrentScene { get { return s_buildScene ?? SceneManager.s_active; } }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            go.m_scene = CurrentScene;
            if (s_building > 0)
            {
                go.m_held = true;
                s_held.Add(go);
            }
        }

        internal static void Track(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                s_behaviours.Add(behaviour);
            }
            if (component is Collider collider)
            {
                s_colliders.Add(collider);
            }
            if (component is Rigidbody body)
            {
                s_rigidbodies.Add(body);
            }
            if (component is ITicking ticking)
            {
                s_ticking.Add(ticking);
            }
        }

        static void Untrack(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                s_behaviours.Remove(behaviour);
            }
            if (component is Collider collider)
            {
                s_colliders.Remove(collider);
            }
            if (component is Rigidbody body)
            {
                s_rigidbodies.Remove(body);
            }
            if (component is ITicking ticking)
            {
                s_ticking.Remove(ticking);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            Track(component);
            if (component is MonoBehaviour behaviour && CanRun(component.gameObject) && component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        // Objects being built (Host.Build, scene loads) and prefab assets do not run.
        internal static bool CanRun(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.m_parent)
            {
                if (t.gameObject.m_held || t.gameObject.m_asset)
                {
                    return false;
                }
            }
            return !go.m_destroyed;
        }

        internal static void Build(Action build, SceneData scene)
        {
            SceneData previous = s_buildScene;
            s_building++;
            s_buildScene = scene ?? s_buildScene;
            try
            {
                build();
            }
            finally
            {
                s_building--;
                s_buildScene = previous;
            }
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Messages.Send(behaviour, "Awake");
            }
            if (behaviour.m_destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (behaviour.m_Enabled && !behaviour.m_enableSent)
            {
                behaviour.m_enableSent = true;
                Messages.Send(behaviour, "OnEnable");
                if (!behaviour.m_started)
                {
                    s_startQueue.Add(behaviour);
                }
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (!CanRun(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.m_components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.m_destroyed && go.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    WakeTree(child.gameObject);
                }
            }
        }

        static void Disable(MonoBehaviour behaviour, bool stopCoroutines)
        {
            if (behaviour.m_enableSent)
            {
                behaviour.m_enableSent = false;
                if (stopCoroutines)
                {
                    behaviour.StopAllCoroutines();
                }
                Messages.Send(behaviour, "OnDisable");
            }
        }

        // A deactivated object's scripts get OnDisable and lose their coroutines (even switched-off ones).
        static void SleepTree(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour, true);
                    behaviour.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                SleepTree(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!CanRun(go))
            {
                return;
            }
            if (active)
            {
                WakeTree(go);
            }
            else
            {
                SleepTree(go);
            }
        }

        internal static void EnabledChanged(Behaviour component)
        {
            if (component is MonoBehaviour behaviour && CanRun(component.gameObject) && component.gameObject.activeInHierarchy)
            {
                if (behaviour.m_Enabled)
                {
                    Wake(behaviour);
                }
                else
                {
                    // A switched-off script keeps its coroutines, as in Unity.
                    Disable(behaviour, false);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && CanRun(go))
                {
                    SleepTree(go);
                }
                DestroyTree(go);
                if (go.transform.m_parent != null)
                {
                    go.transform.m_parent.m_children.Remove(go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.m_components.Remove(component);
            }
            else
            {
                // Other objects are only flagged here, with no message; Unity calls OnDisable and
                // OnDestroy on a destroyed ScriptableObject.
                obj.m_destroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour, true);
                behaviour.StopAllCoroutines();
                if (behaviour.m_awoken)
                {
                    Messages.Send(behaviour, "OnDestroy");
                }
            }
            component.m_destroyed = true;
            Untrack(component);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (!component.m_destroyed)
                {
                    DestroyComponent(component);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (!child.gameObject.m_destroyed)
                {
                    DestroyTree(child.gameObject);
                }
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
            s_held.Remove(go);
        }

        static void WakeHeld()
        {
            if (s_held.Count == 0 || s_building > 0)
            {
                return;
            }
            GameObject[] held = s_held.ToArray();
            s_held.Clear();
            HashSet<GameObject> set = new HashSet<GameObject>(held);
            foreach (GameObject go in held)
            {
                go.m_held = false;
            }
            foreach (GameObject go in held)
            {
                Transform parent = go.transform.m_parent;
                if (!go.m_destroyed && (parent == null || !set.Contains(parent.gameObject)))
                {
                    WakeTree(go);
                }
            }
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                MonoBehaviour[] queue = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (MonoBehaviour behaviour in queue)
                {
                    if (!behaviour.m_started && behaviour.m_enableSent && !behaviour.m_destroyed)
                    {
                        behaviour.m_started = true;
                        if (Messages.Send(behaviour, "Start") is IEnumerator routine)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        internal static void SendToRunning(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.m_enableSent && !behaviour.m_destroyed)
                {
                    Messages.Send(behaviour, message, args);
                }
            }
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.m_started && behaviour.m_enableSent && !behaviour.m_destroyed)
                {
                    Messages.Send(behaviour, message);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            Networking.WebRequests.Pace(deltaTime);
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();

            Action[] handed = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (Action action in handed)
            {
                action();
            }

            SceneManager.RunQueue();
            WakeHeld();
            RunStarts();
            // Physics takes one step per frame with the frame's delta time; Unity steps physics on
            // a fixed timestep, zero or more times per frame, before Update.
            Physics.Step(Time.deltaTime);

            SendToStarted("Update");
            foreach (Coroutine coroutine in Coroutine.s_running.ToArray())
            {
                if (!coroutine.m_done && !coroutine.m_owner.m_destroyed)
                {
                    coroutine.Step();
                }
            }
            foreach (ITicking ticking in s_ticking.ToArray())
            {
                ticking.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            }
            SendToStarted("LateUpdate");

            GUI.s_drawn.Clear();
            GUI.s_buttons.Clear();
            // OnGUI is sent once per frame here; Unity calls it at least twice per frame (layout
            // and repaint) and again for each input event.
            SendToStarted("OnGUI");

            (Object obj, float time)[] due = s_destroyQueue.ToArray();
            s_destroyQueue.Clear();
            foreach ((Object obj, float time) in due)
            {
                if (time <= Time.time)
                {
                    DestroyNow(obj);
                }
                else if (!obj.m_destroyed)
                {
                    s_destroyQueue.Add((obj, time));
                }
            }

            Time.EndFrame();
        }

        // Every object is destroyed (scripts get OnDisable and OnDestroy) and the engine starts over.
        internal static void Reset()
        {
            // Scripts may make objects while they are torn down (a singleton asked for in OnDestroy):
            // those go too.
            for (int round = 0; round < 5 && s_objects.Count > 0; round++)
            {
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (!go.m_destroyed && go.transform.m_parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_colliders.Clear();
            s_rigidbodies.Clear();
            s_ticking.Clear();
            s_startQueue.Clear();
            s_held.Clear();
            s_destroyQueue.Clear();
            s_nextFrame.Clear();
            Coroutine.s_running.Clear();
            s_building = 0;
            s_buildScene = null;
        }
    }
}
