/*
 * Shows a special NPC only within a range of game rounds, and opens its linked gate when it is
 * shown. After starting, it waits for the game data and then compares the round against
 * showMinGameRound and showMaxGameRound. Outside that range it is lifted 1000 units and its Entity
 * is destroyed.
 */
using UnityEngine;
using System.Collections;
//讨伐骑士NPC功能
namespace Solvenex
{
    public class DefeatedPaladinNpcFunction : SpecialNpcFunction
    {
        public Gate gate;
        /// <summary>
        /// The round bounds are inclusive, and a showMaxGameRound of -1 removes the upper bound.
        /// With the defaults of 2, only round 2 shows the NPC; round 1 or 3 hides it.
        /// </summary>
        public int showMinGameRound = 2;
        public int showMaxGameRound = 2;

        public override void Start()
        {
            base.Start();
            StartCoroutine(Init());
        }

        protected override void Update()
        {
            base.Update();
        }

        IEnumerator Init()
        {
            // Waits 1 second, then checks once per second until the game data is loaded.
            yield return new WaitForSeconds(1f);
            while (true)
            {
                if (ddSystem.gameDataMgr.isLoadDataEnd())
                {
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
            int gameround = ddSystem.gameDataMgr.GetGameRound();
            if (gameround >= showMinGameRound)
            {
                if (showMaxGameRound == -1 || gameround <= showMaxGameRound)
                {
                    if (gate != null)
                    {
                        gate.OpenGate();
                    }
                }
                else
                {
                    Vector3 vec = transform.position;
                    vec.y += 1000;
                    transform.position = vec;
                    if (GetComponent<Entity>())
                    {
                        GetComponent<Entity>().DestorySelf();
                    }
                }
            }
            else
            {
                Vector3 vec = transform.position;
                vec.y += 1000;
                transform.position = vec;
                if (GetComponent<Entity>())
                {
                    GetComponent<Entity>().DestorySelf();
                }
            }
        }

        public override bool Talking(bool isNeedTurn = false)
        {
            // If the base class handles the talk, nothing more is done. Otherwise the NPC speaks
            // its default talk, plays its talk animation and hides its tips.
            if (base.Talking(isNeedTurn))
            {
                return true;
            }

            npc.Talking(isNeedTurn);
            npcAnim.talking();
            HideTips();

            return true;
        }

    }
}
