/*
 * Bleeding debuff. Each base tick re-triggers the debuff on the creature and deals damage_value as
 * debuff damage, with a small knockback and the standard hit tint. A hit large enough to kill a
 * Hero ends the debuff instead.
 */
using UnityEngine;

namespace Solvenex
{
    public class DebuffBleeding : Debuff
    {
        /// <summary>
        /// Kept at zero or above by the property setter: assigning -3 stores 0.
        /// </summary>
        private int heavyBleedingCounter;

        public int HeavyBleedingCounter
        {
            get
            {
                return heavyBleedingCounter;
            }
            set
            {
                if (value <= 0)
                {
                    heavyBleedingCounter = 0;
                }
                else
                {
                    heavyBleedingCounter = value;
                }
            }
        }

        void Awake()
        {
            debuff_type = DebuffType.Bleeding;
        }

        protected override void Start()
        {
            base.Start();
            heavyBleedingCounter = 0;
        }

        protected override void Update()
        {
            base.Update();
            // Ends the debuff when its creature is dead and base.Update has not already cleared
            // the reference.
            if(creature != null)
            {
                if(!creature.IsAlive)
                {
                    debuffOver();
                }
            }
        }

        public override void setCanReuse()
        {
            base.setCanReuse();
        }

        protected override bool init()
        {
            return base.init();

        }

        public override void takeEffect()
        {
            base.takeEffect();

            if (creature != null && creature.IsAlive)
            {

                DebufferTrigger();//减益作用到creature身上

                // A debuff never lands the finishing blow on a Hero: damage 8 against 8 HP ends
                // the bleeding with no hit.
                if (creature is Hero && damage_value >= creature.propertiesInspector.CurrentHp)
                {
                    debuffOver();
                    return;
                }
                creature.BeAttackedByDebuff(damage_value, debuff_type, attacker);
                if (creature != null)
                    creature.HardValueHandle(0, 0.0f, new Vector3(-creature.getDir(), 0, 0), 0.2f, 10, 0.8f);

                //[[ 开始被击颜色
                if (creature != null && creature.GetIsCanBeAttacked())
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(creature.transform, ddSystem.beAttackedColorSys.beAttackedColor, ddSystem.beAttackedColorSys.beAttackedColor_duration);
                //————]] 结束被击颜色
            }
        }
        

        public override void debuffOver()
        {
            base.debuffOver();
        }
    }
}
