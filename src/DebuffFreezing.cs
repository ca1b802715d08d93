/*
 * Chill debuff. init subtracts 0.3 from the creature's move speed factor and divides its animation
 * speed by 1.3, and debuffOver adds and multiplies them back. Each tick only applies the freezing
 * tint, without damage.
 */
using UnityEngine;

namespace Solvenex
{
    public class DebuffFreezing : Debuff
    {
        /// <summary>
        /// Guards the undo so the speed changes are reversed at most once per application;
        /// setCanReuse clears it.
        /// </summary>
        private bool isTriggerFreeze = false;
        float beFreezing_animSpeedSlow = 1.3f;
        float freezing_factor = 0.3f;

        void Awake()
        {
            debuff_type = DebuffType.Freezing;
        }

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }
        

        public override void setCanReuse()
        {
            base.setCanReuse();
            isTriggerFreeze = false;
        }


        protected override bool init()
        {
            bool result = base.init();
            if (!result)
                return false;

            if (!needInit && !needInit && creature != null)
            {
                // The speed factor is lowered by subtraction, not set: a factor of 1 becomes 0.7,
                // and the matching addition in debuffOver restores 1.
                isTriggerFreeze = true;

                //降低移动速度
                creature.moveSpeed_factor -= freezing_factor;

                {
                    //修改单位动画时间
                    creature.multiplyAnimSpeedFactor(1f / beFreezing_animSpeedSlow);
                }
            }

            //[[ 成就任务：Give Me A Coat（被冰冻一次）
            if (creature != null && creature.IsOwner && creature is Hero)
            {
                // Recorded on each successful init for a locally owned Hero.
                ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Give_Me_A_Coat, 1);
            }
            //————]] 结束 成就任务：Give Me A Coat
            return true;
            
        }

        public override void PreInit()
        {
            base.PreInit();
            
            // Only binds the creature; base.init looks it up again anyway.
            creature = transform.parent.parent.GetComponent<Creature>();
        }

        public override void debuffOver()
        {
            // Runs before base.debuffOver, which drops the creature reference.
            if (isTriggerFreeze && creature != null)
            {
                isTriggerFreeze = false;

                {
                    //修改单位动画时间
                    creature.multiplyAnimSpeedFactor(beFreezing_animSpeedSlow);
                }

                //恢复速度 移动速度倍率
                creature.moveSpeed_factor += freezing_factor;
            }
            base.debuffOver();
        }

        public override void takeEffect()
        {
            base.takeEffect();

            //[[ 开始被冻住的颜色
            if (creature != null && creature.IsAlive && creature.GetIsCanBeAttacked())
                ddSystem.beAttackedColorSys.ctrlBeAttackedColor(creature.transform, ddSystem.beAttackedColorSys.freezingColor, ddSystem.beAttackedColorSys.freezingColor_duration);
            //————]] 结束被冻住的颜色
        }
    }
}
