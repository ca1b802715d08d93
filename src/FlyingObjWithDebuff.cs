/*
 * Runs the normal projectile setup, then gives the damage collider a debuff of the configured
 * type.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class FlyingObjWithDebuff : FlyingObj
    {
        public Debuff.DebuffType debuffType;

        protected override void Start()
        {
            base.Start();
            DamageInfo component = base.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // The second argument follows the collider's damage, so damage 20 gives 20/5+1 = 5. A
            // null result keeps the existing debuff_obj.
            Debuff.DebuffInfo debuffInfoByType = Debuff.DebuffInfo.GetDebuffInfoByType(this.debuffType, component.damage / 5 + 1, -1f, -1f);
            if (debuffInfoByType != null)
            {
                component.debuff_obj = debuffInfoByType;
            }
        }
    }
}
