/*
 * Drives a spider that poisons on contact and runs a networked wind-up when it gets close to its
 * target. Start attaches a Poisoned debuff to the child damage object and caches every child
 * SpriteRenderer. Once the target is within 5 units, attack sends OnEventBeginToExplode to all
 * clients. UpdateToExplode then tints the sprites each frame for up to 2 seconds, after which the
 * master client plays attack0 and the sprites fade during its first quarter. While the monster is
 * dead, UpdateDie recolours the sprites green and fades them out over the start of the die
 * animation.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_Spider_TumourVenom : AI_Spider
    {
        /// <summary>
        /// Set on every client by the OnEventBeginToExplode RPC and cleared when the wind-up ends;
        /// while it is true, attack will not send the RPC again.
        /// </summary>
        private bool isToExplode = false;
        private float toExplode_timer = 0;

        private SpriteRenderer[] sr;

        private int poison_damage = 3;

        protected override void Start()
        {
            base.Start();

            attack_rate = 1.5f;

            DamageInfo damageinfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Every hit from this damage object carries a Poisoned debuff built with
            // poison_damage, which is 3.
            Debuff.DebuffInfo info = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Poisoned, poison_damage, -1f, -1f);
            damageinfo.debuff_obj = info;

            sr = GetComponentsInChildren<SpriteRenderer>();
        }

        protected override void Update()
        {
            // The death fade only runs once the monster is no longer alive; UpdateToExplode runs
            // every frame and checks its own flags.
            if (monster.IsAlive == false)
            {
                UpdateDie();
            }

            UpdateToExplode();

            base.Update();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            // With no target the search radius is 7.5; once a target is held the search repeats
            // with radius 20, and attack_target takes whatever getNearestTransform returns within
            // that wider range.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 7.5f);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None)
            {
                beginMoveToTargetYPrefered(3f, 5, 0.8f);
            }
            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }

        }

        protected override void attack()
        {
            base.attack();
            if (doAttack && isToExplode == false)
            {
                if (dist_2_target < 5f)
                {
                    // PhotonTargets.All includes the sender, so the wind-up starts on this client
                    // as well as on the others; isToExplode stays true until the wind-up ends,
                    // which stops a repeat RPC every frame.
                    photonView.RPC("OnEventBeginToExplode", PhotonTargets.All);
                }
            }
        }

        [PunRPC]
        protected void OnEventBeginToExplode()
        {
            isToExplode = true;
            toExplode_timer = 0f;
        }

        private void UpdateToExplode()
        {
            if (isToExplode)
            {
                toExplode_timer += Time.deltaTime;
                // Sprites whose parent name contains "explode" keep their colour; the rest lose
                // 0.5 of green and blue per second, so a white sprite turns pure red over the
                // 2-second wind-up (2 × 0.5 = 1.0).
                for (int i = 0; i < sr.Length; i++)
                {
                    SpriteRenderer part = sr[i];
                    if (!part.transform.parent.name.Contains("explode"))
                    {
                        Color per_color = part.color;
                        per_color.g -= 0.5f * Time.deltaTime;
                        per_color.b -= 0.5f * Time.deltaTime;
                        part.color = per_color;
                    }
                }
                // The wind-up ends after 2 seconds, or earlier if the target comes within 0.8
                // units; every client clears the flag, but only the master client plays attack0.
                if (toExplode_timer > 2f || dist_2_target < 0.8f)
                {
                    isToExplode = false;
                    if (PhotonNetwork.isMasterClient)
                    {
                        monsterAnim.attack0();
                    }
                }
            }
            if (monsterAnim.isAttacking())
            {
                // During the first quarter of the attack animation, all sprites, including the
                // explode parts, lose red and blue (clamped at 0) and lose alpha at 2 per second.
                float normalVal = monsterAnim.cur_stateInfo.normalizedTime;
                if (normalVal < 0.25)
                {
                    for (int i = 0; i < sr.Length; i++)
                    {
                        SpriteRenderer part = sr[i];
                        Color per_color = part.color;
                        per_color.r -= 0.5f * Time.deltaTime;
                        if (per_color.r < 0)
                        {
                            per_color.r = 0;
                        }
                        per_color.b -= 0.5f * Time.deltaTime;
                        if (per_color.b < 0)
                        {
                            per_color.b = 0;
                        }
                        per_color.a -= 2f * Time.deltaTime;
                        part.color = per_color;
                    }
                }
            }
        }

        //退出
        private void UpdateDie()
        {
            // Runs only while the animator reports being in the die state.
            if (!monsterAnim.isNotInState("die"))
            {
                float normalVal = monsterAnim.cur_stateInfo.normalizedTime;
                if (sr == null)
                {
                    sr = GetComponentsInChildren<SpriteRenderer>();
                }
                // Alpha is 4 × (0.25 − normalizedTime): 1 at the start, 0.5 at 0.125, and clamped
                // to 0 from 0.25 until the loop stops at 0.3, which leaves the sprites transparent
                // green.
                if (normalVal < 0.3)
                {
                    for (int i = 0; i < sr.Length; i++)
                    {
                        SpriteRenderer part = sr[i];
                        Color per_color = Color.green;
                        per_color.a = 4f * (0.25f - normalVal);
                        if (per_color.a < 0)
                        {
                            per_color.a = 0;
                        }
                        part.color = per_color;
                    }
                }
            }
        }
    }
}
