/*
 * The start: plays the game headless on the stand-ins, doing the Unity host's part and no more. It
 * starts the server stand-in on 127.0.0.1 (or uses the one given with --server), builds the game's
 * scenes (GameScene) on the save folder (--save), runs the frame loop and reads one command a line
 * from standard input; the game's own log goes to the console.
 *
 *   dotnet run --project example [-- --server URL] [--save FOLDER]
 *
 *   aim <pixels>     a horizontal drag by that many pixels (negative: to the left)
 *   tap              a tap: a shot in play, a start on the start screen
 *   press <name>     the button of that name, as the event system delivers a click (or an
 *                    on-screen GUI button with that text, such as an ad's "Close")
 *   wait <seconds>   lets the game run for that long
 *   net off|on       the device loses or gets back its internet connection
 *   pause <seconds>  the app goes to the background for that long and comes back
 *   quit
 *
 * After aim, tap, press and pause the game runs on for half a second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DradaVia;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        private const int DRAG_FRAMES = 10;
        private const int HOLD_FRAMES = 4;
        // After a touch or a click the game runs a little, as it would while the user looks.
        private const float SETTLE_TIME = 0.5f;

        private static string s_screens = "";
        private static string s_gui = "";
        private static string s_savedText;
        private static Dictionary<string, string> s_saved = new Dictionary<string, string>();

        public static int Main(string[] args)
        {
            string server = null;
            string save = Path.GetFullPath("save");
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--server" && i + 1 < args.Length)
                {
                    server = args[i + 1];
                }
                else if (args[i] == "--save" && i + 1 < args.Length)
                {
                    save = Path.GetFullPath(args[i + 1]);
                }
                else
                {
                    Console.WriteLine("usage: dotnet run --project example [-- --server URL] [--save FOLDER]");
                    return 1;
                }
            }

            bool ownServer = server == null;
            if (ownServer)
            {
                server = GameServerHost.Start(0);
            }
            Console.WriteLine("[start] server " + server + ", save folder " + save);
            Console.WriteLine("[start] levels: " + string.Join(", ", GameScene.Start(server, save)));
            Watch();

            string line;
            while ((line = Console.ReadLine()) != null && Execute(line))
            {
            }

            Host.Quit();
            if (ownServer)
            {
                GameServerHost.Stop();
            }
            return 0;
        }

        /// <summary>
        /// Runs one command line; answers false on quit.
        /// </summary>
        public static bool Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            Console.WriteLine("> " + line.Trim());

            float number = 0f;
            bool hasNumber = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            switch (words[0])
            {
                case "aim" when hasNumber:
                    Drag(number);
                    break;
                case "tap":
                    Drag(0f);
                    break;
                case "press" when words.Length > 1:
                    Press(string.Join(" ", words, 1, words.Length - 1));
                    break;
                case "wait" when hasNumber:
                    Run(number);
                    break;
                case "net" when words.Length > 1 && (words[1] == "on" || words[1] == "off"):
                    Host.InternetReachable = words[1] == "on";
                    break;
                case "pause" when hasNumber:
                    Host.Background(number);
                    Run(SETTLE_TIME);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("[start] commands: aim <pixels>, tap, press <name>, wait <seconds>, net off|on, pause <seconds>, quit");
                    break;
            }
            return true;
        }

        // The finger goes down mid-screen, moves by dx over some frames, rests, and is lifted; a
        // move of 0 is a tap.
        private static void Drag(float dx)
        {
            Vector3 start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
            int frames = 1;
            Host.Pointer(start, true);
            if (dx != 0f)
            {
                for (int i = 1; i <= DRAG_FRAMES + HOLD_FRAMES; i++)
                {
                    Host.Pointer(start + new Vector3(dx * Mathf.Min(i, DRAG_FRAMES) / DRAG_FRAMES, 0f, 0f), true);
                }
                frames += DRAG_FRAMES + HOLD_FRAMES;
            }
            Host.Pointer(start + new Vector3(dx, 0f, 0f), false);
            Frames(frames);
            Run(SETTLE_TIME);
        }

        // The active button of that name, the newest when there are several (popups come last), or
        // else a GUI button with that text.
        private static void Press(string name)
        {
            GameObject found = null;
            foreach (Button button in Buttons())
            {
                if (button.isActiveAndEnabled && string.Equals(button.name.Replace("(Clone)", ""), name, StringComparison.OrdinalIgnoreCase))
                {
                    found = button.gameObject;
                }
            }

            if (found == null && Array.IndexOf(Host.GuiButtons, name) >= 0)
            {
                Host.PressGuiButton(name);
            }
            else if (found == null)
            {
                Console.WriteLine("[start] no button '" + name + "' on screen");
            }
            else if (!Host.Click(found))
            {
                Console.WriteLine("[start] '" + name + "' cannot be pressed now");
            }
            Run(SETTLE_TIME);
        }

        private static IEnumerable<Button> Buttons()
        {
            List<Transform> roots = new List<Transform>();
            GameManager gameManager = GameObject.FindObjectOfType<GameManager>();
            if (gameManager != null)
            {
                roots.Add(gameManager.ScreenContainer);
            }
            IxnoZo.DebugMenu.EllavioDebugMenu debugMenu = GameObject.FindObjectOfType<IxnoZo.DebugMenu.EllavioDebugMenu>();
            if (debugMenu != null)
            {
                roots.Add(debugMenu.transform);
            }
            Umbrella umbrella = GameObject.FindObjectOfType<Umbrella>();
            if (umbrella != null)
            {
                roots.Add(umbrella.transform);
            }
            foreach (Transform root in roots)
            {
                foreach (Button button in root.GetComponentsInChildren<Button>())
                {
                    yield return button;
                }
            }
        }

        private static void Run(float seconds)
        {
            Frames(Mathf.RoundToInt(seconds / Host.FRAME_TIME));
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Host.Frame();
                Watch();
            }
        }

        // Prints what the game does not log itself: the screens and popups open, the texts of
        // on-screen GUI (an ad playing, an assert) and the saved values that change.
        private static void Watch()
        {
            WatchSaves();
            string screens = string.Join(", ", GameScene.OpenScreens());
            if (screens != s_screens)
            {
                s_screens = screens;
                Console.WriteLine("[screen] " + (screens.Length > 0 ? screens : "(none)"));
            }
            string gui = string.Join(" | ", Host.GuiLabels);
            if (gui != s_gui)
            {
                s_gui = gui;
                if (gui.Length > 0)
                {
                    Console.WriteLine("[gui] " + gui);
                }
            }
        }

        // The save buckets are kept in the PlayerPrefs file: each bucket is a JSON object of values.
        private static void WatchSaves()
        {
            string file = Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");
            string text = File.Exists(file) ? File.ReadAllText(file) : "{}";
            if (text == s_savedText)
            {
                return;
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (JProperty pref in JObject.Parse(text).Properties())
            {
                string value = pref.Value.ToString();
                if (value.StartsWith("{"))
                {
                    foreach (JProperty inner in JObject.Parse(value).Properties())
                    {
                        values[pref.Name + "." + inner.Name] = inner.Value.ToString();
                    }
                }
                else
                {
                    values[pref.Name] = value;
                }
            }
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (s_savedText != null && (!s_saved.TryGetValue(pair.Key, out string before) || before != pair.Value))
                {
                    Console.WriteLine("[saved] " + pair.Key + " = " + pair.Value);
                }
            }
            s_saved = values;
            s_savedText = text;
        }
    }
}
