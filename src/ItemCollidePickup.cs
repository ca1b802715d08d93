/*
 * Picks an item up as soon as the local player's live hero shadow touches it. After a 0.3 second
 * start delay and once the item is ready and not dropping, OnTriggerStay2D asks the hero to pick
 * the item up by its PhotonView id.
 */
using UnityEngine;

namespace Solvenex
{
    public class ItemCollidePickup : MonoBehaviour
    {
        private DropEntity m_dropEnt;
        private Item item;
        /// <summary>
        /// Counted in seconds from Time.deltaTime, unlike the frame count in
        /// ItemCollideConfirmPickup.
        /// </summary>
        private float i_timer = 0.3f;

        void Start()
        {
            if (null != transform.parent)
            {
                m_dropEnt = transform.parent.GetComponent<DropEntity>();
            }

            // The item is found through the Rigidbody2D this collider is attached to, not through
            // the parent.
            item = this.GetComponent<Collider2D>().attachedRigidbody.GetComponent<Item>();

        }

        // Update is called once per frame
        void Update()
        {
            i_timer -= Time.deltaTime;
        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (null == item)
                return;

            if (!item.IsReadyForEachClients_AlwaysTrueOnOthers)
                return;

            if (null != m_dropEnt && !m_dropEnt.photonView.isActived)
            {
                return;
            }

            if(null != m_dropEnt && m_dropEnt.IsDropping)
            {
                return;
            }

            if(i_timer > 0)
            {
                return;
            }

            // Hero lookup goes through the other collider's attached Rigidbody2D.
            if (!other.gameObject.CompareTag("hero_shadow") || other.attachedRigidbody == null)
                return;

            Hero hero = other.attachedRigidbody.GetComponent<Hero>();

            if(!hero.IsAlive)
                return;
            if(!hero.IsOwner)
                return;

            // Passes the item's view id, and the hero carries on with the networked pickup.
            hero.OwnerPickUp(item.GetComponent<PhotonView>().viewID);
        }
    }
}
