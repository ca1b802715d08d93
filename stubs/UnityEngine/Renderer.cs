// Stand-in for the Unity engine (UnityEngine): Renderer (drawing state held, nothing drawn).
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        int m_SortingLayer;
        Material m_Material;

        public int sortingLayerID
        {
            get => m_SortingLayer;
            set => m_SortingLayer = value;
        }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(m_SortingLayer);
            set => m_SortingLayer = SortingLayer.NameToID(value);
        }

        /// <summary>The shared material; reading <see cref="material"/> gives this renderer its own copy, as in Unity.</summary>
        public Material sharedMaterial
        {
            get => m_Material;
            set { m_Material = value; m_OwnMaterial = false; }
        }

        bool m_OwnMaterial;

        public Material material
        {
            get
            {
                if (m_Material != null && !m_OwnMaterial)
                {
                    m_Material = new Material(m_Material);
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }
    }
}
