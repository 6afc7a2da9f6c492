/*
 * Stands in for the Unity engine: scenes. A scene is not a file here: it is built by code that
 * the host registers under its name (Host.RegisterScene). As in Unity, a load or unload happens
 * on the next frame, and the loaded objects wake then.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    internal sealed class SceneData
    {
        static int s_nextHandle;

        internal readonly string m_name;
        internal readonly int m_handle = ++s_nextHandle;

        internal SceneData(string name)
        {
            m_name = name;
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        internal static SceneData s_active;
        internal static SceneData DontDestroyOnLoadScene { get; private set; }
        static readonly List<Action> s_queue = new List<Action>();

        static SceneManager()
        {
            Reset();
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_queue.Add(() =>
            {
                SceneData scene = new SceneData(sceneName);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData loaded in s_loaded.ToArray())
                    {
                        Unload(loaded);
                    }
                    s_active = scene;
                    Time.LevelLoaded();
                }
                s_loaded.Add(scene);
                Engine.Build(build, scene);
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = s_loaded.Find(s => s.m_name == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            s_queue.Add(() =>
            {
                Unload(scene);
                operation.m_isDone = true;
            });
            return operation;
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.parent == null && go.m_scene == scene)
                {
                    Engine.DestroyNow(go);
                }
            }
            s_loaded.Remove(scene);
            if (s_active == scene)
            {
                // When the unloaded scene was the last one, a new empty scene becomes active here,
                // whereas Unity refuses to unload the last loaded scene and logs an error.
                s_active = s_loaded.Count > 0 ? s_loaded[0] : new SceneData("");
            }
        }

        internal static void RunQueue()
        {
            Action[] queue = s_queue.ToArray();
            s_queue.Clear();
            foreach (Action action in queue)
            {
                action();
            }
        }

        // The host starts in one empty scene; scenes registered by the host stay registered.
        internal static void Reset()
        {
            s_queue.Clear();
            s_loaded.Clear();
            s_active = new SceneData("");
            s_loaded.Add(s_active);
            DontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");
        }
    }
}
