/*
 * Heals the owner once at initialization by recover_percent of max HP and plays the supply effect
 * and pickup sound. It shows the number on every client but changes CurrentHp only on the owning
 * client. It then sets the object to be removed after one second.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 祈祷
    /// </summary>
    public class Skill_Pray : ExtraObjInNet
    {

        //恢复百分比
        public float recover_percent;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            if (owner_net != null)
            {
                Creature creature = owner_net.GetComponent<Creature>();
                // For example, maxHp 500 with recover_percent 0.2 gives 100; the cast drops any
                // fraction.
                int value = (int)(creature.propertiesInspector.maxHp * recover_percent);

                //播放特效
                GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                effect.transform.parent = creature.transform;
                effect.transform.localPosition = Vector3.zero;
                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);


                //恢复数字显示
                creature.DamageValueShow(value, false, Debuff.DebuffType.None);
                if (creature.IsOwner)
                {
                    creature.propertiesInspector.CurrentHp += value;
                }
            }
            destroy_timer = 1f;
        }

    }

}
