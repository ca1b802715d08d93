// Stand-in for the Unity engine (UnityEngine): Logger (Debug.unityLogger; logEnabled switches the console log).
namespace UnityEngine
{
    public partial class Logger
    {
        public bool logEnabled { get; set; } = true;
    }
}
