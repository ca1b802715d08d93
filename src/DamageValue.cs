/*
 * Displays one floating number over a target and is designed for reuse from a pool. Init stores
 * the offset, moves the parent to the target plus that offset, chooses an Animator state from
 * sign, critical flag, debuff and direction, and writes the text. Update keeps the parent
 * following the target each frame. DestroySelf keeps its name through [DoNotRename], so it can be
 * invoked by name; it parks the parent far away and sets isCanReuse so DamageValueMgr can hand the
 * object out again.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class DamageValue : MonoBehaviour
    {
        private string value_str = string.Empty;
        /// <summary>
        /// Kept so that Update can reapply the same offset as the target moves.
        /// </summary>
        Vector3 offset_pos;
        [System.NonSerialized]
        public Transform target;

        TextMesh textMesh;

        /// <summary>
        /// Parking spot for idle instances, moved there instead of destroyed.
        /// </summary>
        Vector3 far_pos = new Vector3(10000, 10000, 0);

        /// <summary>
        /// True means the pool may hand this object out. DamageValueMgr clears it and DestroySelf
        /// sets it again.
        /// </summary>
        [System.NonSerialized]
        public bool isCanReuse = true;

        void Awake()
        {
            textMesh = GetComponentInChildren<TextMesh>();
        }

        void Update()
        {
            if (null != target)
            {
                // The parent is moved rather than this object, because the component sits on a
                // child of the pooled root.
                transform.parent.position = target.position + offset_pos;
            }
        }

        /// <summary>
        /// A dir greater than 0 selects the right-hand animation variants, and 0 or less selects
        /// the left-hand ones.
        /// </summary>
        public class DamageValueInfo
        {
            public Vector3 offset;
            public Debuff.DebuffType debuffType = Debuff.DebuffType.None;
            public int dir = 0;
            public bool isCritial = false;
        }

        public void Init(int damage, Transform target, DamageValueInfo damageValueInfo)
        {
            if (target == null)
                return;

            this.target = target;
            Vector3 pos_cp = target.position + damageValueInfo.offset;
            offset_pos = damageValueInfo.offset;
            transform.parent.position = pos_cp; 

            Animator animator = GetComponent<Animator>();

            // Only positive values show as "+N". Zero and negative values take the damage branch.
            if (damage > 0)
            {
                if (damageValueInfo.dir > 0)
                {
                    animator.Play("display_add_right", 0,0);
                }
                else
                {
                    animator.Play("display_add_left", 0, 0);
                }
                value_str = "+" + damage.ToString();
            }
            else
            {
                if (damageValueInfo.debuffType == Debuff.DebuffType.None)
                {
                    // Range's upper bound is exclusive, so r is 0 or 1 and picks display_right_0
                    // or display_right_1. Only non-critical hits use it.
                    int r = Random.Range(0, 2);

                    if (damageValueInfo.isCritial)
                    {
                        if (damageValueInfo.dir > 0)
                        {
                            animator.Play("display_critical_right", 0, 0);
                        }
                        else
                        {
                            animator.Play("display_critical_left", 0, 0);
                        }
                    }
                    else
                    {
                        if (damageValueInfo.dir > 0)
                        {
                            animator.Play("display_right_" + r, 0, 0);
                        }
                        else
                        {
                            animator.Play("display_left_" + r, 0, 0);
                        }
                    }
                }
                else
                {
                    string dir = damageValueInfo.dir > 0? "right": "left";

                    switch (damageValueInfo.debuffType)
                    {
                        case Debuff.DebuffType.Burned:
                            animator.Play("display_fire_" + dir, 0, 0);
                            break;

                        case Debuff.DebuffType.Electrical:
                            animator.Play("display_lightning_" + dir, 0, 0);
                            break;

                        case Debuff.DebuffType.Freezing:
                            animator.Play("display_ice_" + dir, 0, 0);
                            break;

                        case Debuff.DebuffType.Poisoned:
                            animator.Play("display_poison_" + dir, 0, 0);
                            break;

                        case Debuff.DebuffType.Confused:
                            animator.Play("display_chain_" + dir, 0, 0);
                            break;

                        // Bleeding reuses the fire animation.
                        case Debuff.DebuffType.Bleeding:
                            animator.Play("display_fire_" + dir, 0, 0);
                            break;
                        // Debuff types without a dedicated animation fall back to variant 0 of the
                        // plain hit.
                        default:
                            if (damageValueInfo.dir > 0)
                            {
                                animator.Play("display_right_" + 0, 0, 0);
                            }
                            else
                            {
                                animator.Play("display_left_" + 0, 0, 0);
                            }
                            break;
                    }
                }

                // Negating gives a plain number: a damage of -25 displays as "25".
                value_str = (-damage).ToString();
            }

            textMesh.fontStyle = FontStyle.Normal;

            textMesh.text = value_str;

        }

        [DoNotRename]
        public void DestroySelf()
        {
            target = null;
            transform.parent.gameObject.transform.localPosition = far_pos;
            isCanReuse = true;
        }

    }
}
