/*
 * Burning debuff. It re-triggers on each tick and deals damage_value with knockback and a burn
 * tint, and it never lands a Hero's finishing blow. Its init also scales the damage by game round
 * and records an achievement for a locally owned Hero.
 */
using UnityEngine;

namespace Solvenex
{
    public class DebuffBurned : Debuff
    {

        void Awake()
        {
            debuff_type = DebuffType.Burned;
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

        public override void debuffOver()
        {
            base.debuffOver();
        }

        protected override bool init()
        {
            bool result = base.init();
            if(!result)
            {
                return false;
            }

            //依照回合数对减益效果属性进行调整------------------------------
            int curRound = ddSystem.gameDataMgr.GetGameRound();
            // Scaled after base.init, so debuffInfo keeps the unscaled amount. Damage 7 becomes 6
            // in round 1 (ceil of 5.6), 8 from round 5 (ceil of 7.7), or 9 on Nightmare (ceil of
            // 8.4); rounds 2 to 4 keep 7.
            if (curRound == 1)
            {
                damage_value = Mathf.CeilToInt(damage_value*0.8f);
            }
            else if( curRound >= 5)
            {
                if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
                {
                    damage_value = Mathf.CeilToInt(damage_value * 1.2f);
                }
                else
                {
                    damage_value = Mathf.CeilToInt(damage_value * 1.1f);
                }
            }
            
            //-----------------------------------------------------------



            //[[ 成就任务：Too Darn Hot（被点燃一次）
            if (creature != null && creature.IsOwner && creature is Hero)
            {
                // Recorded on each successful init for a locally owned Hero, including reuses.
                ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Too_Darn_Hot, 1);
            }
            //————]] 结束 成就任务：Too Darn Hot
            return true;
        }

        public override void takeEffect()
        {
            base.takeEffect();

            if (creature != null && creature.IsAlive)
            {

                DebufferTrigger();//减益作用到creature身上

                // Ends the burn rather than dealing a Hero's last hit, the same guard as bleeding.
                if(creature is Hero && damage_value >= creature.propertiesInspector.CurrentHp)
                {
                    debuffOver();
                    return;
                }
                creature.BeAttackedByDebuff(damage_value, debuff_type, attacker);
                if (creature != null)
                    creature.HardValueHandle(0, 0.0f, new Vector3(-creature.getDir(), 0, 0), 0.2f, 10, 0.8f);

                //[[ 开始被击颜色
                if (creature != null && creature.GetIsCanBeAttacked())
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(creature.transform, ddSystem.beAttackedColorSys.burnedColor, ddSystem.beAttackedColorSys.burnedColor_duration);
                //————]] 结束被击颜色
            }
        }
    }
}
