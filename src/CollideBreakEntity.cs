/*
 * Breaks breakable, non-creature entities whose rigidbody enters this trigger, using hard_value.
 * The direction is -1 when the entity is left of this object, otherwise 1. Colliders with no
 * rigidbody or no BreakableEntity are ignored, and a BombBarrel is set off before it breaks.
 */
using UnityEngine;

namespace Solvenex
{
    public class CollideBreakEntity : MonoBehaviour
    {
        public int hard_value = 2;


        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.attachedRigidbody == null)
            {
                return;
            }

            if (other.attachedRigidbody.GetComponent<BreakableEntity>() == null)
            {
                return;
            }

            int dir = 1;
            if (other.attachedRigidbody.transform.position.x < this.transform.position.x)
            {
                dir = -1;
            }
            BreakableEntity e = other.attachedRigidbody.GetComponent<BreakableEntity>();
            if (e.m_isCanBreaken && !e.m_isCreature)
            {
                // 炸弹箱子特殊处理。
                if (e.GetComponent<BombBarrel>() != null)
                {
                    e.GetComponent<BombBarrel>().Bomb();
                }

                e.Break(dir, hard_value);
            }
        }
    }
}
