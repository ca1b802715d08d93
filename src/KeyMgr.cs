/*
 * Creates network copies of gate key prefabs, picked either at random or by name, through
 * PhotonNetwork.Instantiate using the prefab's name. New keys spawn at (50, 50, 0) and have
 * "(Clone)" removed from their names so they match the prefab name. Both methods return null when
 * no key is created.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class KeyMgr : MonoBehaviour
    {
        public List<GateKey> key_prefab_list;
    
        void Start()
        {

        }

        /// <summary>
        /// 获取一个随机门钥匙克隆体
        /// </summary>
        public GateKey getKeyColneByRandom()
        {
            if (key_prefab_list.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so every index in the
                // list can be chosen.
                int random_index = Random.Range(0, key_prefab_list.Count);
                GateKey new_key = PhotonNetwork.Instantiate(key_prefab_list[random_index].name, new Vector3(50f, 50f, 0f), Quaternion.identity, 0).GetComponent<GateKey>();
                new_key.transform.name = new_key.transform.name.Replace("(Clone)", System.String.Empty);
                return new_key;
            }
            return null;
        }

        public GateKey GetKeyCloneByName(string name)
        {
            GateKey ret = null;

            for (int i = 0; i < key_prefab_list.Count; i++)
            {
                // Only the first prefab with a matching name is used.
                if (key_prefab_list[i].name.Equals(name))
                {
                    ret = PhotonNetwork.Instantiate(key_prefab_list[i].name, new Vector3(50f, 50f, 0f), Quaternion.identity, 0).GetComponent<GateKey>();
                    ret.transform.name = ret.transform.name.Replace("(Clone)", System.String.Empty);
                    break;
                }
            }

            return ret;
        }
    }
}
