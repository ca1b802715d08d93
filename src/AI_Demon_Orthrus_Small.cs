/*
 * Controls a small melee monster bound to a tamer. It chases the nearest hero, bites when aligned,
 * and re-aims any forward dash each frame. When the tamer's animator reaches 'die', it plays its
 * skill animation once. turnBigOrthrus, on the master client, spawns Big_Orthrus_prefab at this
 * position and hands over the current target and facing.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class AI_Demon_Orthrus_Small : MonsterAI
    {
        public GameObject Big_Orthrus_prefab;

        public AI_Demon_Tamer tamer;

        /// <summary>
        /// Cached in Start only when tamer is assigned. If it stays null, the shape change never
        /// triggers.
        /// </summary>
        private MonsterAnim tamter_anim;

        /// <summary>
        /// A latch set in the first frame the tamer is in 'die'. skill() is called only in that
        /// same frame, never again.
        /// </summary>
        private bool isShapeChange;

        protected override void Start()
        {
            base.Start();
            if (null != tamer)
            {
                tamter_anim = tamer.GetComponent<MonsterAnim>();
            }
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9.0f); // 9.0 m
            }
            else
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform);
            }
        }

        protected override void move()
        {
            base.move();

            if (MonsterAI.MonsterMoveType.None == m_moveType)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);
                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (dist_2_target < 0.6f)
                {
                    // Backs away only when nearly touching (under 0.6); otherwise rolls 2–9 close
                    // in along Y.
                    beginMoveAwayTargetXAwayYNear(1.0f);
                }
                else
                {
                    beginMoveToTargetYPrefered(2, 5, 1.2f);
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

            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.2f &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();

                if (Random.Range(0, 10) < 5)
                {
                    beginRest(Random.Range(0.3f, 1.0f));
                }
            }

            if (!isShapeChange)
            {
                //如果驯兽师死亡，就开始执行死的状态
                if (null != tamter_anim && tamter_anim.isNotInState("die") == false)
                {
                    isShapeChange = true;
                }

                if (isShapeChange)
                {
                    monsterAnim.skill();
                }
            }
            
            //冲刺前进的话应该不断更新冲刺距离
            if (monster.isDashFont == true)
            {
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = (attack_target.position.y - this.transform.position.y);
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);

                // Stops the dash within 1.2 and 0.2 in Y, and sends the zero speed to the other
                // clients.
                if (dist_2_target < 1.2f && diff_y_abs < 0.2f)
                {
                    monster.dashFront_speed = 0.0f;
                    photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                }
            }
        }


        [DoNotRename]
        private void turnBigOrthrus()
        {
            if (!PhotonNetwork.isMasterClient){
                return;
            }
            
            Vector3 born_pos = this.transform.position;
            // Raised 0.05 above this monster. The position is set again after instantiation.
            born_pos.y += 0.05f;

            // PhotonNetwork.Instantiate looks the prefab up by name, so Big_Orthrus_prefab must
            // also be loadable under that name.
            GameObject go = PhotonNetwork.Instantiate(Big_Orthrus_prefab.name, born_pos, Quaternion.identity, 0);

            go.transform.position = born_pos;

            MonsterAI ai = go.GetComponent<MonsterAI>();
            // The new monster inherits this one's target and facing, so it carries on the fight
            // without searching again.
            ai.setAttackTarget(attack_target);

            Monster bigObj = go.GetComponent<Monster>();
            bigObj.changeDir(this.monster.getDir());
        }
    }
}
