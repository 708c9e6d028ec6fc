// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIStyle, GUIStyleState, GUISkin,
// TextAnchor): OnGUI is never called by the frame loop; the calls draw nothing and buttons are never pressed; styles
// keep their values.
namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's nine anchors are defined here, but their values match Unity's (UpperLeft
    /// 0, MiddleCenter 4).
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            alignment = other.alignment;
            fontSize = other.fontSize;
            normal.textColor = other.normal.textColor;
        }

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static GUISkin s_skin;

        public static GUISkin skin
        {
            get => s_skin ?? (s_skin = ScriptableObject.CreateInstance<GUISkin>());
            set => s_skin = value;
        }

        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
        public static void Space(float pixels) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }
}
