/*
 * Spawns coins into the current stage on the master client and scatters them with DropEntity.
 * Every public method returns null on other clients. The chance-based methods first roll an
 * integer from 0 to 99 against a percentage. Coins come from CoinMgr, which spawns them over the
 * network, and far drops also mark the coin isGetBefore.
 */
using UnityEngine;

namespace Solvenex
{
    public class CoinDropSys : MonoBehaviour {

        DDSystem ddSystem;

        public int coin_drop_prob_forEnemy = 30;

        public int coin_drop_prob_forEntity = 30;

        // Use this for initialization
        void Start () {
            // Finds the DDSystem on the object named system; every drop method depends on it.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        public Coin EnemyKilled(MonsterValue mv)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            // The roll is 0 to 99, so a coinDropProp of 30 drops on 30 of 100 rolls and 0 never
            // drops.
            int drop_random = UnityEngine.Random.Range(0, 100);
            if(drop_random >= mv.coinDropProp)
            {
                return null;
            }

            Coin coin = ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN);
            if (null != coin)
            {
                DropItem(coin,mv.position);
            }
            return coin;
        }

        public Coin GetCoin(Vector3 pos) {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            Coin coin = ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN);
            if (null != coin)
            {
                DropItem(coin, pos);
            }
            return coin;
        }

        /// <summary>
        /// エンティティ破壊でドロップしてアイテム
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="dropProp"></param>
        /// <returns></returns>
        public Coin EntityBreak(Vector3 pos,int dropProp)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            int drop_random = UnityEngine.Random.Range(0, 100);
            // Drops while the roll is at most dropProp: a dropProp of 30 passes rolls 0 to 30,
            // which is 31 of 100.
            if (drop_random > dropProp)
            {
                return null;
            }

            Coin coin = ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN);
            if (null != coin)
            {
                DropItem(coin, pos);
            }
            return coin;

        }

        public Coin GetCoinByRandom(Vector3 pos) {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            // Picks COIN or BagOfCoins according to CoinMgr.coin_prob.
            Coin coin = ddSystem.coinMgr.getCoinCloneByRandomProb();
            DropItem(coin, pos);

            return coin;
        }

        public Coin GetCoinDropFar(Vector3 pos)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }
            Coin coin = ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN);
            if (null != coin)
            {

                // Set before the coin's Start runs; the master-side Start then sends the flag to
                // all clients.
                coin.isGetBefore = true;
                DropFarItem(coin, pos);
            }
            return coin;
        }


        private void DropItem(Item item,Vector3 pos)
        {
            // Parents the item under the stage's item layer so the position below is local to it.
            item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            DropEntity dropEnity = item.GetComponent<DropEntity>();
            // The integer overload gives 60 to 299. The branches fold that into 0 to 30, 151 to
            // 180 or -179 to -1 degrees, so no drop points into the 31 to 150 degree arc. Example:
            // 100 becomes -10, and with r of 2 that gives x about 1.97 and y about -0.35.
            float angle = UnityEngine.Random.Range(60, 300);
            if (angle <= 90)
                angle = 90 - angle;
            else if (angle >= 270)
                angle = 180 - (angle - 270);
            else
                angle = -(angle - 90);
            //设置四周随机一个点
            float r = UnityEngine.Random.Range(1f, 3f);
            // x and y are the offset passed to DropEntity.Drop together with the start position.
            float x = r * Mathf.Cos(angle * Mathf.Deg2Rad);
            float y = r * Mathf.Sin(angle * Mathf.Deg2Rad);
            dropEnity.Drop(x, y, pos);
        }

        private void DropFarItem(Item item, Vector3 pos)
        {
            item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            DropEntity dropEnity = item.GetComponent<DropEntity>();
            float angle = UnityEngine.Random.Range(60, 300);
            if (angle <= 90)
                angle = 90 - angle;
            else if (angle >= 270)
                angle = 180 - (angle - 270);
            else
                angle = -(angle - 90);
            //设置四周随机一个点
            float r = UnityEngine.Random.Range(3.2f, 4f);
            // Same scatter as DropItem, but with a radius of 3.2 to 4 units, so the coin lands
            // farther out.
            float x = r * Mathf.Cos(angle * Mathf.Deg2Rad);
            float y = r * Mathf.Sin(angle * Mathf.Deg2Rad);
            dropEnity.Drop(x, y, pos);
        }

        

    }
}
