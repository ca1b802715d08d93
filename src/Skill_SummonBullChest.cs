/*
 * Has the master client create one networked chest near the owner hero and drop it into place;
 * isSummon stops repeat initialisation from summoning again.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_SummonBullChest : ExtraObjInNet
    {
        public GameObject chestPrefab;

        private bool isSummon;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            if (isSummon || OwnerHero == null)
                return;
            isSummon = true;
            if (!PhotonNetwork.isMasterClient)
                return;
            // The chest is created far off at (-1000, -1000) and then sent its landing point. The
            // int Range overload picks x offsets from -2 to 1, and y varies within ±0.5.
            GameObject target = PhotonNetwork.Instantiate(chestPrefab.name, new Vector3(-1000f, -1000f, 0f), Quaternion.identity, 0);
            var pos = OwnerHero.transform.position;
            pos.x += Random.Range(-2, 2);
            pos.y += Random.Range(-0.5f, 0.5f);
            target.BroadcastMessage("RpcFallToGround", pos);
        }
    }
}
