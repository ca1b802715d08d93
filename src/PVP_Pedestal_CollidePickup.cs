/*
 * On start caches the sibling shadow under "noumenon/itemShadow" and the DDSystem; Update only
 * counts check_timer down from one second.
 */
using UnityEngine;

namespace Solvenex
{
    public class PVP_Pedestal_CollidePickup : MonoBehaviour
    {
        // 放在底座上的Item物品
        public GameObject item_sorting_obj;

        private Item item;

        private Transform item_shadow;

        DDSystem ddSystem;

        /// <summary>
        /// Seconds of delay before Update stops returning early.
        /// </summary>
        private float check_timer = 1f;

        private void Start()
        {
            //取出物体的shadow
            item_shadow = transform.parent.Find("noumenon/itemShadow");
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

        }

        void Update()
        {
            if (check_timer > 0)
            {
                check_timer -= Time.deltaTime;
                return;
            }
        }
    }
}
