// Stand-in for the Unity engine (UnityEngine): IMECompositionMode.
namespace UnityEngine
{
    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }
}
