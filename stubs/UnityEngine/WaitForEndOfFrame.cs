// Stand-in for the Unity engine (UnityEngine): WaitForEndOfFrame.
namespace UnityEngine
{
    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }
}
