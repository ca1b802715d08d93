/*
 * On Start, keeps one award pedestal per player, at the front of the list, and sets its weights.
 * One kept pedestal, picked at random, gets a weapon weight of 0. The master client destroys the
 * pedestals past the player count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex{
public class PVP_OneEquipment_Ctrl : MonoBehaviour
{
    public List<PedestalForAward> pedestalList;

    private DDSystem ddsystem;

    void Start()
    {
        ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
        InitData();
    }

    void InitData()
    {
        int peopleNum = GameSettingMgr.singleton.player_num;
        // With 3 players and 5 pedestals, indices 0 to 2 are kept and one of them gets a weapon
        // weight of 0, while indices 3 and 4 are destroyed.
        int randomNum = Random.Range(0, peopleNum);
        for (int i = 0; i < pedestalList.Count; i++)
        {
            if (i < peopleNum)
            {
                pedestalList[i].equip_weight = 100000;
                pedestalList[i].weapon_weight = 100;
                if (i == randomNum)
                    pedestalList[i].weapon_weight = 0;
            }
            else
            {
                if (PhotonNetwork.isMasterClient)
                    PhotonNetwork.Destroy(pedestalList[i].gameObject);
            }
        }
    }
}

}
