using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Builds a mesh of one quad per character from a dynamic font and rebuilds it whenever the
    /// font atlas changes.
    /// </summary>
    public class CustomFontMeshGenerator : MonoBehaviour
    {

        Font font;
        Mesh mesh;
        public string str = "Hello World";

        /// <summary>
        /// Fires for every font in the app, so only rebuilds for changes to this font.
        /// </summary>
        void OnFontTextureRebuilt(Font changedFont)
        {
            // Checks if the texture being rebuilt corresponds to our font, and ignores if it is not our font.
            if (changedFont != font)
            {
                return;
            }

            // If the texture is rebuilt we need to update the mesh.
            RebuildMesh();
        }

        void RebuildMesh()
        {
            CharacterInfo ch;

            // Each character needs 4 vertices, 4 UVs and 6 indices (two triangles); "Hello" gives
            // 20, 20 and 30.
            Vector3[] verts = new Vector3[str.Length * 4];
            int[] tris = new int[str.Length * 6];
            Vector2[] uv = new Vector2[str.Length * 4];
            Vector3 current_char_pos = Vector3.zero;

            for (int i = 0; i < str.Length; i++)
            {
                font.GetCharacterInfo(str[i], out ch);

                verts[4 * i] = current_char_pos + new Vector3(ch.minX, ch.maxY, 0);
                verts[4 * i + 1] = current_char_pos + new Vector3(ch.maxX, ch.maxY, 0);
                verts[4 * i + 2] = current_char_pos + new Vector3(ch.maxX, ch.minY, 0);
                verts[4 * i + 3] = current_char_pos + new Vector3(ch.minX, ch.minY, 0);

                uv[4 * i] = ch.uvTopLeft;
                uv[4 * i + 1] = ch.uvTopRight;
                uv[4 * i + 2] = ch.uvBottomRight;
                uv[4 * i + 3] = ch.uvBottomLeft;

                // Triangles 0-1-2 and 0-2-3 split the quad along its top-left to bottom-right
                // diagonal with clockwise winding.
                tris[6 * i] = 4 * i;
                tris[6 * i + 1] = 4 * i + 1;
                tris[6 * i + 2] = 4 * i + 2;
                tris[6 * i + 3] = 4 * i;
                tris[6 * i + 4] = 4 * i + 2;
                tris[6 * i + 5] = 4 * i + 3;

                // Advance, not glyph width, moves the pen, so spacing follows the font metrics.
                current_char_pos += new Vector3(ch.advance, 0, 0);
            }

            // We assign the mesh in this order so Unity will optimize the mesh data change.
            mesh.vertices = verts;
            mesh.triangles = tris;
            mesh.uv = uv;
        }

        // Initializing...
        void Start()
        {

            font = Font.CreateDynamicFontFromOSFont("Helvetica", 16);

            // Register a callback for when the font texture is rebuilt.
            Font.textureRebuilt += OnFontTextureRebuilt;

            // Characters must be in the atlas before GetCharacterInfo gives valid UVs and sizes.
            font.RequestCharactersInTexture(str);

            mesh = new Mesh();

            GetComponent<MeshFilter>().mesh = mesh;
            GetComponent<MeshRenderer>().material = font.material;

            RebuildMesh();
        }

        void Update()
        {
            // Re-requested every frame so the glyphs stay in the dynamic atlas when other text
            // evicts them; an eviction triggers textureRebuilt.
            font.RequestCharactersInTexture(str);
        }

        void OnDestroy()
        {
            // Font.textureRebuilt is static, so unsubscribing avoids callbacks into a destroyed
            // object.
            Font.textureRebuilt -= OnFontTextureRebuilt;
        }

    }
}
