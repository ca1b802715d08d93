/*
 * Turns a Monster into an animal form for a while and wanders it around. On Start it reads the
 * owner's PhotonView id from the instantiation data and finds that Monster. It then disables the
 * monster's MonsterAI, registers itself with the monster and sets up the BecomeAnimalCtrl. Each
 * frame on the master client it alternates random idle and move phases, writing a direction into
 * the monster's moveHandler offsets. AnimalOver hands control back: it re-enables the AI on the
 * master client and returns a living monster to its idle animation.
 */
using System;
using UnityEngine;


namespace Solvenex
{
    public class MonsterAnimal : Entity
    {
        //拥有者
        private Monster monster;
        private MonsterAI monster_ai;
        //动画控制器
        private Animator animator;
        private BecomeAnimalCtrl animCtrl;

        //帧操作动作
        protected float idle_time;
        protected float move_time;
        /// <summary>
        /// Heading in radians, used as the angle for Cos and Sin when the offsets are built.
        /// </summary>
        protected float move_dir;

        protected override void Awake()
        {
            base.Awake();
            animCtrl = GetComponent<BecomeAnimalCtrl>();
            animator = GetComponent<Animator>();
        }

        protected override void Start()
        {
            base.Start();
            idle_time = UnityEngine.Random.Range(1.0f, 4.0f);
            move_time = UnityEngine.Random.Range(1.0f, 4.0f);
            // Range(0, 314) on ints yields 0–313, so the heading is 0 to 3.13 radians. For
            // example, 157 gives 1.57, which means cos ≈ 0 and sin ≈ 1, a move straight up.
            move_dir = UnityEngine.Random.Range(0, 314) / 100f;
            EntityToken setup_data = new EntityToken(photonView.instantiationData);

            // If the owner view isn't found, monster stays null and Update returns at once every
            // frame, so this object does nothing.
            PhotonView pv = PhotonView.Find(setup_data.sync_view_id);
            if (pv != null)
            {
                monster = pv.GetComponent<Monster>();
                monster_ai = monster.GetComponent<MonsterAI>();
                monster_ai.enabled = false;
                monster.SetMonsterAnimal(this);
                GetComponent<BecomeAnimalCtrl>().setup(monster);
                // The transformation length is jittered by ±20%; a duration of 5 becomes a value
                // in [4, 6].
                animCtrl.duration = UnityEngine.Random.Range(animCtrl.duration * 0.8f,
                animCtrl.duration * 1.2f);
                monster.GetComponent<Animator>().Play("idle", 0, 0);
            }
            else
            {
                Debug.LogError("can't find owner for " + setup_data.sync_view_id);
            }
        }

        protected override void Update()
        {
            if (monster == null)
            {
                return;
            }
            if (PhotonNetwork.isMasterClient)
            {
                UpdateMove();
            }
        }

        protected override void UpdateMove()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            AnimatorStateInfo stateInfo =
                animator.GetCurrentAnimatorStateInfo(0);
            // Phases run in order: idle_time counts down, then move_time, then both are re-rolled.
            // For example, idle 2 s and move 3 s means standing for 2 s, then walking for 3 s.
            if (idle_time > 0)
            {
                idle_time -= Time.deltaTime;
            }
            else if (move_time > 0)
            {
                move_time -= Time.deltaTime;
                //现在的操作是一个移动操作
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
                        stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
                {
                    monster.moveHandler.offset_x = animCtrl.animal_move_speed * Mathf.Cos(move_dir);
                    monster.moveHandler.offset_y = animCtrl.animal_move_speed * Mathf.Sin(move_dir);

                    //需要看看方向是否正确
                    if (monster.moveHandler.offset_x * monster.getDir() < 0)
                    {
                        monster.moveHandler.needTurn = true;
                    }
                }
            }
            else
            {
                //又不移动 就变有动画
                idle_time = UnityEngine.Random.Range(1.0f, 4.0f);
                move_time = UnityEngine.Random.Range(1.0f, 4.0f);
                move_dir = UnityEngine.Random.Range(0, 314) / 100f;
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    // Flipping the sign half the time extends the heading to -3.13..3.13, covering
                    // downward moves too.
                    move_dir *= -1;
                }
            }
        }

        private void AnimalOver()
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Start disables the AI on every client, but only the master client turns it back
                // on.
                monster_ai.enabled = true;
            }
            monster.AnimalOver();
            if (monster.IsAlive)
            {
                monster.GetComponent<Animator>().Play("idle", 0, 0);
            }
        }
    }
}
