/*
 * Cuts a PVP item set down to the number of players, one time only, after the mode's choice object
 * finishes. Start caches the player count and the scene controllers. Update polls until a PVP
 * mode, a mode transform and a completed PossibleChoiceObject exist, then runs the rule chosen by
 * type. Only the master client destroys items through PhotonNetwork, so the other clients remove
 * nothing themselves.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex{
public class PVP_ItemNum_Ctrl : MonoBehaviour
{
    public enum ItemShowType
    {
        EveryoneGet = 0,
        DecreaseOne,
        JustOne,
    }
    public List<GameObject> itemList;
    public ItemShowType type;

    private int playerNum;
    private DDSystem ddSystem;
    private PVPStageCtrl pvpStageCtrl;
    private bool isInit = false;

    void Start()
    {
        playerNum = GameSettingMgr.singleton.player_num;
        ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        pvpStageCtrl = GameObject.Find("PVP_StageCtrl").GetComponent<PVPStageCtrl>();
    }

    void Update()
    {
        if (ddSystem.pvpMgr.pvpMode == null)
            return;
        // Once set, this flag stops the polling for the rest of the component's life.
        if (isInit)
            return;
        Transform modeTrans = pvpStageCtrl.modeTrans;
        if (modeTrans == null)
            return;
        PossibleChoiceObject pco = modeTrans.GetComponentInChildren<PossibleChoiceObject>();
        if (pco != null && pco.IsComplete)
        {
            // The flag is set before the trim so the trim cannot run twice.
            isInit = true;
            InitPara();
        }
    }

    void InitPara()
    {
        switch(type)
        {
            case ItemShowType.EveryoneGet:
                EveryoneGetFunc();
                break;
            case ItemShowType.DecreaseOne:
                DecreaseOneFunc();
                break;
            case ItemShowType.JustOne:
                JustOneFunc();
                break;
        }
    }
    void EveryoneGetFunc()
    {
        // Each player is given a quarter of the list. With 8 items, itemCount is 2, so 3 players
        // keep indices 0 to 5 and lose 6 and 7. With 4 players nothing is destroyed.
        float itemCount = itemList.Count * 0.25f;
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i] != null && i >= playerNum * itemCount)
            {
                // Other clients skip this call and leave the item for the network to remove.
                if (PhotonNetwork.isMasterClient)
                    PhotonNetwork.Destroy(itemList[i]);
            }
        }
    }
    void DecreaseOneFunc()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            // Keeps indices 0 to playerNum - 2, one fewer item than players; with 2 players, indices 1
            // and up go.
            if (itemList[i] != null && i >= playerNum - 1)
            {
                if (PhotonNetwork.isMasterClient)
                    PhotonNetwork.Destroy(itemList[i]);
            }
        }
    }
    void JustOneFunc()
    {
        // The integer Random.Range excludes its upper bound, so the kept index lies between 0 and
        // Count minus 1. With an empty list, the loop does nothing.
        int randomNum = Random.Range(0, itemList.Count);
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i] != null && i != randomNum)
            {
                if (PhotonNetwork.isMasterClient)
                    PhotonNetwork.Destroy(itemList[i]);
            }
        }
    }
}

}
