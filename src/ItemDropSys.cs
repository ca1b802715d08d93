/*
 * Turns monster kills into item drops. It listens to EnemyKilledSub as an observer, and on a
 * MonsterKilled event outside PvP it passes the kill to each drop subsystem; only the master
 * client does this, so each kill's drops are rolled once. GetItemByName makes named item copies by
 * asking each item manager in a fixed order until one returns something.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Solvenex
{
    public class ItemDropSys : MonoBehaviour, Observer
    {
        #region observer
        //check my observer
        void Awake()
        {
            // Registers in Awake so no kill is missed; OnDestroy removes the observer again.
            EnemyKilledSub.getSingleton().addObserver(this);
        }
        #endregion

        #region declare
        [NonSerialized]
        public EquipmentDropSys      equip_dropSys;
        [NonSerialized]
        public PotionDropSys         potion_dropSys;
        [NonSerialized]
        public CoinDropSys           coin_dropSys;
        [NonSerialized]
        public PropsDropSys          props_dropSys;
        [NonSerialized]
        public SuppliesDropSys       supply_dropSys;
        [NonSerialized]
        public KeyDropSys            key_DropSys;

        #endregion

        private DDSystem       ddSystem;

        #region system getter

        void Start()
        {
            // The DDSystem is the parent object, and each drop subsystem is a child found by its
            // exact name.
            ddSystem = transform.parent.GetComponent<DDSystem>();

            equip_dropSys = ddSystem.transform.Find("EquipmentDropSys").GetComponent<EquipmentDropSys>();
            potion_dropSys = ddSystem.transform.Find("PotionDropSys").GetComponent<PotionDropSys>();
            coin_dropSys = ddSystem.transform.Find("CoinDropSys").GetComponent<CoinDropSys>();
            props_dropSys = ddSystem.transform.Find("PropsDropSys").GetComponent<PropsDropSys>();
            supply_dropSys = ddSystem.transform.Find("SuppliesDropSys").GetComponent<SuppliesDropSys>();
            key_DropSys = ddSystem.transform.Find("KeyDropSys").GetComponent<KeyDropSys>();
            
        }
        #endregion

        /// <summary>
        /// PvP kills give no drops, and a kill with no current stage is logged and ignored.
        /// </summary>
        private void MonsterKilled(MonsterValue mv)
        {
            if(ddSystem.pvpMgr.getIsPVPMode)
            {
                return;
            }

            if(ddSystem.stageCtrl.cur_stage == null)
            {
                Debug.LogError("GameStageCtrl current stage is null!!!!");
                return;
            }


            // Only the master client rolls drops, so drops are not duplicated across clients.
            if(PhotonNetwork.isMasterClient)
            {
                equip_dropSys.EnemyKilled(mv);
                potion_dropSys.EnemyKilled(mv);
                // The coin subsystem runs three times per kill, so three independent coin rolls
                // take place.
                for (int i = 0; i < 3; i++)
                {
                    coin_dropSys.EnemyKilled(mv);
                }
                supply_dropSys.EnemyKilled(mv);
                props_dropSys.EnemyKilled(mv);
                key_DropSys.EnemyKilled(mv);

            }
        }

        #region public area

        #region get item clone
        //--------------------get-item-clone-----------------------//


        //get n item clone by give name
        public List<Item> GetItemByName(string item_name, int num)
        {
            // Tries props, potions, supplies and coins in that order and keeps the first list that
            // is not empty.
            List<Item> retList = new List<Item>();

            retList = ddSystem.propsMgr.GetAllPropsByName(item_name,num);


            if (retList.Count == 0)
            {
                retList = ddSystem.potionMgr.GetAllPotionByName(item_name, num);
            }
            if (retList.Count == 0)
            {
                retList = ddSystem.supplyMgr.GetAllSupplyByName(item_name, num);
            }
            if (retList.Count == 0)
            {
                retList = ddSystem.coinMgr.GetAllCoinByName(item_name, num);
            }

            // Equipment is the last fallback and gives at most one item, whatever num asks for.
            if(retList.Count == 0)
            {
                Item equip = ddSystem.equipMgr.getEquipmentCloneAndInit(item_name);
                if(equip != null)
                {
                    retList.Add(equip);
                }
                
            }

            return retList;
        }

        #endregion

        #endregion

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        #region observer

         /// <summary>
         /// Only MonsterKilled is handled; its payload must be a MonsterValue, and every other
         /// event type is ignored.
         /// </summary>
         public void onNotify(ObEvent obEvent)
        {
            //switch the event's type
            ObEventType type = obEvent.type;
            switch(type)
            {
                //enemy is killed
                case ObEventType.MonsterKilled:
                
                MonsterValue mv = (MonsterValue)obEvent.obj;
                MonsterKilled(mv);

                break;

                //another event
                default:break;
            }
        }

        //remove self from observer
         public void ClearSelfFromSub()
        {
             EnemyKilledSub.getSingleton().removeObserver(this);
        }


        #endregion
    }
}
