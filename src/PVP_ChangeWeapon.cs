/*
 * Gives every hero a random starting weapon, and runs only on the Photon master client.
 * DelayChangeWeapon waits for the PVP mode to exist and for every hero to spawn. It then clones
 * one randomly chosen weapon prefab per hero through the equipment manager. It waits again until
 * the stage controller allows parameters to be reset, and has each hero pick up its weapon on the
 * server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class PVP_ChangeWeapon : MonoBehaviour
    {
        public List<Equipment> weaponPrefabList; 

        DDSystem ddsystem;
        PVPStageCtrl pvpStageCtrl;

        List<Equipment> equipList;

        // Use this for initialization
        void Start()
        {

            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();

            pvpStageCtrl = GameObject.Find("PVP_StageCtrl").GetComponent<PVPStageCtrl>();

            equipList = new List<Equipment>();

            if (PhotonNetwork.isMasterClient)
                StartCoroutine(DelayChangeWeapon());


        }


        IEnumerator DelayChangeWeapon()
        {
            // 1. servhero init finish，ddsystem.pvpMgr.pvpMode != null；
            while (true)
            {
                if(null != ddsystem.pvpMgr.pvpMode && GameSettingMgr.singleton.player_num == ddsystem.heros.Count)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            foreach (Hero h in ddsystem.heros)
            {
                // The integer Random.Range excludes its upper bound, so any prefab in the list can
                // be picked, and two heroes may get the same prefab.
                int weapon_index = Random.Range(0, weaponPrefabList.Count);
                Equipment te = ddsystem.equipMgr.getEquipmentCloneAndInit(weaponPrefabList[weapon_index]);
                equipList.Add(te);
            }

            while (true)
            {
                if(pvpStageCtrl.isCanResetParam)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            // equipList was filled in the same order as heroes, so index i pairs each hero with
            // its own clone. Null heroes or clones are skipped.
            for (int i = 0; i < ddsystem.heros.Count;i++)
            {
                if (ddsystem.heros[i] == null)
                    continue;
                if (equipList[i] == null)
                    continue;
                // The 0 passed here is the second argument of PickUpOnServer.
                equipList[i].PickUpOnServer(ddsystem.heros[i].NetId, 0);

            }


        }

    }
}
