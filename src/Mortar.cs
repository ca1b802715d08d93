/*
 * Sets the damage on a mortar's collider and plays its shoot animation toward a stored target. It
 * also removes any warning object when the mortar is destroyed.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Mortar : MonoBehaviour
    {
        public GameObject bomb_warning_prefab;
        [NonSerialized]
        public Vector3 attack_target;
        [NonSerialized]
        public GameObject bomb_warning_obj;
        private Animator animator;

        private void Start()
        {
            this.animator = base.GetComponent<Animator>();
        }

        /// <summary>
        /// Relies on Start having cached the animator. The damage collider is looked up on every
        /// shot, and hard_value is always 50.
        /// </summary>
        public void MortarShoot(int damage, Vector3 target)
        {
            DamageInfo component = base.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            component.damage = damage;
            component.hard_value = 50;
            this.attack_target = target;
            this.animator.Play("shoot");
        }

        /// <summary>
        /// Cleans up the warning object only if one has been assigned to bomb_warning_obj.
        /// </summary>
        private void OnDestroy()
        {
            if (this.bomb_warning_obj != null)
            {
                UnityEngine.Object.Destroy(this.bomb_warning_obj);
            }
        }
    }
}
