// Stand-in for the Unity engine (UnityEngine): BoxCollider2D.
namespace UnityEngine
{
    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalExtents => new Vector2(size.x * 0.5f, size.y * 0.5f);
    }
}
