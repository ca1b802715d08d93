/*
 * Flying quake attack that raises its damage by 20% once in Start. Every frame it sets
 * damage_width to the world-space height of its shadow child's BoxCollider2D.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_SoulQuake : FlyingObj
    {
        DamageInfo damageInfo;
        BoxCollider2D shadow_boxCollider;

        protected override void Start()
        {
            base.Start();
            damageInfo = noumenon.GetComponentInChildren<DamageInfo>();
            Transform shadow_trans = transform.Find("shadow");
            if (shadow_trans != null)
                shadow_boxCollider = shadow_trans.GetComponent<BoxCollider2D>();

            //trigger damage +20%
            damageInfo.damage += (int)(damageInfo.damage * 0.2f);
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            
            if (shadow_boxCollider != null)
                damageInfo.damage_width = shadow_boxCollider.bounds.size.y;
        }
    }
}
