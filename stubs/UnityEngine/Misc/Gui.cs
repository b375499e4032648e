// Stand-in for UnityEngine (immediate-mode GUI and gizmos): draws nothing; labels go to EngineHost.Labels, a button is pressed by EngineHost.PressedButton.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { EngineHost.Labels.Add(text); }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return text == EngineHost.PressedButton; }
    }
}
