/*
 * Stands in for the Unity engine: the host's side of it (not a Unity API). The program or a test
 * builds objects and scenes, feeds input and runs frames through it, as the Unity player would.
 */
using System;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public const float FRAME_TIME = 1f / 30f;

        static string s_persistentDataPath = Path.GetFullPath("save");
        internal static string s_advertisingId = Guid.NewGuid().ToString();

        // Where PlayerPrefs and the game's files live; by default ./save under the working folder.
        public static string PersistentDataPath
        {
            get { return s_persistentDataPath; }
            set
            {
                s_persistentDataPath = Path.GetFullPath(value);
                PlayerPrefs.Unload();
            }
        }

        // What Application.internetReachability reports.
        public static bool InternetReachable { get; set; } = true;

        // Destroys every object and forgets scenes, resources, clips, input and time.
        public static void Reset(string persistentDataPath = null)
        {
            Engine.Reset();
            SceneManager.s_builders.Clear();
            SceneManager.Reset();
            Resources.s_assets.Clear();
            AnimationClipInfo.s_clips.Clear();
            GUI.s_pressed.Clear();
            GUI.s_drawn.Clear();
            GUI.s_buttons.Clear();
            Networking.WebRequests.s_redirects.Clear();
            Physics.Reset();
            Input.Reset();
            Time.Reset();
            EventSystem.current = null;
            InternetReachable = true;
            s_advertisingId = Guid.NewGuid().ToString();
            PersistentDataPath = persistentDataPath ?? "save";
        }

        // One frame: loads, waking, Start, physics, Update, coroutines, animation, LateUpdate,
        // OnGUI, the destroys that are due, then time moves on.
        public static void Frame(float deltaTime = FRAME_TIME)
        {
            Engine.Frame(deltaTime);
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += FRAME_TIME)
            {
                Frame();
            }
        }

        // Runs frames until the condition holds (true) or the time is up (false).
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0f; t < maxSeconds; t += FRAME_TIME)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.s_builders[name] = build;
        }

        // Objects made inside build wake at the start of the next frame, as a loaded scene's do.
        public static void Build(Action build)
        {
            Engine.Build(build, null);
        }

        // A prefab: it and what is put under it never run; its clones do.
        public static GameObject Asset(string name)
        {
            GameObject asset = new GameObject(name);
            asset.m_asset = true;
            asset.m_scene = null;
            return asset;
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources.s_assets[path] = asset;
        }

        public static void RegisterClip(string state, float length, params (float time, string function)[] events)
        {
            AnimationClipInfo.s_clips[state] = new AnimationClipInfo { m_length = length, m_events = events };
        }

        // The pointer (a finger on the device): one call per frame's state, taken in order.
        public static void Pointer(Vector3 screenPosition, bool down)
        {
            Input.Feed(screenPosition, down);
        }

        // As the event system does on a tap: selects the button and calls its onClick listeners.
        // Answers false when the button cannot be pressed (missing, hidden or not interactable).
        public static bool Click(GameObject buttonObject)
        {
            Button button = buttonObject != null ? buttonObject.GetComponent<Button>() : null;
            if (button == null || !button.isActiveAndEnabled || !button.IsInteractable() || !Engine.CanRun(buttonObject))
            {
                return false;
            }
            if (EventSystem.current == null)
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            EventSystem.current.SetSelectedGameObject(buttonObject);
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        public static void PressGuiButton(string text)
        {
            GUI.s_pressed.Add(text);
        }

        // The texts of the GUI boxes and labels drawn in the last frame.
        public static string[] GuiLabels { get { return GUI.s_drawn.ToArray(); } }

        // The texts of the GUI buttons drawn in the last frame.
        public static string[] GuiButtons { get { return GUI.s_buttons.ToArray(); } }

        // The OS sends the app to the background (true) or brings it back (false).
        public static void Pause(bool paused)
        {
            Engine.SendToRunning("OnApplicationPause", paused);
        }

        // The app stays in the background for that long: paused, the device's clock moves on with
        // no frames run (as in Unity, the frames' clocks do not), then it comes back.
        public static void Background(float seconds)
        {
            Pause(true);
            Time.s_background += seconds;
            Pause(false);
        }

        // URLs whose host starts with hostPrefix ("cdn.example") are sent to baseUrl instead.
        public static void RedirectHost(string hostPrefix, string baseUrl)
        {
            Networking.WebRequests.s_redirects.RemoveAll(r => r.prefix == hostPrefix);
            Networking.WebRequests.s_redirects.Add((hostPrefix, baseUrl));
        }

        // The app quits: scripts get OnApplicationQuit and PlayerPrefs are written.
        public static void Quit()
        {
            Engine.SendToRunning("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
