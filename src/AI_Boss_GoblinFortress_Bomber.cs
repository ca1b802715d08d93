/*
 * Moves a goblin back and forth on the master client. It walks to the bombs transform, plays
 * "pick", waits 1 s, then walks to the boss's x at its own starting height; on arrival it turns
 * around and heads for the bombs again. Whichever of boss or boss_newYear is set supplies the boss
 * Monster, and once that Monster dies the loop stops and the knocked-down animation plays 1 s
 * later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class AI_Boss_GoblinFortress_Bomber : MonoBehaviour
    {
        public AI_Boss_GoblinFortress boss;
        public AI_Boss_GoblinFortress_NewYear boss_newYear;
        public Transform bombs;
        private Vector2 to_pos;

        private bool isBossDied;
        private Monster boss_monster;

        private Entity m_ent;

        private Animator m_animator;
        private bool isToMoveBoss, isToPickBomb = true;

        void Start ()
        {
            // boss_newYear is read only when boss is null, so one of the two must be assigned.
            if (boss != null)
            {
                boss_monster = boss.GetComponent<Monster>();
            }
            else
            {
                boss_monster = boss_newYear.GetComponent<Monster>();
            }
            m_animator = GetComponent<Animator>();
            m_ent = GetComponent<Entity>();

            if (boss != null)
            {
                to_pos = boss.transform.position;
            }
            else
            {
                to_pos = boss_newYear.transform.position;
            }
            // The return point keeps the goblin's own starting height; only the x comes from the
            // boss.
            to_pos.y = transform.position.y;

            m_animator.CrossFade("move", 0.1f);
        }
	
        void Update ()
        {
            if (!PhotonNetwork.isMasterClient) return;
            if (!boss_monster.photonView.isActived) return;

            if (isBossDied) return;
            if (!boss_monster.IsAlive)
            {
                isBossDied = true;
                StartCoroutine(bossDieProcess());
                return;
            }

            if (isToPickBomb)
            {
                // Steps move at 1.5 units per second. Doubling y before normalizing tilts the step
                // toward vertical: an offset of (3, 2) becomes (3, 4), giving a step of (0.9, 1.2)
                // per second.
                Vector2 temp = bombs.position - transform.position;
                temp.y *= 2.0f;
                temp = temp.normalized * 1.5f * Time.deltaTime;

                Vector3 new_p = transform.position;
                new_p.x += temp.x;
                new_p.y += temp.y;
                transform.position = new_p;

                float D = MyMath.DistanceYHalf(bombs.position, transform.position);
                if (D < 1.0f)
                {
                    // isToMoveBoss is set only after a 1 s wait, so the goblin stands still while
                    // "pick" plays.
                    isToPickBomb = false;
                    m_animator.CrossFade("pick", 0.1f);
                    StartCoroutine(beginToMoveToBoss());
                }
            }

            if (isToMoveBoss)
            {
                Vector2 temp = to_pos - (Vector2)transform.position;
                temp.y *= 2.0f;
                temp = temp.normalized * 1.5f * Time.deltaTime;

                Vector3 new_p = transform.position;
                new_p.x += temp.x;
                new_p.y += temp.y;
                transform.position = new_p;

                float D = MyMath.DistanceYHalf(to_pos, transform.position);
                if (D < 0.2f)
                {
                    isToMoveBoss = false;
                    isToPickBomb = true;
                    m_animator.CrossFade("move", 0.1f);
                    m_ent.changeDir(1);
                }
            }
        }

        private IEnumerator beginToMoveToBoss()
        {
            yield return new WaitForSeconds(1.0f);
            // If the boss died during the wait, the goblin stays where it is.
            if (!isBossDied)
            {
                isToMoveBoss = true;
                m_animator.CrossFade("move_sp", 0.1f);
                m_ent.changeDir(-1);
            }
        }

        private IEnumerator bossDieProcess()
        {
            yield return new WaitForSeconds(1.0f);
            m_animator.CrossFade("beKnockedDown", 0.1f);
            m_animator.SetInteger("isDead", 2);
        }
    }
}
