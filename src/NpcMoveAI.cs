/*
 * Makes an NPC wander while it has not detected a player, and runs only on the Photon master
 * client during play. Each frame, Update hands control to notDetectPlayer. That method counts down
 * a random idle time, then a random move time spent walking at a fixed angle, then rolls new
 * values and repeats. setDetectPlayer lets other code switch the NPC to idle or restart the cycle
 * with fresh timers.
 */
using UnityEngine;

namespace Solvenex
{
    public class NpcMoveAI : MonoBehaviour
    {
        private Npc npc;
        private NpcFunction npcFunction;
        private NpcAnim npcAnim;
        /// <summary>
        /// Walk angle in radians. Random.Range(0, 314) / 100f gives 0 to 3.13, and a 50% sign flip
        /// widens this to about -3.13 to 3.13.
        /// </summary>
        protected float notFound_move_dir = 0;
        protected float notFound_idle_time = 5;
        protected float notFound_move_time = 2;

        private void Awake()
        {
            npc = GetComponent<Npc>();
            npcAnim = GetComponent<NpcAnim>();
            npcFunction = GetComponent<NpcFunction>();
            // The integer Random.Range excludes its upper bound, so idle lasts 3 to 6 seconds and
            // moving lasts 1 to 3 seconds.
            notFound_idle_time = Random.Range(3, 7);
            notFound_move_time = Random.Range(1, 4);
            notFound_move_dir = Random.Range(0, 314) / 100f;
            if (Random.Range(0, 2) == 0)
            {
                notFound_move_dir *= -1;
            }
        }

        private void Start()
        {           
        }

        private void Update()
        {            
            if(!PhotonNetwork.isMasterClient)
            {
                return;
            }            
            if(!GameStateController.getsSingleton().isPlaying())
            {
                return;
            }
            if(!npcFunction.isDetectPlayer)
            {
                notDetectPlayer();
            }           
        }

        public void setDetectPlayer(bool isDetect)
        {
            if(isDetect)
            {
                npcAnim.idle();
            }
            else
            {
                // Losing the player restarts wandering with a shorter idle of 1 to 4 seconds.
                notFound_idle_time = Random.Range(1, 5);
                notFound_move_time = Random.Range(1, 4);
                notFound_move_dir = Random.Range(0, 314) / 100f;
                if (Random.Range(0, 2) == 0)
                {
                    notFound_move_dir *= -1;
                }
            }
        }

        /// <summary>
        /// 没有发现玩家时
        /// </summary>
        virtual protected void notDetectPlayer()
        {            
            if(notFound_idle_time > 0)
            {
                notFound_idle_time -= Time.deltaTime;
                npcAnim.idle();
            }
            else if(notFound_move_time > 0)
            {
                notFound_move_time -= Time.deltaTime;
                bool could_move = npcAnim.move();
                if(could_move)
                {
                    // The offsets come from the angle. For a direction of 3.0, cos is about -0.99
                    // and sin about 0.14, so the NPC walks mostly left. If getDir() is positive,
                    // the product below is negative and a turn is requested.
                    npc.entity.moveHandler.offset_x = npc.MoveSpeed * Mathf.Cos(notFound_move_dir);
                    npc.entity.moveHandler.offset_y = npc.MoveSpeed * Mathf.Sin(notFound_move_dir);
                    if (npc.entity.moveHandler.offset_x * npc.entity.getDir() < 0)
                    {
                        npc.entity.moveHandler.needTurn = true;
                    }
                }
            }
            else
            {
                // Both timers have run out, so a new cycle is rolled: idle for 3 to 7 seconds,
                // then move for 1 to 3.
                notFound_idle_time = Random.Range(3, 8);
                notFound_move_time = Random.Range(1, 4);
                notFound_move_dir = Random.Range(0, 314) / 100f;
                if (Random.Range(0, 2) == 0)
                {
                    notFound_move_dir *= -1;
                }
            }
        }
    }
}
