// Stand-in for the Unity engine (UnityEngine): CharacterInfo (one glyph's metrics).
namespace UnityEngine
{
    public partial struct CharacterInfo
    {
        public int index;
        public int size;
        public int minX, maxX, minY, maxY;
        public int advance;
        public Vector2 uvTopLeft, uvTopRight, uvBottomLeft, uvBottomRight;
    }
}
