// Stand-in for the Unity engine (UnityEngine): MeshFilter (the mesh held).
namespace UnityEngine
{
    public partial class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
