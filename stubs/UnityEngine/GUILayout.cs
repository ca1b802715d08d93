// Stand-in for the Unity engine (UnityEngine): GUILayout (immediate-mode layout; nothing is drawn).
namespace UnityEngine
{
    public static partial class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
