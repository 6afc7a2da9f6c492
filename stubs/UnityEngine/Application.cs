/*
 * Stands in for the Unity engine: Application (an Android device), Debug (the console),
 * PlayerPrefs (a JSON file under persistentDataPath) and Resources (what the host registers,
 * or the text files shipped in the game's Resources folder).
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        // The build target: the game runs as its Android build.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isPlaying { get { return true; } }

        public static bool runInBackground { get; set; }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath;
            }
        }

        /// <summary>
        /// Only local area or not reachable is ever reported, from a host flag; Unity reports
        /// carrier data when the device is on a mobile network.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get { return Host.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        // Leaving the app for a browser or a mail client pauses it; it resumes when the user comes back.
        public static void OpenURL(string url)
        {
            // Nothing is opened here, unlike Unity, which hands the URL to the system; only this
            // log line and the pause and resume messages on the next frame remain.
            Debug.Log("OpenURL: " + url);
            Engine.s_nextFrame.Add(() =>
            {
                Engine.SendToRunning("OnApplicationPause", true);
                Engine.SendToRunning("OnApplicationPause", false);
            });
        }

        // The device answers on a later frame with its advertising id, tracking allowed.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            Engine.s_nextFrame.Add(() => delegateMethod(Host.s_advertisingId, true, ""));
            return true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        /// <summary>
        /// The context object is dropped here; Unity uses it to link the message to that object.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }

    public static class PlayerPrefs
    {
        const string FILE_NAME = "PlayerPrefs.json";
        static Dictionary<string, object> s_values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    string path = Path.Combine(Host.PersistentDataPath, FILE_NAME);
                    if (File.Exists(path))
                    {
                        foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
                        {
                            JToken v = pair.Value;
                            s_values[pair.Key] = v.Type == JTokenType.Integer ? v.Value<int>() : (object)v.Value<string>();
                        }
                    }
                }
                return s_values;
            }
        }

        // Forgets what was read, so the next use reads the file under the (new) folder.
        internal static void Unload()
        {
            s_values = null;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            if (s_values == null)
            {
                return;
            }
            Directory.CreateDirectory(Host.PersistentDataPath);
            File.WriteAllText(Path.Combine(Host.PersistentDataPath, FILE_NAME), JsonConvert.SerializeObject(s_values, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset(string text)
        {
            m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // What the host registered under the path; else a file shipped under the game's Resources folder.
        static Object Load(string path, Type systemTypeInstance)
        {
            if (!s_assets.TryGetValue(path, out Object asset))
            {
                asset = LoadShipped(path);
                if (asset != null)
                {
                    s_assets[path] = asset;
                }
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadShipped(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
