/*
 * Sets the owner's isEmergencyMedicalKit flag on pickup, and nothing here clears it again.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 医药箱
    /// 血量小于50%时，对身边的敌人与队友伤害奖励会增加额外15%
    /// </summary>
    public class EmergencyMedicalKit : PropTreasure
    {
        protected override void PickUp()
        {
            base.PickUp();

            props.owner.isEmergencyMedicalKit = true;
        }
    }
}
