// Stand-in for the Unity engine (UnityEngine): Camera (orthographic screen and viewport maths; renders nothing).
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.live)
                {
                    if (go.m_Destroyed || go.isAsset || !go.CompareTag("MainCamera") || !go.activeInHierarchy) continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Always the whole screen in this stub; Unity scales it by the camera's viewport rect.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Viewport (0..1 across the view, z = distance in front of the camera) of a world point.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // Orthographic maths always, ignoring the orthographic flag and the camera's rotation;
            // Unity projects in perspective when orthographic is false.
            Vector3 c = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3((position.x - c.x) / (2f * halfW) + 0.5f, (position.y - c.y) / (2f * halfH) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * halfW, c.y + (position.y - 0.5f) * 2f * halfH, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }
}
