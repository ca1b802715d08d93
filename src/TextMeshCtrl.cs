using UnityEngine;
namespace Solvenex
{
    /// <summary>
    /// Keeps the TextMesh colour equal to the public field, so an animator or the inspector can
    /// drive it.
    /// </summary>
    public class TextMeshCtrl : MonoBehaviour
    {
        public Color color;

        TextMesh textMesh;

        // Use this for initialization
        void Start()
        {
            textMesh = GetComponent<TextMesh>();
            // The field starts at the mesh's own colour, so nothing changes until the field is
            // set.
            color = textMesh.color;
        }

        // Update is called once per frame
        void Update()
        {
            if (textMesh.color != color)
            {
                textMesh.color = color;
            }
        }
    }
}
