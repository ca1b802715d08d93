using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Clips a creature's body at a sign (e.g. its ground cover): the sprites of hide_transform
    /// lying below the sign, as the camera sees them, are hidden; the others are shown.
    /// </summary>
    public class ClipSpriteWithSign : MonoBehaviour
    {
        public Transform hide_sign;

        public Transform hide_transform;

        private Camera special_camera;

        public void SetSpecialCamera(Camera cam)
        {
            special_camera = cam;
        }

        void LateUpdate()
        {
            if (hide_sign == null || hide_transform == null)
            {
                return;
            }
            Camera cam = special_camera != null ? special_camera : Camera.main;
            float sign_y = cam != null ? cam.WorldToScreenPoint(hide_sign.position).y : hide_sign.position.y;
            foreach (SpriteRenderer sr in hide_transform.GetComponentsInChildren<SpriteRenderer>(true))
            {
                float y = cam != null ? cam.WorldToScreenPoint(sr.transform.position).y : sr.transform.position.y;
                sr.enabled = y >= sign_y;
            }
        }
    }
}
