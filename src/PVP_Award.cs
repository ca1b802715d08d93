/*
 * Waits each frame until the PVP mode exists, the stage controller's mode transform is set and a
 * PossibleChoiceObject under it reports complete, then runs Init once; on the master client Init
 * spawns a random equipment of equipType at stage level and moves it to this object's local
 * position.
 */
using UnityEngine;

namespace Solvenex
{
    public class PVP_Award : MonoBehaviour
    {
        DDSystem ddSystem;
        PVPStageCtrl pvpStageCtrl;

        public bool isBornEquip;
        public Equipment.EquipType equipType;

        private bool isInit;

        // Start is called before the first frame update
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            pvpStageCtrl = GameObject.Find("PVP_StageCtrl").GetComponent<PVPStageCtrl>();
        }

        // Update is called once per frame
        void Update()
        {
            if (ddSystem.pvpMgr.pvpMode == null)
            {
                return;
            }
            if (isInit)
            {
                return;
            }

            Transform modeTrans = pvpStageCtrl.modeTrans;
            if (modeTrans == null)
            {
                return;
            }
            PossibleChoiceObject choice = modeTrans.GetComponentInChildren<PossibleChoiceObject>();
            if (choice != null && choice.IsComplete)
            {
                // Set before Init so the drop is attempted at most once, even on non-master
                // clients where Init returns at once.
                isInit = true;

                Init();
            }
        }

        void Init()
        {
            // Only the master client creates the item; other clients do nothing here.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            Item item = null;
            
            // 掉装备
            if (isBornEquip)
            {
                item = ddSystem.equipMgr.GetEquipmentByConditionRandom(equipType, ConditionLevel.StageLevel);
            }

            // item stays null when isBornEquip is false or the random pick returns nothing.
            if (item != null)
            {
                item.transform.localPosition = transform.localPosition;
            }
        }
    }

}
