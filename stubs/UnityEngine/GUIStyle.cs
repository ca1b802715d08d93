// Stand-in for the Unity engine (UnityEngine): GUIStyle (held).
namespace UnityEngine
{
    public partial class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }
}
