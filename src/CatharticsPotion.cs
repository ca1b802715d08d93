/*
 * While the potion lasts, the owner cannot run and is slowed by speedReduction, unless a seeded
 * roll lets them resist. Each tick plays a hit animation, drops an effect behind the owner after a
 * short delay, and picks the next tick interval from a synced seed. Update keeps retrying the
 * owner's run lock until it succeeds. StopEffect releases the lock only if it was held, then
 * restores speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solvenex;

namespace Solvenex
{
    public class CatharticsPotion : Potion
    {
        public float speedReduction = 0.2f;//移动速度减少值

        private bool isLockIsCanRun;
        private bool isTakeEffect;          //是否触发效果

        protected override void Start()
        {
            base.Start();
        }

        #region DrinkPotion
        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
            Random.State state = Random.state;
            Random.InitState(seed);
            int rand_1 = Random.Range(0, 100);
            Random.state = state;

            if (rand_1 < owner.badPotionResistPercent)
            {
                ShowResistDrinkTips();
            }
            else
            {
                base.DrinkPotion(seed);

                owner.IsCanRun = false;
                owner.moveSpeed_factor -= speedReduction;
                // LockIsCanRun can fail, so its result is kept: Update uses it to retry, and
                // StopEffect uses it to decide whether to unlock.
                isLockIsCanRun = owner.LockIsCanRun();
                isTakeEffect = true;
            }
        }
        #endregion

        #region TakeEffect
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            Random.State state = Random.state;

            // Seeding from Sync_Seed makes every client draw the same interval (0.8 to 1.8
            // seconds) and the same next seed, which replaces Sync_Seed for the following tick.
            Random.InitState(Sync_Seed);
            float oldVal = Random.Range(0.8f, 1.8f);
            Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);

            Random.state = state;
            takeEffect_interval = oldVal;

            owner.GetComponent<HeroAnim>().beAttacked(1);

            ShowEffect();

            if (owner != null && owner.IsOwner)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Answer_the_Call_of_Nature);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (isTakeEffect && !isLockIsCanRun)
            {
                owner.IsCanRun = false;
                isLockIsCanRun = owner.LockIsCanRun();
            }
        }

        protected override void StopEffect()
        {
            if (!IsUsing) return;
            base.StopEffect();
            if (isLockIsCanRun)
            {
                owner.UnLockIsCanRun();
                owner.IsCanRun = true;
            }
            // Marking the lock as held stops Update from locking again after the effect ends,
            // because isTakeEffect stays true.
            isLockIsCanRun = true;
            owner.moveSpeed_factor += speedReduction;
        }
        #endregion

        #region CastShit
        protected override void ShowEffect()
        {
            if (effectName.Equals(System.String.Empty)) return;
            StartCoroutine(castShit());
        }

        private IEnumerator castShit()
        {
            yield return new WaitForSeconds(0.2f);
            GameObject effect = ddSystem.effectsMgr.getEffectByName(effectName);
            effect.transform.parent = ddSystem.stageCtrl.cur_stage.effect_layer;
            Vector3 pos = owner.transform.position;
            // The effect is placed 0.45 units behind the owner's facing. With a getDir() of 1 it
            // shifts 0.45 to the left, with -1 to the right, and in both cases 0.05 up.
            pos.x -= 0.45f * owner.getDir();
            pos.y += 0.05f;
            effect.transform.position = pos;
            effect.GetComponent<Entity>().changeDir(owner.getDir());
        }
        #endregion
    }
}
