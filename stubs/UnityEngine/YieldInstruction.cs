// Stand-in for the Unity engine (UnityEngine): YieldInstruction (what a coroutine may wait on).
namespace UnityEngine
{
    public partial class YieldInstruction
    {
        /// <summary>True while a coroutine that yielded this must still wait (checked once a frame after Update).
        /// Subclasses that wait on something (AsyncOperation: until done) override it.</summary>
        internal virtual bool KeepWaiting => false;
    }
}
