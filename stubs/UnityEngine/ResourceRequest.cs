// Stand-in for the Unity engine (UnityEngine): ResourceRequest (an asset loaded by Resources.LoadAsync).
namespace UnityEngine
{
    public partial class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }
}
