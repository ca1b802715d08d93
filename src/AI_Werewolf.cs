/*
 * Runs a werewolf with three strikes: a dash attack while running, a melee attack0 or attack1, and
 * a skill that later heals it. The cached DamageInfo has its attack_effect rewritten before each
 * strike, so the effect matches the last strike started. The skill sets canEatBlood, and
 * attackCollided grants 100 HP if the animator is still in the skill state, then clears the flag.
 * Target switching is suspended while running toward a target. While dashing, the dash direction
 * is recomputed and sent to the other clients.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_Werewolf : MonsterAI
    {
        private DamageInfo d_info;

        /// <summary>
        /// Set when the skill starts; attackCollided clears it after each heal, so one arming
        /// yields at most one heal.
        /// </summary>
        private bool canEatBlood = false;
        protected override void Start()
        {
            base.Start();
            skill_rate = 5f;
            d_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9f);
            }
            else if (m_moveType != MonsterMoveType.RunToTargetYPrefered)
            {
                Transform find_t = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 10f);
                if (find_t != null)
                {
                    attack_target = find_t;
                }
            }
            // 这一句有助于让狼奔跑得更久一些
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            // Replaces whatever base.discoverTarget set, so reset_target_time is 2 after each
            // discovery.
            reset_target_time = 2f;
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None)
            {
                // One draw of 0 to 9: 0 or 1 rests. Otherwise the first matching case wins: more
                // than 6 units away in x runs, a muzzy target is approached, under 1.2 units backs
                // off, a pending skill approaches, 2 to 7 moves three ways, and 8 or 9 moves away.
                int ranMovePera = UnityEngine.Random.Range(0, 10);
                if (ranMovePera < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1f));
                }
                else if (diff_x_abs > 6f)
                {
                    beginRunToTargetYPrefered(4f, 2.5f, 4);
                }
                else if (isTargetMuzzy)
                {
                    beginMoveToTargetYPrefered(2f, 8, 1.5f);
                }
                else if (dist_2_target < 1.2f)
                {
                    beginMoveAwayTargetXAwayYNear(UnityEngine.Random.Range(0.5f, 2f));
                }
                else
                {
                    if (doSkill)
                    {
                        beginMoveToTargetYPrefered(2f, 5, 1.5f);
                    }
                    else if (ranMovePera < 8)
                    {
                        beginMoveToTargetThreeWay(4f, 1.5f);
                    }
                    else
                    {
                        beginMoveAwayForTarget(2f, 7f, UnityEngine.Random.Range(-0.1f, 0.1f));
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
            // While the run animation plays, only the dash attack is possible: within 3.3 units
            // the wolf dashes and then rests 0.2 to 1 second, and the melee and skill checks are
            // skipped.
            if (monsterAnim.isRun())
            {
                if (dist_2_target < 3.3f)
                {
                    monsterAnim.dashAttack();
                    d_info.attack_effect = "beSlashed";
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
            }
            else
            {
                if (doAttack)
                {
                    // Melee reach is monster.AttackDis with a vertical gap under 0.2; attack0 and
                    // attack1 each have a 50% chance (draw 0 to 4 or 5 to 9), and half the time a
                    // short rest follows.
                    if (diff_y_abs < 0.2f && dist_2_target < monster.AttackDis)
                    {
                        if (monsterAnim.isCanAtk())
                        {
                            doAttack = false;
                            turnToTarget();
                            int ranAtkPera = UnityEngine.Random.Range(0, 10);
                            if (ranAtkPera < 5)
                            {
                                monsterAnim.attack0();
                            }
                            else
                            {
                                monsterAnim.attack1();
                            }
                            d_info.attack_effect = "beSlashed";
                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                beginRest(UnityEngine.Random.Range(0.3f, 1f));
                            }
                        }
                    }
                }
                if (doSkill)
                {
                    if (diff_y_abs < 0.2f && dist_2_target < monster.AttackDis)
                    {
                        if (monsterAnim.isCanSkill())
                        {
                            doSkill = false;
                            turnToTarget();
                            monsterAnim.skill();
                            // Arms the heal and switches the effect to blood_spread_effect for
                            // this strike.
                            canEatBlood = true;
                            d_info.attack_effect = "blood_spread_effect";
                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                beginRest(UnityEngine.Random.Range(0.3f, 1f));
                            }
                        }
                    }
                }
            }

            // While isDashFont is set, the dash direction is rebuilt on each call: x is the facing
            // sign and y is the target's vertical offset, so facing −1 with the target 0.4 higher
            // gives (−1, 0.4). Only the other clients receive it by RPC, since this client has
            // already set it.
            if (monster.isDashFont)
            {
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = attack_target.position.y - transform.position.y;
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
            }
        }

        private void attackCollided()
        {
            if (!monster.IsAlive)
            {
                return;
            }
            if (!canEatBlood)
            {
                return;
            }
            // Heals only while the animator is in the skill state; otherwise canEatBlood stays set
            // for a later call. A heal adds 100 to CurrentHp, attaches the supply effect at z
            // −0.2, shows the value and plays the pickup sound.
            if (!monsterAnim.isNotInState("skill"))
            {
                int val = 100;
                monster.propertiesInspector.CurrentHp += val;
                GameObject obj = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                obj.transform.parent = transform;
                obj.transform.localPosition = new Vector3(0, 0, -0.2f);
                monster.DamageValueShow(val, false, Debuff.DebuffType.None);
                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
                canEatBlood = false;
            }
        }
    }
}
