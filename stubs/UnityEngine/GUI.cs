/*
 * Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, GUIContent), written
 * for this project's scripts (not Unity's code). Styles hold what the scripts set; nothing is
 * drawn on a screen: a window runs its function, labels are kept in GUILayout.Labels for the host
 * side, and a button or toggle is clicked only when the host side names its text in
 * GUILayout.Click (a button then returns true, a toggle flips). The frame loop calls OnGUI once a
 * frame, after LateUpdate; it empties Labels before and clears Click after.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text, string tooltip) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public float fixedWidth;
        public float fixedHeight;
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle();
        public GUIStyle verticalScrollbarThumb = new GUIStyle();
        public GUIStyle horizontalScrollbar = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb = new GUIStyle();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        /// <summary>Host side: the text of the button or toggle that the next OnGUI clicks.</summary>
        public static string Click;

        /// <summary>Host side: the labels the last OnGUI drew, in order.</summary>
        public static readonly List<string> Labels = new List<string>();

        /// <summary>Runs the window's function to lay out its contents and keeps the window's rect.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            func(id);
            return screenRect;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }

        public static void EndScrollView() { }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        public static void Label(string text) { Labels.Add(text); }

        public static bool Button(GUIContent content) { return content.text == Click; }

        public static bool Toggle(bool value, GUIContent content) { return content.text == Click ? !value : value; }
    }
}
