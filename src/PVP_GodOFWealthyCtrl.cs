/*
 * A wandering entity that drops coins for a limited time and then vanishes. On the master client,
 * Update counts down duration, moves in random idle and move phases through Move, and drops coins
 * through BornCoin. Wall triggers pick a new direction pointing away from the wall. When duration
 * runs out the master sends RpcDisappear to all clients, and each one plays the summon effect and
 * destroys the object after 0.4 s. isOver stops all updating, including the base Entity update,
 * once disappearing starts.
 */
using System.Collections.Generic;
using Solvenex;
using UnityEngine;

namespace Solvenex
{
    public class PVP_GodOFWealthyCtrl : Entity
    {
        float timer;
        bool isOver;

        public float speed = 2;
        [System.NonSerialized]
        public float duration = 5;//当前持续时间

        float notFound_idle_time = 0;//空闲时间
        float notFound_move_time = 0;//移动时间
        /// <summary>
        /// Heading angle in radians. Its size is 0..3.13 (Range(0,314)/100) with a random sign, so
        /// it covers about -π..π, where 0 is right and ±1.57 is up or down.
        /// </summary>
        float notFound_move_dir = 0;

        /// <summary>
        /// Seconds spent touching a wall since the last direction change.
        /// </summary>
        float stayWallTime = 0;

        /// <summary>
        /// The first coin drop comes 1 s after spawning.
        /// </summary>
        float born_coin_timer = 1;

        protected override void Start()
        {
            base.Start();
            // Later movement and coin positions use localPosition, relative to this props layer.
            transform.parent = ddSystem.stageCtrl.cur_stage.props_layer;
            GameObject eff = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 eff_pos = transform.position;
            eff_pos.y -= 0.1f;
            eff.transform.position = eff_pos;
            // The integer overloads give an idle time of 0 or 1 s and a move time of 1, 2 or 3 s.
            notFound_idle_time = Random.Range(0, 2);
            notFound_move_time = Random.Range(1, 4);
            notFound_move_dir = Random.Range(0, 314) / 100.0f;
            if (Random.Range(0, 2) == 0)
            {
                notFound_move_dir *= -1;
            }

            MaxEstimatespeed = 7f;


        }

        protected override void Update()
        {
            if (isOver)
                return;
            base.Update();

            if (!PhotonNetwork.isMasterClient)
                return;
            duration -= Time.deltaTime;
            if(duration <= 0)
            {
                // RpcDisappear runs Disappear on every client, which sets isOver there.
                photonView.RPC("RpcDisappear", PhotonTargets.All);
            }
            Move();

            BornCoin();

        }

        void BornCoin()
        {
            born_coin_timer -= Time.deltaTime;
            if (born_coin_timer <= 0)
            {
                // The next drop comes after a random 1 to 2 s, with 1 or 2 coins, since the
                // integer Range excludes 3.
                born_coin_timer = Random.Range(1f, 2f);
                int coin_num = Random.Range(1, 3);
                for (int i = 0; i < coin_num; i++)
                {
                    ddSystem.itemDropSys.coin_dropSys.GetCoin(transform.localPosition);
                }
            }

        }

        public void Disappear()
        {
            isOver = true;
            GameObject eff = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 eff_pos = transform.position;
            eff_pos.y -= 0.1f;
            eff.transform.position = eff_pos;
            StartCoroutine(DeleteDelay());
        }

        System.Collections.IEnumerator DeleteDelay()
        {
            yield return new WaitForSeconds(0.4f);
            DestorySelf();
        }

