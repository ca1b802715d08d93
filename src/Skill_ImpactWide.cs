/*
 * Flying attack whose damage width tracks the height of its shadow collider. Start finds the
 * DamageInfo under noumenon and the BoxCollider2D on a child named shadow. Update copies that
 * collider's world-space bounds height into damage_width every frame, so scaling the shadow widens
 * the hit area.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_ImpactWide : FlyingObj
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
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            
            if (shadow_boxCollider != null)
            {
                // Uses world bounds, so the value includes any transform scaling.
                damageInfo.damage_width = shadow_boxCollider.bounds.size.y;
            }
        }
    }
}
