/*
 * Boosts the owner's hits on healthy targets. PickUp subscribes to attack events, and onNotify
 * passes on only the attacks whose attacker name matches the owner. Trigger then scales the shared
 * AttackInfo's origin_damage in place and shows a claw effect on the target.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Dragon claw  龙爪
    /// 血量大于80%时，攻击额外造成50%伤害。
    /// </summary>
    public class DragonClaw : PropTreasure, Observer
    {
        /// <summary>
        /// This is a multiplier, not an added share: 1.5 gives the extra 50 percent.
        /// </summary>
        public float damage_percent = 1.5f;//加伤百分比
        public int trigger_hp_percent = 80;//80%

        protected override void PickUp()
        {
            base.PickUp();
            CharacterAttackSub.GetInstance().addObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:

                    if (props.owner == null)
                    {
                        return;
                    }
                    AttackInfo attackInfo = (AttackInfo)obEvent.obj;
                    if (attackInfo!=null && attackInfo.attacker != null && attackInfo.attacker.name == props.owner.name)
                        Trigger(attackInfo);
                    break;
            }
        }

        public void ClearSelfFromSub()
        { 
            CharacterAttackSub.GetInstance().removeObserver(this);
        }
        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        private void Trigger(AttackInfo attackInfo)
        {
            if (attackInfo.injurer !=null)
            {
                Creature creature = attackInfo.injurer.GetComponent<Creature>();
                if (creature !=null)
                {
                    // The HP is cast to float before dividing, so integer division cannot cut the
                    // share to zero. With 90 of 100 HP the share is 90, which beats 80, and 40
                    // damage becomes 60. At exactly 80 percent the boost does not trigger.
                    float precent =(float) creature.propertiesInspector.CurrentHp/creature.propertiesInspector.maxHp*100;
                    if (precent > trigger_hp_percent)
                    {
                        attackInfo.origin_damage = (int)(attackInfo.origin_damage * damage_percent);
                        if (props.owner.IsOwner) {
                            PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                        }

                        ShowEffect(creature);
                    }
                }
            }
        }


        private void ShowEffect(Creature creature)
        {
            
            GameObject effect = ddSystem.effectsMgr.getEffectByName("evilClaw"); 
           
            // Places the effect 0.15 behind the target's facing direction and 0.1 below its
            // origin.
            Vector3 fire_pos = Vector3.zero;
            fire_pos.x = creature.transform.position.x;
            fire_pos.x -= creature.getDir() * 0.15f;
            fire_pos.y = creature.transform.position.y;
            fire_pos.y -= 0.1f;
            effect.transform.position = fire_pos;
        }

    }
}
