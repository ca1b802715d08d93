// Stand-in for the Unity engine (UnityEngine): GUIStyleState (held).
namespace UnityEngine
{
    public partial class GUIStyleState
    {
        public Color textColor = Color.black;
    }
}
