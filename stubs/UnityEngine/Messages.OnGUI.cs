// Stand-in for the Unity engine (UnityEngine): the OnGUI message, called once a frame after LateUpdate.
namespace UnityEngine
{
    internal sealed partial class Messages
    {
        internal Method OnGUI => Lookup("OnGUI");
    }
}
