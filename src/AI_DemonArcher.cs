/*
 * Archer enemy that alternates between a mobile Idle phase and a stationary AttackIdle phase, on a
 * timer kept in Update. Each switch plays a transition animation and replaces the clip used by the
 * "idle" animator state. move repositions only in Idle and only rests in AttackIdle, setting
 * monster.m_isCalculHardValue to true or false to match the phase. attack fires only in
 * AttackIdle.
 */
using System;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_DemonArcher : MonsterAI
    {
        //--------------------------------------
        private enum DemonArcherState
        {
            Idle,
            AttackIdle,
        }

        //--------------------------------------
        private DemonArcherState m_state = DemonArcherState.Idle;
        /// <summary>
        /// The first phase switch comes after 3 seconds of Idle.
        /// </summary>
        private float m_state_timer = 3.0f;
        private int m_tmpHardValueBase = 1;

        public AnimationClip atk_idle_clip;
        public AnimationClip idle_clip;

        private AnimatorOverrideController overrideController;

        //--------------------------------------
        protected override void Start()
        {
            base.Start();
            overrideController = new AnimatorOverrideController();
            attack_rate = 3.0f;
            m_tmpHardValueBase = monster.m_beAttackedHardValueBase;
        }

        //--------------------------------------
        protected override void Update()
        {
            base.Update();

            // The timer is only decremented while above zero, and the switch happens on a later
            // frame. For example, 0.01 minus a 0.016 frame gives -0.006, and the next Update
            // changes state and reloads the timer.
            if (m_state_timer > 0.0f)
            {
                m_state_timer -= Time.deltaTime;
            }
            else if (DemonArcherState.AttackIdle == m_state)
            {
                m_state = DemonArcherState.Idle;
                // Idle lasts 6–8 seconds and AttackIdle 4–6, so one full cycle takes 10–14
                // seconds.
                m_state_timer = UnityEngine.Random.Range(6.0f, 8.0f);

                monsterAnim.attack2();

                //--------------------------------------
                monsterAnim.ChangeStateClip("idle", idle_clip);
                Debug.LogWarning("CHANGE!!!-----ATTACK IDLE");
            }
            else
            {
                m_state = DemonArcherState.AttackIdle;
                m_state_timer = UnityEngine.Random.Range(4.0f, 6.0f);

                // Entering AttackIdle plays attack1 and swaps in atk_idle_clip. Leaving it plays
                // attack2 and restores idle_clip.
                monsterAnim.attack1();

                //--------------------------------------
                monsterAnim.ChangeStateClip("idle", atk_idle_clip);
                Debug.LogWarning("CHANGE!!!-----NORMAL IDLE");
            }
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15.0f);
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (DemonArcherState.Idle == m_state)
            {
                monster.m_isCalculHardValue = true;



                //--------------------------------------
                if (MonsterMoveType.PauseAndAttack == m_moveType)
                {
                    // Between 3 and 15 horizontal units it circles with 7.0 and 9.0. At 3 or less
                    // it backs off with 5.0. At 15 or more it circles with 5.0 and 5.0.
                    if (diff_x_abs > 3.0f && diff_x_abs < 15.0f)
                    {
                        beginMoveAroundTargetThreeWay(UnityEngine.Random.Range(1.0f, 2.0f), 7.0f, 9.0f);
                    }
                    else if (diff_x_abs <= 3.0f)
                    {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 2.0f), 5.0f, UnityEngine.Random.Range(0f, 0.1f));
                    }
                    else
                    {
                        beginMoveAroundTargetThreeWay(UnityEngine.Random.Range(1.0f, 2.0f), 5.0f, 5.0f);
                    }
                }

                //卡住時，會往後退
                if (monster.moveHandler.isBlock())
                {
                    beginBlockMove(3.0f);
                }
            }
            else if (DemonArcherState.AttackIdle == m_state)
            {
                monster.m_isCalculHardValue = false;

                // In AttackIdle every move call only rests for 2.0, so no movement pattern is
                // started until the phase ends.
                beginRest(2.0f);
            }
        }

        //--------------------------------------
        protected override void attack()
        {
            base.attack();

            if (DemonArcherState.AttackIdle == m_state)
            {
                // Shots need only diff_x_abs under 15 and diff_y_abs under 2; monster.AttackDis is
                // not checked.
                if (diff_x_abs < 15.0f && diff_y_abs < 2.0f && doAttack && monsterAnim.isCanAtk())
                {
                    doAttack = false;

                    turnToTarget();
                    monsterAnim.attack0();

                    // Range(0, 100) below 30 gives a 30% chance to retreat. Range(3, 8) with int
                    // bounds gives a distance of 3–7.
                    if (UnityEngine.Random.Range(0, 100) < 30)
                    {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 3.0f), UnityEngine.Random.Range(3, 8), 0.15f);
                    }
                    else
                    {
                        beginRest(UnityEngine.Random.Range(0.2f, 1.0f));
                    }
                }
            }
        }
    }
}
