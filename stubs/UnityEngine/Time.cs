/*
 * Stands in for the Unity engine: Time (advanced by the frame loop), Input (fed by the host's
 * pointer) and Screen (a portrait phone screen).
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        static double s_levelLoadTime;
        // Summed in double, so that 15 frames of 1/30 s make 0.5 s.
        static double s_time;
        static double s_unscaledTime;
        // The time the app spent in the background, where no frames run.
        internal static double s_background;

        public static float time { get { return (float)s_time; } }
        public static float unscaledTime { get { return (float)s_unscaledTime; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get { return 0.02f; } }

        // The device's clock is the host's: the frames' time and the time spent in the background.
        public static float realtimeSinceStartup { get { return (float)(s_unscaledTime + s_background); } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            deltaTime = delta * s_timeScale;
        }

        internal static void EndFrame()
        {
            s_time += deltaTime;
            s_unscaledTime += unscaledDeltaTime;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = s_time;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            s_levelLoadTime = 0f;
            s_time = 0;
            deltaTime = 0f;
            s_unscaledTime = 0;
            s_background = 0;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        static readonly Queue<(Vector3 position, bool down)> s_pointer = new Queue<(Vector3, bool)>();
        static bool s_down;
        static bool s_pressed;
        static bool s_released;

        public static Vector3 mousePosition { get; private set; }

        // One pointer event from the host is taken per frame, so a press and a release are two frames.
        internal static void Feed(Vector3 position, bool down)
        {
            s_pointer.Enqueue((position, down));
        }

        internal static void BeginFrame()
        {
            s_pressed = false;
            s_released = false;
            if (s_pointer.Count > 0)
            {
                (Vector3 position, bool down) = s_pointer.Dequeue();
                mousePosition = position;
                s_pressed = down && !s_down;
                s_released = !down && s_down;
                s_down = down;
            }
        }

        // The pointer is the first mouse button (a touch on the device).
        public static bool GetMouseButton(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_released; }

        internal static void Reset()
        {
            s_pointer.Clear();
            s_down = false;
            s_pressed = false;
            s_released = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }
}
