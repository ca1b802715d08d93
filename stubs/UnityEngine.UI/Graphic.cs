// Stand-in for Unity's UI (UnityEngine.UI): Graphic and MaskableGraphic, the drawn UI components (colour and material held, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        // As in Unity, a graphic without its own material uses the shared default one.
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }
        private static Material s_DefaultGraphicMaterial;
        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ??= new Material((Shader)null) { name = "Default UI Material" };
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetLayoutDirty() { }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }
}
