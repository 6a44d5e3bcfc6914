/*
 * Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, GUIContent), written
 * for this project's scripts (not Unity's code). Styles hold what the scripts set; nothing is
 * drawn and nothing is clicked: a window runs its function, buttons return false and toggles keep
 * their value.
 */
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public string tooltip;

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }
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

        public static void Label(string text) { }

        public static bool Button(GUIContent content) { return false; }

        public static bool Toggle(bool value, GUIContent content) { return value; }
    }
}
