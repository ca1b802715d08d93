// Stand-in for the Unity engine (UnityEngine): SpriteRenderer (sprite, colour and flips held).
namespace UnityEngine
{
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }
}
