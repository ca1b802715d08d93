using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Puts a particle system's renderer on a sorting layer and order, kept up to date when they
    /// are changed.
    /// </summary>
    public class ParticleSorting : MonoBehaviour
    {
        public string sorting_layer = "Default";

        public int sorting_order;

        private Renderer particle_renderer;

        void Start()
        {
            particle_renderer = GetComponent<Renderer>();
            Apply();
        }

        void Update()
        {
            Apply();
        }

        private void Apply()
        {
            if (particle_renderer == null)
            {
                return;
            }
            if (particle_renderer.sortingLayerName != sorting_layer)
            {
                particle_renderer.sortingLayerName = sorting_layer;
            }
            if (particle_renderer.sortingOrder != sorting_order)
            {
                particle_renderer.sortingOrder = sorting_order;
            }
        }
    }
}
