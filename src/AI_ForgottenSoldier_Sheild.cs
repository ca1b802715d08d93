/*
 * Runs a shielded soldier that swaps itself for a network-spawned broken-shield object once its
 * accumulated hard value reaches a threshold, or when it dies. Both checks run only on the master
 * client. CreatureBeAttackedHardValue adds to the running total that Update compares each frame.
 * CreatureBeAttackedBefore decides, hit by hit, whether the body detector plays a shield-break
 * effect. Movement and attacks pick a new action only when idle and attack only inside range.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Sheild : AI_ForgottenSoldier_Basic
    {
        public GameObject shield_broken_prefab;
        BodyCollideDetector detector;
        /// <summary>
        /// Latch so the swap happens at most once, even if both Update checks pass.
        /// </summary>
        bool isShieldBroken = false;
        public int hardValue_forShield;
        int hardValue_total = 0;

        public AI_ForgottenSoldier_Sheild()
        {
        }

        protected override void Start()
        {
            base.Start();
            detector = GetComponentInChildren<BodyCollideDetector>();

            if (ddSystem.heros.Count > 1)
            {
                // With more than one hero the threshold grows by half and is truncated: 15 becomes
                // 22.
                this.hardValue_forShield = (int)(this.hardValue_forShield * 1.5f);
            }
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // Searches 8 units with no target and 18 once engaged.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 18);
            }
        }

        protected override void Update()
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Master client only: a dead soldier with no HP left also breaks its shield.
                if (!monster.IsAlive && monster.propertiesInspector.CurrentHp <= 0)
                {
                    this.ShieldBroken();
                }
            }

            base.Update();

            if (PhotonNetwork.isMasterClient)
            {
                if (hardValue_total >= hardValue_forShield)
                {
                    this.ShieldBroken();
                }
            }
        }

        private void ShieldBroken()
        {
            if (isShieldBroken)
            {
                return;
            }
            else
            {
                isShieldBroken = true;
            }

            this.hardValue_total = 0;

            // Spawned over the network at a fixed spot, then reparented and moved onto the
            // soldier. It is given the soldier's facing and played into its hit animation before
            // this monster destroys itself.
            GameObject shield = PhotonNetwork.Instantiate(shield_broken_prefab.name, new Vector3(50, 50, 0), Quaternion.identity, 0);
            shield.transform.parent = this.transform.parent;
            shield.transform.position = this.transform.position;
            shield.GetComponent<Animator>().CrossFade("beAttackedA", 0.1f);
            shield.GetComponent<Monster>().changeDir(this.monster.getDir());
            this.monster.DestorySelf();
        }

        protected override void move()
        {
            base.move();

            if (MyAI.MoveNothing == m_moveType)
            {
                int r = Random.Range(0, 10);

                if (r == 0)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (dist_2_target > 2)
                {
                    if (r < 6)
                    {
                        beginMoveToTargetYPrefered(4f, 5, 1.2f);
                    }
                    else
                    {
                        beginMoveToTargetThreeWay(6f, 2.5f);
                    }
                }
                else
                {
                    if (r < 4)
                    {
                        beginMoveAwayForTarget(Random.Range(1f, 2f), 4f, 0.2f);
                    }
                    else if (r < 8)
                    {
                        beginMoveToAround(Random.Range(0.5f, 2f), 4f, 3);
                    }
                    else
                    {
                        beginRest(Random.Range(0.5f, 1f));
                    }
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }
        }

        protected override void attack()
        {
            base.attack();

            if (doAttack &&
                dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.3f &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                // Even split between the two attack animations.
                int r = Random.Range(0, 10);

                if (r < 5)
                {
                    monsterAnim.attack0();
                }
                else
                {
                    monsterAnim.attack1();
                }

                beginRest(Random.Range(0.2f, 1f));
            }
        }

        void CreatureBeAttackedHardValue(int hard_value)
        {
            this.hardValue_total += hard_value;
        }

        void CreatureBeAttackedBefore(DamageInfo damageInfo)
        {
            // The hit side comes from the sign of back_dis, with values above -0.1 counted as
            // positive. Its product with the facing is positive when the two agree.
            int hit_dir = damageInfo.back_dis > -0.1f ? 1 : -1;
            bool isFrontSide = (hit_dir * monster.getDir()) > 0;

            // While attacking, or when hit from the agreeing side, no special effect is set;
            // otherwise the detector is told to play the shield-break effect.
            if (monsterAnim.isAttacking() || isFrontSide)
            {
                detector.special_beAtkEffect = string.Empty;
            }
            else
            {
                detector.special_beAtkEffect = "breakShield";
            }
        }
    }
}
