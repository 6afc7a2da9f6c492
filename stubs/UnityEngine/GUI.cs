/*
 * Stands in for the Unity engine: the immediate-mode GUI (IMGUI) that scripts draw in OnGUI.
 * Nothing is drawn: the texts of boxes, labels and buttons are kept for the host
 * (Host.GuiLabels, Host.GuiButtons), and a button answers true when the host has pressed it
 * (Host.PressGuiButton).
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public static class GUI
    {
        internal static readonly List<string> s_pressed = new List<string>();
        // The texts of the boxes and labels, and of the buttons, drawn in the last OnGUI pass.
        internal static readonly List<string> s_drawn = new List<string>();
        internal static readonly List<string> s_buttons = new List<string>();

        public static GUISkin skin { get; } = new GUISkin();
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;

        public static void Box(Rect position, string text, GUIStyle style)
        {
            s_drawn.Add(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            s_drawn.Add(text);
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, text, skin.button);
        }

        // The next button drawn with a pressed text answers true, once.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            s_buttons.Add(text);
            return s_pressed.Remove(text);
        }
    }
}