        /// <summary>
        /// Counts down the idle phase first, then moves for the move phase, and rerolls both phases
        /// and the heading when both have run out. Example: heading 2.0 at speed 2 moves about
        /// (-0.83, 1.82) per second and faces left.
        /// </summary>
        void Move()
        {
            if(notFound_idle_time > 0)
            {
                notFound_idle_time -= Time.deltaTime;
            }
            else if(notFound_move_time > 0)
            {
                notFound_move_time -= Time.deltaTime;
   

                Vector3 new_pos = transform.localPosition;
                new_pos.x += speed * Mathf.Cos(notFound_move_dir) * Time.deltaTime;
                new_pos.y += speed * Mathf.Sin(notFound_move_dir) * Time.deltaTime;
                transform.localPosition = new_pos;

                // Facing follows the horizontal part of the heading: |angle| > 1.57 means moving
                // left.
                if(notFound_move_dir > 1.57 || notFound_move_dir < -1.57)
                {
                    if(getDir() > 0)
                    {
                        changeDir(-getDir());
                    }
                }
                else
                {
                    if(getDir() < 0)
                    {
                        changeDir(-getDir());
                    }
                }
            }
            else
            {
                notFound_idle_time = Random.Range(0, 2);
                notFound_move_time = Random.Range(1, 4);
                notFound_move_dir = Random.Range(0, 314) / 100.0f;
                if (Random.Range(0, 2) == 0)
                {
                    notFound_move_dir *= -1;
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // The new heading depends on the quadrant around the wall's bounds center. In the
            // upper half, a position nearer the top edge than the side edge gives an upward angle
            // (0..3.13), and a lower-half position nearer the bottom edge gives a downward one.
            // Otherwise the heading is turned toward the side, within ±1.57 on the right or beyond
            // ±1.57 on the left.
            if (other.CompareTag("wall"))
            {
                stayWallTime = 0;

                Vector2 center = other.bounds.center;
                Vector2 min = other.bounds.min;
                Vector2 max = other.bounds.max;
                Vector2 pos = transform.localPosition;
                if (pos.x >= center.x && pos.y > center.y)
                {
                    if (Mathf.Abs(pos.x - max.x) > Mathf.Abs(pos.y - max.y))
                    {
                        notFound_move_dir = Random.Range(0, 314) / 100.0f;
                    }
                    else
                    {
                        notFound_move_dir = Random.Range(0, 157) / 100.0f;
                        if (Random.Range(0, 2) == 0)
                        {
                            notFound_move_dir *= -1;
                        }
                    }

                }
                else if (pos.x >= center.x && pos.y <= center.y)
                {
                    if (Mathf.Abs(pos.x - max.x) > Mathf.Abs(pos.y - min.y))
                    {
                        notFound_move_dir = Random.Range(0, 314) / 100.0f;
                        notFound_move_dir *= -1;
                    }
                    else
                    {
                        notFound_move_dir = Random.Range(0, 157) / 100.0f;
                        if (Random.Range(0, 2) == 0)
                        {
                            notFound_move_dir *= -1;
                        }
                    }

                }
                else if (pos.x < center.x && pos.y > center.y)
                {
                    if (Mathf.Abs(pos.x - min.x) > Mathf.Abs(pos.y - max.y))
                    {
                        notFound_move_dir = Random.Range(0, 314) / 100.0f;
                    }
                    else
                    {
                        notFound_move_dir = Random.Range(157, 314) / 100.0f;
                        if (Random.Range(0, 2) == 0)
                        {
                            notFound_move_dir *= -1;
                        }
                    }
                }
                else
                {
                    if (Mathf.Abs(pos.x - min.x) > Mathf.Abs(pos.y - min.y))
                    {
                        notFound_move_dir = Random.Range(0, 314) / 100.0f;
                        notFound_move_dir *= -1;
                    }
                    else
                    {
                        notFound_move_dir = Random.Range(157, 314) / 100.0f;
                        if (Random.Range(0, 2) == 0)
                        {
                            notFound_move_dir *= -1;
                        }
                    }
                }
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (other.CompareTag("wall"))
            {
                // OnTriggerEnter2D resets this counter, so a creature still touching the wall
                // rerolls its heading every 0.3 s.
                stayWallTime += Time.deltaTime;
                if(stayWallTime >= 0.3)
                {
                    OnTriggerEnter2D(other);
                }
            }
        }

        //--------RPC
        [PunRPC]
        void RpcDisappear()
        {
            Disappear();
        }
    }

}
