/*
 * Drops gate keys on the master client, either by chance when an enemy dies or on request, and
 * lets DropEntity handle the fall.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class KeyDropSys : MonoBehaviour
    {
        DDSystem ddSystem;

        public int key_drop_prob_forEnemy = 5;

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        public GateKey EnemyKilled(MonsterValue mv)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            int drop_random = UnityEngine.Random.Range(0, 100);
            // The roll is 0 to 99 against 5, so a key drops on rolls 0 to 4, 5 of 100.
            if (drop_random >= key_drop_prob_forEnemy)
            {
                return null;
            }
            GateKey coin = ddSystem.keyMgr.getKeyColneByRandom();
            if (null != coin)
            {
                DropItem(coin, mv.position);
            }
            return coin;
        }

        public GateKey GetKey(Vector3 pos)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            GateKey coin = ddSystem.keyMgr.getKeyColneByRandom();

            if (null != coin)
            {
                DropItem(coin, pos);
            }
            return coin;
        }

        [DoNotRename]
        private void DropItem(Item item, Vector3 pos)
        {
            // Unlike coin drops, the item keeps its current parent and DropEntity receives only
            // the position.
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            DropEntity dropEnity = item.GetComponent<DropEntity>();
            dropEnity.Drop(pos);
        }
    }
}
