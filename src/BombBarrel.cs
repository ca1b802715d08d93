/*
 * Sets up an exploding barrel and the trigger that sets it off as it falls. BombBarrel writes its
 * damage into a child DamageInfo and exposes the bomb animation plus a check for whether the drop
 * animation is playing. BombBarrelDropCollider sits on a child object and runs a chain of filters
 * on each entering collider; when all of them pass, it starts the bomb animation and breaks the
 * parent BreakableEntity away from the other body.
 */
using UnityEngine;

namespace Solvenex{

    public class BombBarrel : MonoBehaviour
    {
        Animator animator;

        public int bombDamge = 50;
        // Use this for initialization
        void Start()
        {
            animator = GetComponent<Animator>();


            // Assumes a child DamageInfo exists; its damage comes from bombDamge and its hard
            // value is fixed at 50.
            DamageInfo dInfo = GetComponentInChildren<DamageInfo>();
            dInfo.damage = bombDamge;
            dInfo.hard_value = 50;
        }



        public void Bomb()
        {
            animator.CrossFade("bomb", 0.03f);
        }

        public bool IsDroping()
        {
            // Compares full path hashes of layer 0, so this is true only while the current state
            // is exactly barrel_drop on the base layer, not during a transition into it.
            return animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.barrel_drop");
        }
    }


    public class BombBarrelDropCollider : MonoBehaviour
    {
        private BombBarrel bombBarrel;
        private BreakableEntity breakableEntity;

        void Start()
        {

            // Both components are read from the parent, so this collider must be a direct child of
            // the barrel.
            bombBarrel = transform.parent.GetComponent<BombBarrel>();
            breakableEntity = transform.parent.GetComponent<BreakableEntity>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {

            if (other.attachedRigidbody == null)
            {
                return;
            }

            if (other.attachedRigidbody.GetComponent<Entity>() == null)
            {
                return;
            }

            if (!bombBarrel.IsDroping())
            {
                return;
            }
            var shadowTsf = other.attachedRigidbody.transform.Find("shadow");
            if (shadowTsf == null || !shadowTsf.CompareTag("move_collider"))
            {
                return;
            }

            // Only colliders whose name contains noumenon count, so other colliders on the same
            // body cannot set the barrel off.
            if (!other.name.Contains("noumenon"))
            {
                return;
            }
            // Local height is checked so a barrel still higher than 4 units above its parent
            // cannot explode.
            if (transform.localPosition.y > 4)
            {
                return;
            }
            var otherTsf = other.attachedRigidbody.transform;
            if (IsAttacked(otherTsf, 0.3f))
            {
                bombBarrel.Bomb();
                // The barrel is broken away from the other body: -1 when the other body is to the
                // right, 1 otherwise.
                breakableEntity.Break(otherTsf.position.x > transform.position.x ? -1 : 1, 100);
            }
        }

        /// <summary>
        /// Tests whether two vertical bands overlap: the barrel's centre plus or minus half its
        /// BodySize.z, and the other body's y plus or minus half the attack width. With the barrel
        /// at y 0 and BodySize.z 1 the band is -0.5 to 0.5; another body at 0.6 covers 0.45 to 0.75
        /// and overlaps, but one at 0.7 covers 0.55 to 0.85 and does not.
        /// </summary>
        bool IsAttacked(Transform other, float attackWidth)
        {
            float y1 = breakableEntity.transform.position.y;
            float height1 = breakableEntity.BodySize.z / 2f;
            float y2 = other.position.y;

            if (y1 + height1 < y2 - attackWidth / 2f || y1 - height1 > y2 + attackWidth / 2f)
            {
                return false;
            }
            return true;
        }

    }
}
