// Stand-in for the Unity engine (UnityEngine): GUI (immediate-mode drawing; nothing is drawn).
namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
