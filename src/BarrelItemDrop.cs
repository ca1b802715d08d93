/*
 * On the master client only, rolls a coin drop at the barrel's position and, only if that yields
 * no coin, rolls a supply drop there instead.
 */
using UnityEngine;

namespace Solvenex {
    public class BarrelItemDrop : MonoBehaviour {

        [SerializeField]
        int _coinDropProp = 4;
        [SerializeField]
        int _supplyDropProp = 8;

        DDSystem ddSystem;

        void Start () {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }
        
        void ItemDrop()
        {
            if (PhotonNetwork.isMasterClient)
            {
                Item coin = ddSystem.itemDropSys.coin_dropSys.EntityBreak(transform.position, _coinDropProp);
                // A null coin means the coin roll produced nothing, so the supply roll is the
                // fallback and at most one of the two items drops.
                if(null == coin)
                {
                    ddSystem.itemDropSys.supply_dropSys.EntityBreak(transform.position, _supplyDropProp);
                }
            }
        }
    }
}
