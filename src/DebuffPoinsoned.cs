/*
 * Poison scales damage_value in init by game round and difficulty, and counts an achievement when
 * an owned hero is poisoned. Each takeEffect hits the creature for 2% of its maximum HP plus 1,
 * knocks it back and tints it. The debuff ends instead of dealing a hit that would reach a hero's
 * current HP, and also ends when the creature is gone or dead.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 玩家身上有三层中毒debuff时，属性数值改变
    /// 施加重置后要根据层数对角色属性进行更改
    /// </summary>
    public class DebuffPoinsoned : Debuff
    {

        void Awake()
        {
            debuff_type = DebuffType.Poisoned;
        }

        protected override void Start()
        {
            base.Start();
        }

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
            bool need_play_animation;
            need_play_animation = base.init();
            if (!need_play_animation)
            {
                return false;
            }

            // Rounds 2 to 4 keep damage_value unchanged.
            var game_round = ddSystem.gameDataMgr.GetGameRound();

            if (game_round == 1)
            {
                // 第一构造伤害-20%
                damage_value = Mathf.CeilToInt(damage_value * 0.8f);

            }
            else if (game_round >= 5)
            {
                // 五层伤害+10%
                if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
                {
                    // On Nightmare, a damage_value of 10 becomes 12; otherwise the multiplier is
                    // 1.1 and 10 becomes 11.
                    damage_value = Mathf.CeilToInt(damage_value * 1.2f);
                }
                else
                {
                    damage_value = Mathf.CeilToInt(damage_value * 1.1f);
                }
            }

            //施加中毒构造成就
            if (null != creature && creature.IsOwner && creature is Hero)
            {
                // Counted only when the poisoned creature is a Hero owned locally.
                ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Poisonous, 1);
            }
            return true;
        }

        // 每次受到角色最大生命值的2%+1伤害

        public override void takeEffect()
        {
            base.takeEffect();
            if (null != creature && creature.IsAlive)
            {
                DebufferTrigger();
                // Cast truncates; for example, a maxHp of 500 gives 10 + 1 = 11.
                int damage = (int)(creature.propertiesInspector.maxHp * 0.02f + 1);

                //在角色中mp不会小于零，所以上面debufferOver会调用失败
                //受到debuff伤害致死，取消该alert渠道
                if (creature is Hero && damage >= creature.propertiesInspector.CurrentHp)
                {
                    debuffOver();
                    return;
                }


                creature.BeAttackedByDebuff(damage, debuff_type, attacker);

                // creature is checked again after the hit before it is used.
                if (null != creature)
                {
                    creature.HardValueHandle(0, 0, new Vector3(-creature.getDir(), 0, 0), 0.2f, 10, 0.8f);
                }
                //创建的时候就检查是否存活，可能在执行协程的时候是否存活
                if (null != creature && creature.GetIsCanBeAttacked())
                {
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(
                            creature.transform, 
                            ddSystem.beAttackedColorSys.poinsonedColor, 
                            ddSystem.beAttackedColorSys.poinsonedColor_duration);
                }
            }
            else
            {
                // A missing or dead creature ends the debuff.
                debuffOver();

            }
        }

    }
}
