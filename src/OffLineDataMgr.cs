/*
 * Keeps a single, lazily created snapshot of a run so it can be written to a JSON string and
 * restored from one. SaveData reads the active scene's DDSystem and copies each hero's stats,
 * equipment and bag contents, plus the stage progress, into a fresh ProfileHolder. SavePlayerData
 * collects each Photon player's GameRecordData. ToDataString nests the scene name, profile and
 * records under an OffLineData key, GetDataFromString reads that same shape back, and clearData
 * resets all three fields.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Solvenex
{
    public class OffLineDataMgr
    {
        public string cur_stage_name;
        public ProfileHolder offlineDataHolder;
        public List<GameRecordData> gameRecordDataList;
        DDSystem ddSystem;

        private static OffLineDataMgr m_singleton;
        public static OffLineDataMgr singleton
        {
            get
            {
                if (m_singleton == null)
                {
                    m_singleton = new OffLineDataMgr();
                }
                return m_singleton;
            }
        }

        /// <summary>
        /// Private, so the only instance is the one the singleton property creates on first access.
        /// </summary>
        private OffLineDataMgr()
        {
            offlineDataHolder = new ProfileHolder();
            gameRecordDataList = new List<GameRecordData>();
        }

        /// <summary>
        /// Appends rather than replacing, so each call adds every player again until clearData;
        /// each TagObject is cast to GameRecordData.
        /// </summary>
        public void SavePlayerData()
        {
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                gameRecordDataList.Add((GameRecordData)p.TagObject);
            }
        }

        public void SaveData()
        {
            string cur_stage_name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            this.cur_stage_name = cur_stage_name;
            // The holder is replaced before the early return below, so with no system or no heroes
            // the result is an empty profile that still carries the scene name.
            offlineDataHolder = new ProfileHolder();
            // Unity's overloaded equality treats a destroyed component as null, so a cached system
            // from an unloaded scene is looked up again here.
            if (ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            if (ddSystem == null || ddSystem.heros.Count == 0) return;

            ddSystem.gameDataMgr.SaveData();

            offlineDataHolder.type_list = GameSettingMgr.singleton.type_list;
            Debug.LogWarning("Offline Data Mgr ，Save Data : heros.Count : " + ddSystem.heros.Count + " , recordMgr_list.Count : " + ddSystem.gameDataMgr.recordMgr_list.Count);

            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                // The entry is added before the null check, so a missing hero leaves a default
                // entry and hero_list stays index-aligned with heros.
                ProfileHolder.HeroData heroData = new ProfileHolder.HeroData();
                offlineDataHolder.hero_list.Add(heroData);

                Hero hero = ddSystem.heros[i];
                if (hero == null) continue;

                // Hero data
                heroData.properties.maxHp = hero.propertiesInspector.maxHp;
                heroData.properties.CurrentHp = hero.propertiesInspector.CurrentHp;
                heroData.properties.WhiteHp = hero.propertiesInspector.WhiteHp;
                heroData.properties.attack = hero.Attribute.Attack;
                heroData.properties.defence = hero.Attribute.Defence;
                heroData.properties.critical = hero.Attribute.Critical;
                heroData.base_hp = hero.Attribute.HP;
                heroData.unique_id = hero.UserUniqueID;
                heroData.isFreeToBuy = hero.IsFreeToBuy;

                heroData.sync_seed = hero.GetComponent<HumanAppearance>().DNA;

                heroData.cd = hero.CD_Reduction;
                // Hero equipment data
                if (hero.Weapon != null)
                {
                    // The weapon entry also stores the skill charge, which is 0 when there is no
                    // skill; armor always stores 0.
                    float skill_val = 0f;
                    if (hero.Skill != null)
                        skill_val = hero.Skill.CurChargeValue;
                    heroData.weapon = new ProfileHolder.EquipmentData(hero.Weapon.itemName, hero.Weapon.Sync_Seed, hero.Weapon.EnchantAttributeIndex, skill_val);
                }
                if (hero.Armor != null)
                {
                    heroData.armor = new ProfileHolder.EquipmentData(hero.Armor.itemName, hero.Armor.Sync_Seed, hero.Armor.EnchantAttributeIndex, 0f);
                }


                // Hero bag item data
                if (!ddSystem.bagMgr.IsHadBag(hero.NetId))
                    continue;
                BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(hero.NetId);
                if (bagSystem != null)
                {
                    heroData.money = bagSystem.GetMoney();
                    heroData.item_dict = bagSystem.GetAllItemList();
                    // recordMgr_list is read with the hero index, so it must hold at least as many
                    // entries as heros, in the same order; gameDataMgr.SaveData above runs first.
                    heroData.recordIndex = ddSystem.gameDataMgr.recordMgr_list[i].record_index;
                    heroData.soulNum = bagSystem.GetSoul();
                }
                else
                {
                    heroData.money = 0;
                    heroData.item_dict = new Dictionary<string, int>();
                    heroData.recordIndex = 0;
                    heroData.soulNum = 0;
                }
            }

            offlineDataHolder.isInRoom = ddSystem.stageCtrl.IsInRoom();
            offlineDataHolder.stageSeed = ddSystem.profileMgr.SyncSeed;

            offlineDataHolder.lastStage = ddSystem.profileMgr.profileHolder.lastStage;
            offlineDataHolder.curStage = ddSystem.profileMgr.profileHolder.curStage;
            offlineDataHolder.stageLevel = ddSystem.profileMgr.profileHolder.stageLevel;
            offlineDataHolder.stageType = ddSystem.profileMgr.profileHolder.stageType;
            offlineDataHolder.stageIndex = ddSystem.profileMgr.profileHolder.stageIndex;
            offlineDataHolder.roomIndex = ddSystem.profileMgr.profileHolder.roomIndex;
            offlineDataHolder.usedPotionList = ddSystem.potionMgr.GetHadDrinkPotion();

            Debug.LogWarning("OfflineDataMgr , gameRecordDataList.Count : " + gameRecordDataList.Count);
        }

        public void clearData()
        {
            offlineDataHolder = new ProfileHolder();
            gameRecordDataList = new List<GameRecordData>();
            cur_stage_name = string.Empty;
        }

        /// <summary>
        /// Produces an object whose only key, OffLineData, holds cur_stage_name, offlineDataHolder
        /// and gameRecordDataList, which is the shape GetDataFromString expects.
        /// </summary>
        public string ToDataString()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["cur_stage_name"] = cur_stage_name;
            data["offlineDataHolder"] = offlineDataHolder.GetProfile(true);

            List<object> recordList = new List<object>();
            foreach (GameRecordData recordData in gameRecordDataList)
            {
                recordList.Add(recordData.GetGameRecordDataObject());
            }
            data["gameRecordDataList"] = recordList;

            Dictionary<string, object> cmdData = new Dictionary<string, object>();
            cmdData["OffLineData"] = data;

            string str = Json.Serialize(cmdData);
            return str;
        }


        public void GetDataFromString(string data_str)
        {
            // Each key is read with the dictionary indexer, so input missing OffLineData or any of
            // its three keys throws KeyNotFoundException.
            var dict = Json.Deserialize(data_str) as Dictionary<string, object>;
            var offlineData = dict["OffLineData"] as Dictionary<string,object>;
            // Convert.ToString turns a null name into an empty string.
            cur_stage_name = Convert.ToString(offlineData["cur_stage_name"]);

            offlineDataHolder = new ProfileHolder();
            offlineDataHolder.SetProfile(offlineData["offlineDataHolder"]);

            var recordList = offlineData["gameRecordDataList"] as List<object>;
            // Replaces the list instead of appending, so records from before the call are
            // discarded.
            gameRecordDataList = new List<GameRecordData>();
            foreach(object o in recordList)
            {
                GameRecordData data = new GameRecordData();
                data.SetGameRecordData(o);
                gameRecordDataList.Add(data);
            }
        }
    }
}
