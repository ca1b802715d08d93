/*
 * A thrown bullet that can carry a monster. CreateMonster records a slot index and shows that
 * slot. SpawnMonster hides every slot, then on the master client network-spawns the matching
 * monsterPrefabs entry and sends an RPC to all clients. monsterSlots and monsterPrefabs share
 * indexes.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_Throwing_WithMonster : Anim_Throwing_Bullet
    {
        [SerializeField]
        private Transform[] monsterSlots;

        [SerializeField]
        private GameObject[] monsterPrefabs;

        private int monsterIndex;
        private bool hasMonster;
        private bool enableSpawnMonster = true;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The index must be valid for monsterSlots and for monsterPrefabs. A later call replaces
        /// the index, but the earlier slot stays shown.
        /// </summary>
        public void CreateMonster(int index)
        {
            if (!enableSpawnMonster)
            {
                return;
            }

            hasMonster = true;
            monsterIndex = index;
            monsterSlots[index].gameObject.SetActive(true);
        }

        private void SpawnMonster()
        {
            foreach (Transform item in monsterSlots)
            {
                item.gameObject.SetActive(false);
            }

            if (!enableSpawnMonster)
            {
                return;
            }

            // Only the master client spawns, so a single monster appears across the room.
            if (!PhotonNetwork.isMasterClient || !hasMonster)
            {
                return;
            }

            // The monster is created at the origin; this object's position travels only in the RPC
            // parameter.
            GameObject go = PhotonNetwork.Instantiate(monsterPrefabs[monsterIndex].name, Vector3.zero, Quaternion.identity, 0);
            PhotonView photonView = go.GetComponent<PhotonView>();
            // Joins the view ID, x and y with underscores, e.g. view 1001 at (2.5, -1.3) gives
            // "1001_2.5_-1.3".
            string param = photonView.viewID + "_" + transform.position.x + "_" + transform.position.y;

            DDSystem.FuncRpcString func = ddSystem.RpcSpawnMonster;
            ddSystem.CallRpcByViewID(PhotonTargets.All, func, ddSystem.photonView.viewID, param);
        }
    }
}
