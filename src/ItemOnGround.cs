/*
 * Makes a ground item's "noumenon" child bob up and down. Each frame, while the view is active and
 * the item is neither dropping nor picked, a timer swings between 0 and one second and the child's
 * local y follows a sine arc above its starting height.
 */
using UnityEngine;

namespace Solvenex
{
    public class ItemOnGround : MonoBehaviour
    {
        private Item item;

        private DropEntity m_dropEnt;

        private Transform noumenon;
        private float timer;
        private float y_init;
        private PhotonView punEntity;
        private PhotonView ptView;

        private float interval = 1;
        private int dir = 1;

        /// <summary>
        /// Height of the bob in local units.
        /// </summary>
        private float y_diff = 0.1f;

        void Start ()
        {
            noumenon = transform.Find ("noumenon");
            timer = 0.0f;
            y_init = noumenon.transform.localPosition.y;

            m_dropEnt = GetComponent<DropEntity>();

            ptView = GetComponent<PhotonView>();

            item = GetComponent<Item>();


        }

        // Update is called once per frame
        void Update ()
        {
            // Bobbing pauses while the view is inactive, the drop entity is still dropping, or the
            // item has been picked; the child keeps its last offset.
            if(!ptView.isActived)
            {
                return;
            }
            if(m_dropEnt != null && m_dropEnt.IsDropping)
            {
                return;
            }

            if(item != null && item.isPickup)
            {
                return;
            }
                // The timer goes up to interval and then back down, so one full rise and fall
                // takes about two seconds.
                timer += Time.deltaTime * dir;

                if (timer > interval)
                {
                    dir = -1;
                }
                else if (timer < 0.0f)
                {
                    dir = 1;
                }

                // With timer between 0 and 1 the sine is between 0 and 1, so y goes from y_init up
                // to y_init + 0.1; at timer 0.5 it reaches the top.
                float y = y_init + y_diff * Mathf.Sin(timer / interval * Mathf.PI);

                Vector3 pos = noumenon.transform.localPosition;
                pos.y = y;
                noumenon.transform.localPosition = pos;
        }
    }
}
