using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// A thrown piece (fragment, remains, peel) in the game's 2.5D space: the object moves over the
    /// ground (x sideways, the depth as y) while its body ("noumenon", else its first child other
    /// than "shadow") rises and falls above it under gravity, until it lands and stops.
    /// </summary>
    public class PhysicalSimulate : MonoBehaviour
    {
        public float gravity = 9.8f;

        /// <summary>
        /// Speed kept at each bounce; below min_bounce_speed it stops.
        /// </summary>
        public float bounce_factor = 0.3f;
        public float min_bounce_speed = 0.5f;

        /// <summary>
        /// Seconds after landing before it goes inactive (ready to be handed out again); 0 keeps
        /// it.
        /// </summary>
        public float disappear_time = 0f;

        /// <summary>
        /// Sorting order added while it flies behind its starting point.
        /// </summary>
        public int behind_sorting_offset = -1;

        private Transform body;
        private Vector3 velocity;
        private float height_speed;
        private bool isStop = true;
        private float stop_timer;
        private Renderer[] renderers;
        private bool isSortingChanged;

        /// <summary>
        /// body_offset: where the body starts above the object; speed: x sideways, y upward, z in
        /// depth; changeSortingOrder: it flies behind what it came from.
        /// </summary>
        public void Init(Vector3 body_offset, Vector3 speed, bool changeSortingOrder = false)
        {
            body = transform.Find("noumenon");
            if (body == null)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).name != "shadow")
                    {
                        body = transform.GetChild(i);
                        break;
                    }
                }
            }
            if (body != null)
            {
                body.localPosition = new Vector3(body_offset.x, Mathf.Max(0f, body_offset.y), 0f);
            }
            velocity = new Vector3(speed.x, speed.z, 0f);
            height_speed = speed.y;
            isStop = false;
            stop_timer = 0f;
            if (renderers == null)
            {
                renderers = GetComponentsInChildren<Renderer>(true);
            }
            if (changeSortingOrder && !isSortingChanged)
            {
                isSortingChanged = true;
                foreach (Renderer r in renderers)
                {
                    r.sortingOrder += behind_sorting_offset;
                }
            }
            else if (!changeSortingOrder && isSortingChanged)
            {
                isSortingChanged = false;
                foreach (Renderer r in renderers)
                {
                    r.sortingOrder -= behind_sorting_offset;
                }
            }
        }

        public bool IsStop()
        {
            return isStop;
        }

        void Update()
        {
            if (isStop)
            {
                if (disappear_time > 0f)
                {
                    stop_timer += Time.deltaTime;
                    if (stop_timer >= disappear_time)
                    {
                        gameObject.SetActive(false);
                    }
                }
                return;
            }
            float dt = Time.deltaTime;
            transform.localPosition += velocity * dt;
            if (body == null)
            {
                isStop = true;
                return;
            }
            height_speed -= gravity * dt;
            Vector3 body_pos = body.localPosition;
            body_pos.y += height_speed * dt;
            if (body_pos.y <= 0f)
            {
                body_pos.y = 0f;
                if (-height_speed * bounce_factor > min_bounce_speed)
                {
                    height_speed = -height_speed * bounce_factor;
                    velocity *= bounce_factor;
                }
                else
                {
                    height_speed = 0f;
                    velocity = Vector3.zero;
                    isStop = true;
                }
            }
            body.localPosition = body_pos;
        }
    }
}
