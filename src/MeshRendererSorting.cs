/*
 * Copies the sorting layer name and order set in the inspector onto this object's MeshRenderer
 * once, at Start.
 */
using UnityEngine;


namespace Solvenex
{
	public class MeshRendererSorting:MonoBehaviour
	{
		public string sorting_layer;
		public int sorting_order;
		
		void Start()
		{
			MeshRenderer mesh_render = GetComponent<MeshRenderer>();
			mesh_render.sortingLayerName = sorting_layer;
			mesh_render.sortingOrder = sorting_order;
		}
	}
}
