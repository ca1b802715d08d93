// Stand-in for the Unity engine (UnityEngine): Collider2D, the base of the 2D colliders (an axis-aligned box in world space).
namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The body this collider moves with: a Rigidbody2D on its object or on a parent.</summary>
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        /// <summary>Half the size of the shape before the object's scale.</summary>
        internal virtual Vector2 LocalExtents => Vector2.zero;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 pos = transform.position;
                Vector2 ext = LocalExtents;
                Vector3 center = new Vector3(pos.x + offset.x * scale.x, pos.y + offset.y * scale.y, pos.z);
                Vector3 size = new Vector3(Mathf.Abs(2f * ext.x * scale.x), Mathf.Abs(2f * ext.y * scale.y), 0f);
                return new Bounds(center, size);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }
}
