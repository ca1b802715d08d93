/*
 * Fades in a cover sprite that follows an owner transform and, every frame, feeds the screen
 * position of up to four player transforms into the sprite's material. Start hides the child
 * sprite and moves the object under the scene's system object. Update then tracks the owner,
 * raises alpha until it is full, and writes one shader vector per player. A call to ToOver
 * switches to fading out. Once alpha reaches zero, or as soon as the owner is gone, the object
 * destroys itself and isOver stops all further updates.
 */
using UnityEngine;
namespace Solvenex
{
    public class BlindCoverCtrl : MonoBehaviour
    {
        /// <summary>
        /// Player transforms whose screen positions are passed to the material; a null slot is sent
        /// as the off-screen marker (10, 10).
        /// </summary>
        [System.NonSerialized]
        public Transform owner;
        [System.NonSerialized]
        public Transform f_player;
        [System.NonSerialized]
        public Transform s_player;
        [System.NonSerialized]
        public Transform _3_player;
        [System.NonSerialized]
        public Transform _4_player;
        private SpriteRenderer sr;
        /// <summary>
        /// True from Start until the fade-in first reaches full alpha.
        /// </summary>
        private bool isBegin;
        /// <summary>
        /// Set once the object is being destroyed; Update returns at once after that.
        /// </summary>
        private bool isOver;
        /// <summary>
        /// Set by ToOver and cleared when the fade-out ends.
        /// </summary>
        private bool toOver;

        private void Start()
        {
            // The sprite lives on a child named noumenon; alpha starts at zero so the cover
            // appears through the fade-in in Update.
            sr = transform.Find("noumenon").GetComponent<SpriteRenderer>();
            var color = sr.color;
            color.a = 0f;
            sr.color = color;
            isOver = false;
            toOver = false;
            isBegin = true;
            // Reparenting is skipped when no object named system exists, leaving the cover under
            // whatever parent it was created with.
            var sys = GameObject.Find("system");
            if (sys != null)
            {
                transform.parent = sys.transform;
            }
        }

        private void Update()
        {
            if (isOver)
            {
                return;
            }
            // Losing the owner ends the cover at once, without a fade-out.
            if (owner != null)
            {
                transform.position = owner.transform.position;
            }
            else
            {
                isOver = true;
                Destroy(gameObject);
                return;
            }
            if (isBegin && !toOver)
            {
                var color = sr.color;
                // At 1.5 alpha per second the fade-in from zero takes about 0.67 s; for example,
                // alpha is 0.5 after a third of a second.
                color.a += Time.deltaTime * 1.5f;
                if (color.a >= 1f)
                {
                    color.a = 1f;
                    isBegin = false;
                }
                sr.color = color;
            }
            if (f_player != null)
            {
                var fp_world_pos = f_player.position;
                // Half a unit is added above the player's pivot before projecting. Dividing screen
                // pixels by the camera's pixel size gives 0..1 coordinates, e.g. pixel (960, 270)
                // on a 1920x1080 view becomes (0.5, 0.25).
                fp_world_pos.y += 0.5f;
                var fp_pos = (Vector2)Camera.main.WorldToScreenPoint(fp_world_pos);
                fp_pos.x /= Camera.main.pixelWidth;
                fp_pos.y /= Camera.main.pixelHeight;
                // Reading sr.material gives this renderer its own material instance, so the vector
                // does not reach other renderers sharing the original material.
                sr.material.SetVector("_FP_Pos", new Vector4(fp_pos.x, fp_pos.y, 0, 0));
            }
            else
            {
                // (10, 10) lies far outside the 0..1 range of on-screen points, marking the slot
                // as having no player.
                sr.material.SetVector("_FP_Pos", new Vector4(10f, 10f, 0, 0));
            }
            if (s_player != null)
            {
                var sp_world_pos = s_player.position;
                sp_world_pos.y += 0.5f;
                var sp_pos = (Vector2)Camera.main.WorldToScreenPoint(sp_world_pos);
                sp_pos.x /= Camera.main.pixelWidth;
                sp_pos.y /= Camera.main.pixelHeight;
                sr.material.SetVector("_SP_Pos", new Vector4(sp_pos.x, sp_pos.y, 0, 0));
            }
            else
            {
                sr.material.SetVector("_SP_Pos", new Vector4(10f, 10f, 0, 0));
            }
            if (_3_player != null)
            {
                var world_pos = _3_player.position;
                world_pos.y += 0.5f;
                var pos = (Vector2)Camera.main.WorldToScreenPoint(world_pos);
                pos.x /= Camera.main.pixelWidth;
                pos.y /= Camera.main.pixelHeight;
                sr.material.SetVector("_3P_Pos", new Vector4(pos.x, pos.y, 0, 0));
            }
            else
            {
                sr.material.SetVector("_3P_Pos", new Vector4(10f, 10f, 0, 0));
            }
            if (_4_player != null)
            {
                var world_pos = _4_player.position;
                world_pos.y += 0.5f;
                var pos = (Vector2)Camera.main.WorldToScreenPoint(world_pos);
                pos.x /= Camera.main.pixelWidth;
                pos.y /= Camera.main.pixelHeight;
                sr.material.SetVector("_4P_Pos", new Vector4(pos.x, pos.y, 0, 0));
            }
            else
            {
                sr.material.SetVector("_4P_Pos", new Vector4(10f, 10f, 0, 0));
            }

            // A fade out started during the fade in takes over from it; the fade in stops
            // changing alpha.
            if (toOver)
            {
                var color = sr.color;
                // The fade-out runs at the same rate as the fade-in, so from full alpha it takes
                // about 0.67 s before the object is destroyed.
                color.a -= Time.deltaTime * 1.5f;
                if (color.a <= 0)
                {
                    color.a = 0f;
                    toOver = false;
                    isOver = true;
                    Destroy(gameObject);
                }
                sr.color = color;
            }
        }

        /// <summary>
        /// Only starts the fade-out; the object stays until alpha reaches zero in Update.
        /// </summary>
        public void ToOver()
        {
            toOver = true;
        }

        /// <summary>
        /// SetFp and SetSp fill the first two player slots; passing null makes the slot report the
        /// off-screen marker on the next frame.
        /// </summary>
        public void SetFp(Transform fp)
        {
            f_player = fp;
        }

        public void SetSp(Transform sp)
        {
            s_player = sp;
        }
    }
}
