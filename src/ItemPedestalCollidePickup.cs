/*
 * Keeps items on a pedestal placed and drawn correctly, and reports when the pedestal is empty. It
 * works on Item children of its parent: each gets a fixed local position, the shared item shadow
 * and an enlarged pickup collider. After a short start delay, Update follows picked items, shrinks
 * their collider back, moves to the next Item child and, once no item is left, writes the
 * pedestal's chest state to the profile one time.
 */
using UnityEngine;

namespace Solvenex
{
    public class ItemPedestalCollidePickup : MonoBehaviour
    {
        public GameObject item_sorting_obj;
        private Item item;
        private Transform item_shadow;
        private DDSystem ddSystem;
        private float check_timer = 0.5f;
        /// <summary>
        /// Starts true so that an empty pedestal at start is not reported; it turns false once an
        /// item has been placed.
        /// </summary>
        private bool isHadSave = true;

        void Start()
        {
            item = transform.parent.GetComponentInChildren<Item>();
            item_shadow = transform.parent.Find("noumenon/itemShadow");
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            if(item != null)
            {
                Vector3 local_pos = Vector3.zero;
                local_pos.y = 0.05f;
                local_pos.z = -0.1f;

                item.transform.localPosition = local_pos;
                item_shadow.gameObject.SetActive(true);
                // Enlarges the item's pickup box to 7.5 by 4.5 while it sits on the pedestal.
                item.transform.Find("shadow").GetComponent<BoxCollider2D>().size = new Vector2(7.5f, 4.5f);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Waits half a second after start before tracking the item.
            if(check_timer > 0f)
            {
                check_timer -= Time.deltaTime;
                return;
            }
            if(item != null)
            {
                if(item.isPickup == false)
                {
                    // An item on the pedestal sorts with the pedestal's sorting object; once
                    // picked, it sorts by its own object.
                    item.GetComponent<SortingObj>().sortingObject = item_sorting_obj;
                }
                else
                {
                    item.GetComponent<SortingObj>().sortingObject = item.gameObject;
                }
            }
            if(item == null || item.isPickup)
            {
                if(item != null && item.isPickup)
                {
                    // The picked item gets a 2 by 2 pickup box again.
                    item.transform.Find("shadow").GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
                }

                // Looks for another Item under the pedestal's parent to take the place of the
                // missing or picked one.
                item = transform.parent.GetComponentInChildren<Item>();
                item_shadow.gameObject.SetActive(false);

                if(item != null)
                {
                    isHadSave = false;

                    Vector3 local_pos = Vector3.zero;
                    local_pos.y = 0.05f;
                    local_pos.z = -0.1f;

                    item.transform.localPosition = local_pos;
                    item_shadow.gameObject.SetActive(true);
                    // Later items get a 7.2 by 5 box, a little different from the first item's
                    // size.
                    item.transform.Find("shadow").GetComponent<BoxCollider2D>().size = new Vector2(7.2f, 5f);
                }
                else if(isHadSave == false)
                {
                    isHadSave = true;
                    // Saves the chest state once per empty spell, keyed by the parent's name;
                    // isHadSave blocks a repeat until another item is placed.
                    ddSystem.profileMgr.profileHolder.SetCurStageChest(transform.parent.name, false);
                }
            }
        }
    }
}
