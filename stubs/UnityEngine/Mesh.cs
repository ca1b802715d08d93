// Stand-in for the Unity engine (UnityEngine): Mesh (vertices, triangles and uvs held).
namespace UnityEngine
{
    public partial class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
    }
}
