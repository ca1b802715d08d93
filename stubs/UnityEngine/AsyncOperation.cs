// Stand-in for the Unity engine (UnityEngine): AsyncOperation (a load that completes on a later frame).

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>A coroutine that yields this waits until it is done.</summary>
        internal override bool KeepWaiting => !m_Done;

        internal void Complete()
        {
            m_Done = true;
            m_Progress = 1f;
        }
    }
}
