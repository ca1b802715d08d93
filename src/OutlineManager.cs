using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// On the camera: the objects whose outline is shown now (Outline adds and removes itself).
    /// </summary>
    public class OutlineManager : MonoBehaviour
    {
        private List<Outline> outline_list = new List<Outline>();

        public void AddOutline(Outline outline)
        {
            if (outline != null && !outline_list.Contains(outline))
            {
                outline_list.Add(outline);
            }
        }

        public void RemoveOutline(Outline outline)
        {
            outline_list.Remove(outline);
        }

        void LateUpdate()
        {
            outline_list.RemoveAll(o => o == null);
        }
    }
}
