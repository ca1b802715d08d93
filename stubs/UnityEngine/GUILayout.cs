// Stand-in for the Unity engine (UnityEngine): GUILayout (immediate-mode layout; nothing is drawn, the labels of the frame are kept).
namespace UnityEngine
{
    public static partial class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => GUI.drawn.Add(text);
    }
}
