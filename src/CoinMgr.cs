/*
 * Creates coins over the network and keeps two reusable pools of pickup animations. Coin lookups
 * map a CoinType to a prefab name through coin_prefab_list and spawn it with
 * PhotonNetwork.Instantiate away from the stage; the random variants pick the type first.
 * GetMoneyAnimObj and GetMoneyFlyAnimObj reuse a pooled object whose isCanReuse is set, or load a
 * new one. Update trims either pool once it grows past 30, and Init must run before the pools are
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class CoinMgr : MonoBehaviour {

        /// <summary>
        /// Each entry pairs a CoinType with the prefab name that Photon instantiates.
        /// </summary>
        public List<CoinInfo> coin_prefab_list;

        /// <summary>
        /// Spawn position away from play; the drop code moves the coin afterwards.
        /// </summary>
        private Vector3 born_pos = new Vector3(-50, -50, 0);

        /// <summary>
        /// Percent chance that getCoinCloneByRandomProb yields COIN rather than BagOfCoins.
        /// </summary>
        public int coin_prob = 80;

        private List<GetMoneyAnim> getMoneyAnim_list;

        private List<GetMoneyFlyAnim> getMoneyFlyAnim_list;

        // Use this for initialization
        void Start () {
            Init();
        }

        public void Init()
        {
            getMoneyAnim_list = new List<GetMoneyAnim>();
            getMoneyFlyAnim_list = new List<GetMoneyFlyAnim>();
        }

        public Coin getCoinCloneByType(Coin.CoinType type)
        {
            // Falls back to COIN when no entry has the type; with several matches the last one
            // wins, since the loop does not stop.
            string prefab_name = "COIN";

            for (int i = 0; i < coin_prefab_list.Count; i++)
            {
                if (coin_prefab_list[i].type == type)
                {
                    prefab_name = coin_prefab_list[i].itemName;
                }
            }
            EntityToken token = new EntityToken();
            // A random seed carried in the instantiation data, so every client receives the same
            // value with the spawn.
            token.sync_seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
            GameObject itemObj = PhotonNetwork.Instantiate(prefab_name, born_pos, Quaternion.identity, 0, token.data);
            return itemObj.GetComponent<Coin>();
        }

        public Coin GetCoinCloneByName(string name) {
            // Enum.Parse is case-sensitive and throws for a name that is not a CoinType member.
            return getCoinCloneByType((Coin.CoinType)System.Enum.Parse(typeof(Coin.CoinType), name));
        }

        public Coin getCoinCloneByRandom()
        {
            Coin.CoinType[] values = (Coin.CoinType[])System.Enum.GetValues(typeof(Coin.CoinType));

            // The integer upper bound is exclusive, so each of the three types has an equal
            // chance.
            int count = Random.Range(0, values.Length);
            Coin.CoinType type = values[count];

            return getCoinCloneByType(type);
        }

        public Coin getCoinCloneByRandomProb()
        {
            // With coin_prob at 80, rolls 0 to 79 give COIN and rolls 80 to 99 give BagOfCoins.
            int prob = Random.Range(0,100);
            if (prob < coin_prob)
            {
                return getCoinCloneByType(Coin.CoinType.COIN);
            }
            else {
                return getCoinCloneByType(Coin.CoinType.BagOfCoins);
            }
        }



        /// <summary>
        /// Uses the first entry whose itemName matches; returns an empty list when none match or
        /// num is 0 or less.
        /// </summary>
        public List<Item> GetAllCoinByName(string item_name,int num) {
            List<Item> itemList = new List<Item>();
            CoinInfo coinInfo = null;
            foreach (CoinInfo info in coin_prefab_list)
            {
                if (info.itemName.Equals(item_name))
                {
                    coinInfo = info;
                    break;
                }
            }
            if (coinInfo != null)
            {
                for (int i = 0; i < num; i++)
                {
                    Coin coin = getCoinCloneByType(coinInfo.type);
                    itemList.Add(coin);
                }
            }
            return itemList;
        }

        public GetMoneyAnim GetMoneyAnimObj()
        {
            bool createNew = true;
            GetMoneyAnim tempMoneyAnim = null;
            int count = getMoneyAnim_list.Count;
            for (int i = 0; i < count; i++)
            {
                tempMoneyAnim = getMoneyAnim_list[i];
                if (tempMoneyAnim != null)
                {
                    // Only a finished animation, one whose DestroySelf set isCanReuse, is taken
                    // back.
                    if (tempMoneyAnim.isCanReuse)
                    {
                        tempMoneyAnim.ReUse();
                        createNew = false;
                        break;
                    }
                }
            }

            if (createNew)
            {
                GameObject go = (GameObject)Object.Instantiate(Resources.Load("UI/Game/money"));
                tempMoneyAnim = go.GetComponent<GetMoneyAnim>();
                getMoneyAnim_list.Add(tempMoneyAnim);
                // Removes the (Clone) suffix Unity adds to instantiated names.
                tempMoneyAnim.transform.name = tempMoneyAnim.transform.name.Replace("(Clone)", string.Empty);
                tempMoneyAnim.ReUse();
            }

            return tempMoneyAnim;
        }

        public GetMoneyFlyAnim GetMoneyFlyAnimObj()
        {
            bool createNew = true;
            GetMoneyFlyAnim tempMoneyAnim = null;
            int count = getMoneyFlyAnim_list.Count;
            for (int i = 0; i < count; i++)
            {
                tempMoneyAnim = getMoneyFlyAnim_list[i];
                if (tempMoneyAnim != null)
                {
                    if (tempMoneyAnim.isCanReuse)
                    {
                        tempMoneyAnim.ReUse();
                        createNew = false;
                        break;
                    }
                }
            }

            if (createNew)
            {
                GameObject go = (GameObject)Object.Instantiate(Resources.Load("UI/Game/money_fly"));
                tempMoneyAnim = go.GetComponent<GetMoneyFlyAnim>();
                getMoneyFlyAnim_list.Add(tempMoneyAnim);
                tempMoneyAnim.transform.name = tempMoneyAnim.transform.name.Replace("(Clone)", string.Empty);
                tempMoneyAnim.ReUse();
            }

            return tempMoneyAnim;
        }


        void Update()
        {
            if (getMoneyAnim_list.Count > 30)
            {
                int count = getMoneyAnim_list.Count;
                // Walks down from the last index, removing and destroying nine entries per frame:
                // with 31 entries, indices 30 to 22 go, leaving 22.
                for (int i = count - 1; i > count - 10; i--)
                {
                    GetMoneyAnim tempMoneyAnim = getMoneyAnim_list[i];
                    getMoneyAnim_list.Remove(tempMoneyAnim);
                    if (tempMoneyAnim != null)
                    {
                        Destroy(tempMoneyAnim.gameObject);
                    }
                }
            }

            if (getMoneyFlyAnim_list.Count > 30)
            {
                int count = getMoneyFlyAnim_list.Count;
                for (int i = count - 1; i > count - 10; i--)
                {
                    GetMoneyFlyAnim tempMoneyAnim = getMoneyFlyAnim_list[i];
                    getMoneyFlyAnim_list.Remove(tempMoneyAnim);
                    if (tempMoneyAnim != null)
                    {
                        Destroy(tempMoneyAnim.gameObject);
                    }
                }
            }
        }
    }
}
