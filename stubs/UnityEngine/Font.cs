// Stand-in for the Unity engine (UnityEngine): Font (fixed glyph metrics, no atlas).
using System;

namespace UnityEngine
{
    public partial class Font : Object
    {
        public int fontSize = 16;
        public Material material;
        public CharacterInfo[] characterInfo;

        public static event Action<Font> textureRebuilt;

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname, fontSize = size };

        public void RequestCharactersInTexture(string characters) { }

        /// <summary>Every glyph is a box half as wide as the size is high, advancing by its width.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            int w = Math.Max(1, fontSize / 2);
            info = new CharacterInfo { index = ch, size = fontSize, minX = 0, maxX = w, minY = 0, maxY = fontSize, advance = w };
            return true;
        }
    }
}
