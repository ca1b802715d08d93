// Stand-in for the Unity engine (UnityEngine): PhysicsMaterial2D (friction and bounce, held only).
namespace UnityEngine
{
    public partial class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }
}
