// Stand-in for the Unity engine (UnityEngine): GUILayoutOption.
namespace UnityEngine
{
    public sealed partial class GUILayoutOption
    {
    }
}
