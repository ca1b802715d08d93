/*
 * Chooses which ground item a hero is focused on, so that a confirm action can pick it up. It sits
 * on a child of the item; while a hero's shadow trigger stays inside, it checks the item is ready,
 * not dropping, past its start delay and not picked, then sets or replaces hero.FocusItemOnGround,
 * where a higher PickUpOrder wins. Leaving the trigger clears the focus when it points at this
 * item, and Item.Discard restarts the delay through resetTimer.
 */
using UnityEngine;

namespace Solvenex
{
    public class ItemCollideConfirmPickup : MonoBehaviour
    {
        private DropEntity m_dropEnt;
        private Item item;

        /// <summary>
        /// Counted in frames, not seconds, and allowed to go below zero; 30 is about half a second
        /// at 60 fps.
        /// </summary>
        private float i_frame = 30;

        void Start()
        {
            // Both the item and its drop entity are looked up on the parent object.
            item = transform.parent.GetComponent<Item>();
            if (null != transform.parent)
            {
                m_dropEnt = transform.parent.GetComponent<DropEntity>();
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            i_frame--;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            

        }

        /// <summary>
        /// Only the owning client's live, non-talking hero can take focus. With a Coin (0) focused,
        /// an Equip (5) replaces it; an item of equal rank does not.
        /// </summary>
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

            if (null != m_dropEnt && m_dropEnt.IsDropping)
            {
                return;
            }

            if(i_frame > 0)
            {
                return;
            }

            // 已经被拾取了
            if(item.isPickup)
                return;

            // check is hero
            if (!other.gameObject.CompareTag("hero_shadow"))
                return;

            // The hero is found through the shadow's parent, which must carry a Rigidbody2D and a
            // Hero.
            Rigidbody2D rigidbody = other.transform.parent.GetComponent<Rigidbody2D>();
            if (rigidbody == null)
                return;
            Hero hero = rigidbody.GetComponent<Hero>();
            if (hero == null)
                return;

            if (!hero.IsAlive)
                return;

            if (!hero.IsOwner)
                return;

            if (hero.m_isTalking)
                return;

            if (hero.FocusItemOnGround == null)
            {
                hero.FocusItemOnGround = this.item;
            }
            else
            {
                if (this.item.PickUpOrder > hero.FocusItemOnGround.PickUpOrder)
                {
                    hero.FocusItemOnGround = this.item;
                }
            }
            
        }

        /// <summary>
        /// Skips the alive and talking checks, so a hero who died or started talking inside the
        /// trigger still loses the focus on exit.
        /// </summary>
        void OnTriggerExit2D(Collider2D other)
        {
            
            if (null != m_dropEnt && !this.m_dropEnt.photonView.isActived)
            {
                return;
            }

            if (null != m_dropEnt && m_dropEnt.IsDropping)
            {
                return;
            }
            // check is hero
            if (!other.gameObject.CompareTag("hero_shadow"))
                return;

            Rigidbody2D rigidbody = other.transform.parent.GetComponent<Rigidbody2D>();
            if (rigidbody == null)
                return;
            Hero hero = rigidbody.GetComponent<Hero>();
            if (hero == null)
                return;

            if (!hero.IsOwner)
                return;

            // Focus held by another item is left alone, so leaving one item does not steal focus
            // from a nearer one.
            if (hero.FocusItemOnGround == null || hero.FocusItemOnGround == this.item)
            {
                hero.FocusItemOnGround = null;
            }
        }

        public void resetTimer()
        {
            this.i_frame = 30;
        }

        public float getI_timer()
        {
            return this.i_frame;
        }
    }
}
