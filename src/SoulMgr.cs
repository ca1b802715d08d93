/*
 * Spawns network souls in three sizes from prefab names set in the inspector. Each getter calls
 * PhotonNetwork.Instantiate at born_pos in group 0, takes the Soul component, and strips "(Clone)"
 * so the object name equals the prefab name.
 */
using UnityEngine;

namespace Solvenex
{
    public class SoulMgr : MonoBehaviour
    {
        public string soul_prefab_name;
        public string soul_mid_prefab_name;
        public string soul_big_prefab_name;
        /// <summary>
        /// All three getters spawn at this point, so a caller receives its soul at (-50, -50, 0).
        /// </summary>
        private Vector3 born_pos = new Vector3(-50, -50, 0);

        // Use this for initialization
        void Start()
        {

        }

        public Soul GetSoul()
        {
            Soul soul = null;
            soul = PhotonNetwork.Instantiate(this.soul_prefab_name, born_pos, Quaternion.identity, 0).GetComponent<Soul>();
            soul.transform.name = soul.transform.name.Replace("(Clone)", string.Empty);
            return soul;
        }

        public Soul GetBigSoul()
        {
            Soul soul = null;
            soul = PhotonNetwork.Instantiate(soul_big_prefab_name, born_pos, Quaternion.identity, 0).GetComponent<Soul>();
            soul.transform.name = soul.transform.name.Replace("(Clone)", string.Empty);
            return soul;
        }

        public Soul GetMidSoul()
        {
            Soul soul = null;
            soul = PhotonNetwork.Instantiate(soul_mid_prefab_name, born_pos, Quaternion.identity, 0).GetComponent<Soul>();
            soul.transform.name = soul.transform.name.Replace("(Clone)", string.Empty);
            return soul;
        }
    }
}
