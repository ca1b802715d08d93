/*
 * Runs a worm that surfaces beside its target to strike, using a four-state machine advanced
 * inside attack. Move roams; BeforeAtk holds attack0 frozen near its end; Atk plays attack1;
 * AfterAtk loops back to BeforeAtk or returns to Move. Each animation switch is played locally and
 * sent to all clients through OnEventPlayAnimatorState, and freezes set the speed factor to 0.
 * While attack1 plays, Update clips every sprite under head at the viewport height of hide_sign
 * and locks the facing to atk_dir. On the owning client, a watchdog forces the worm back to Move
 * if it stays outside Move for over 20 seconds.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_Worm : MonsterAI
    {
        public  Transform head;
        public Transform hide_sign;

        private enum WormState
        {
            Move,
            BeforeAtk,
            Atk,
            AfterAtk,
        }

        private bool isDied = false;

        /// <summary>
        /// Counts seconds spent outside Move; move resets it to 0 on every call while the state is
        /// Move.
        /// </summary>
        private float check_move_state_timer = 0f;

        private float spawnSmallStone_timer = 0;

        /// <summary>
        /// The facing chosen when the worm surfaces for attack1; Update reapplies it every frame
        /// while attack1 plays.
        /// </summary>
        private int atk_dir;
        private WormState m_state;
        private float m_state_timer;
        protected override void Start()
        {
            base.Start();

            attack_rate = 5f;
            monster.MaxEstimatespeed = 20f;
        }
        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8f);
                // Losing the target also drops the worm back to Move, whatever stage of the attack
                // it was in.
                m_state = WormState.Move;
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20f);
            }
        }

        protected override void Update()
        {
            monster.IsSyncPosUsingLerp = false;

            // isDied makes the break effect spawn once, on the first frame the monster is seen
            // dead.
            if (isDied == false && monster.IsAlive == false)
            {
                //死亡
                isDied = true;

                BornWormBreak();
            }

            base.Update();

            AnimatorStateInfo cur_state = monsterAnim.cur_stateInfo;
            if (cur_state.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
            {
                // Converts hide_sign to viewport space and clips the sprites under head at its y,
                // a 0 to 1 screen fraction, on every frame attack1 plays.
                Vector3 plog = UnityEngine.Camera.main.WorldToViewportPoint(hide_sign.position);
                float target_y = plog.y;
                setClipY(head, target_y);

                monster.changeDir(atk_dir);
            }

            // The watchdog runs only on the owning client and only while alive. After 20 seconds
            // outside Move, it resets to Move with an attack cooldown of 1 to 2 seconds. It
            // restarts idle if idle is playing, or born if the animator is frozen; in any other
            // case it retries next frame.
            if (photonView.isActived && photonView.isMine)
            {
                if (monster.IsAlive)
                {
                    if (m_state != WormState.Move)
                    {
                        check_move_state_timer += Time.deltaTime;
                        if (check_move_state_timer > 20f)
                        {
                            if (monsterAnim.isNotInState("idle") == false)
                            {
                                m_state = WormState.Move;
                                doAttack = false;
                                attack_timer = UnityEngine.Random.Range(1.0f, 2.0f);
                                monster.changeAnimSpeedFactor(1);
                                monsterAnim.animator.Play("idle", 0, 0f);
                            }
                            else 
                            {
                                if (monsterAnim.animator.speed == 0)
                                {
                                    m_state = WormState.Move;
                                    doAttack = false;
                                    attack_timer = UnityEngine.Random.Range(1.0f, 2.0f);
                                    monster.changeAnimSpeedFactor(1);
                                    monsterAnim.animator.Play("born", 0, 0);
                                }
                            }

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Walks t and all its descendants depth-first, setting _Down_y on each SpriteRenderer's
        /// material; Unity's material property gives each renderer its own instance.
        /// </summary>
        void setClipY(Transform t, float y)
        {
            SpriteRenderer found = t.GetComponent<SpriteRenderer>();
            if (found != null)
            {
                found.material.SetFloat("_Down_y", y);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                setClipY(child, y);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_state == WormState.Move)
            {
                check_move_state_timer = 0;
                if (m_moveType == MonsterMoveType.None)
                {
                    if (dist_2_target > 4)
                    {
                        //靠近
                        beginMoveToAround(1f, UnityEngine.Random.Range(2f, 4f), 3f);
                    }
                    else
                    {
                        //超越
                        beginMoveAwayForTarget(1f, UnityEngine.Random.Range(4f, 6f), 0.15f);
                    }
                }
                // While the move animation plays, 1 or 2 small stones (integer Range 1 to 3) are
                // spawned at the worm's position every 0.2 to 0.5 seconds.
                if (monsterAnim.isNotInState("move") == false)
                {
                    spawnSmallStone_timer -= Time.deltaTime;
                    if (spawnSmallStone_timer < 0)
                    {
                        spawnSmallStone_timer = UnityEngine.Random.Range(0.2f, 0.5f);
                        monster.BornSmallStone(transform.localPosition, UnityEngine.Random.Range(1, 3), UnityEngine.Random.Range(1.0f, 2.5f));
                    }
                }
            }

        }

        protected override void attack()
        {
            base.attack();
            if (m_state == WormState.Move)
            {
                // Entering BeforeAtk stops movement, plays attack0 from its start here and on all
                // clients, and allows 1.5 seconds before surfacing.
                if (doAttack && dist_2_target < 5.0f)
                {
                    doAttack = false;
                    m_state = WormState.BeforeAtk;
                    m_state_timer = 1.5f;
                    m_moveType = MonsterMoveType.None;
                    monsterAnim.animator.Play("attack0", 0, 0f);
                    photonView.RPC("OnEventPlayAnimatorState", PhotonTargets.All,"attack0",0f);
                    monster.DoAttack("attack0", false);
                }
            }
            else if (m_state == WormState.BeforeAtk)
            {
                AnimatorStateInfo stateInfo = monsterAnim.cur_stateInfo;
                // Past 70% of attack0, the animation is frozen at 0.75; the speed check makes this
                // happen once per wind-up.
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0") && stateInfo.normalizedTime > 0.7f)
                {
                    if (monster.AnimatorSpeed != 0f)
                    {
                        monster.changeAnimSpeedFactor(0);
                        monsterAnim.animator.Play("attack0", 0, 0.75f);
                        photonView.RPC("OnEventPlayAnimatorState", PhotonTargets.All, "attack0", 0.75f);
                    }
                }
                m_state_timer -= Time.deltaTime;
                // When the timer runs out, the worm resumes animation, plays attack1 and jumps 1
                // to 2 units from the target, then fires 7 stones. It lands on one side 80% of the
                // time (draw 0 to 79 of 0 to 99) and on the other side 20% of the time.
                if (m_state_timer < 0)
                {
                    m_state = WormState.Atk;
                    monster.changeAnimSpeedFactor(1);
                    monsterAnim.animator.Play("attack1",0,0f);
                    photonView.RPC("OnEventPlayAnimatorState", PhotonTargets.All,"attack1",0f);

                    Vector3 pos = Vector3.zero;
                    if (UnityEngine.Random.Range(0, 100) < 80)
                    {
                        pos = MyAI.getAroundForTargetOneSide(attack_target, transform, UnityEngine.Random.Range(1.0f, 2f), 0.05f);
                    }
                    else
                    {
                        pos = MyAI.getAroundForTargetAnotherSide(attack_target, transform, UnityEngine.Random.Range(1.0f, 2f), 0.05f);
                    }
                    Vector3 localPos = transform.localPosition;
                    localPos.x = pos.x;
                    localPos.y = pos.y;
                    transform.localPosition = localPos;
                    turnToTarget();
                    // If turnToTarget left a pending turn, the stored direction is flipped so that
                    // atk_dir already matches the side the worm will face.
                    atk_dir = monster.getDir();
                    if (monster.moveHandler.needTurn)
                    {
                        atk_dir *= -1;
                    }
                    //发射毒物
                    monster.BornSmallStone(transform.localPosition, 7, 3f);
                }
            }
            else if (m_state == WormState.Atk)
            {
                AnimatorStateInfo stateInfo = monsterAnim.cur_stateInfo;
                // attack1 is frozen at 75% in the same way as attack0, and AfterAtk then waits 1
                // second.
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1") && stateInfo.normalizedTime > 0.75f)
                {
                    if (monster.AnimatorSpeed != 0f)
                    {
                        m_state_timer = 1f;
                        m_state = WormState.AfterAtk;
                        monster.changeAnimSpeedFactor(0);
                        monsterAnim.animator.Play("attack1", 0, 0.75f);
                        photonView.RPC("OnEventPlayAnimatorState", PhotonTargets.All, "attack1", 0.75f);
                    }
                }
            }
            else if (m_state == WormState.AfterAtk)
            {
                m_state_timer -= Time.deltaTime;
                if (m_state_timer < 0)
                {
                    // The worm reappears on the other side of the target. With 30% odds (draw 0 to
                    // 2 of 0 to 9) it plays born and returns to Move with a 1 to 2 second
                    // cooldown; otherwise it strikes again after 0.3 to 0.8 seconds.
                    Vector3 pos = MyAI.getAroundForTargetAnotherSide(attack_target, transform, UnityEngine.Random.Range(1.0f, 2f), 0.12f);
                    Vector3 localPos = transform.localPosition;
                    localPos.x = pos.x;
                    localPos.y = pos.y;
                    transform.localPosition = localPos;
                    turnToTarget();
                    if (UnityEngine.Random.Range(0, 10) < 3)
                    {
                        monster.changeAnimSpeedFactor(1);
                        monsterAnim.animator.Play("born");
                        photonView.RPC("OnEventPlayAnimatorState", PhotonTargets.All, "born", 0f);
                        attack_timer = UnityEngine.Random.Range(1.0f, 2.0f);
                        doAttack = false;
                        m_state = WormState.Move;
                    }
                    else
                    {
                        m_state_timer = UnityEngine.Random.Range(0.3f, 0.8f);
                        // BeforeAtk is re-entered with attack1 still frozen, so the attack0 freeze
                        // check does not match and the worm just waits out the timer before
                        // playing attack1 again.
                        m_state = WormState.BeforeAtk;
                    }
                }
            }
        }

        private void BornWormBreak()
        {
            if (monster != null && monster.IsAlive == false)
            {
                //只有死的时候才删除
                GameObject obj = ddSystem.effectsMgr.getEffectByName("worm_break");
                if (obj != null)
                {
                    Vector3 pos = transform.position;
                    // The break effect is placed 1.5 units ahead in the facing direction; nothing
                    // is placed if no effect is returned.
                    pos.x += monster.getDir() * 1.5f;
                    obj.transform.position = pos;
                }
            }
        }
        private void MsgAnimalRecover()
        {
            // Puts the state machine back into Move without touching animation or timers.
            m_state = WormState.Move;
        }

        [PunRPC]
        protected void OnEventPlayAnimatorState(string state, float normalized)
        {
            // Plays the named state on layer 0 from the given normalized time; attack sends it to
            // all clients, including this one.
            monsterAnim.animator.Play(state, 0, normalized);
        }
    }
}
