// Stand-in for the Unity engine (UnityEngine): Rigidbody2D (its velocity moves the body each fixed step).
namespace UnityEngine
{
    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
        public bool simulated = true;

        /// <summary>Moves the body by its velocity over one fixed step.</summary>
        internal void Integrate(float dt)
        {
            if (!simulated || velocity == Vector2.zero) return;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
        }
    }
}
