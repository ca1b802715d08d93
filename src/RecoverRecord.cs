/*
 * Restores a save slot once per machine for a player whose Steam ID appears in an inspector-filled
 * list. On the first Update it checks a PlayerPrefs flag. If the flag is unset, it finds every
 * list entry matching the app owner's Steam ID and rewrites that slot in the persisted JSON record
 * data. It then optionally fills the manuals and unlocks items. Start must run first, because the
 * recovery methods reach every manager through the DDSystem it looks up.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class RecoverRecord : MonoBehaviour
    {
        /// <summary>
        /// Entries are matched only by steam_id, and every matching entry is applied in list order.
        /// </summary>
        public List<RecoverRecordData> recoverRecordData_list;
        /// <summary>
        /// Entity names passed one by one to UnLockEntity, only when an entry has isUnlockAllManual
        /// set.
        /// </summary>
        public List<string> lockEntityList;
        private DDSystem ddSystem;
        /// <summary>
        /// Defers the check to the first Update so that ddSystem, found in Start, is already set.
        /// </summary>
        private bool isHadInit;

        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        private void Update()
        {
            if (!isHadInit)
            {
                isHadInit = true;
                bool isHad = PlayerPrefs.GetInt("isHadRecoverRecord", 0) == 1;
                if (!isHad)
                {
                    ulong steam_id = ((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).AppOwner.m_SteamID;

                    foreach (RecoverRecordData data in this.recoverRecordData_list)
                    {
                        if (data.steam_id == steam_id)
                        {
                            // The flag is saved before recovery, so a recovery that throws is
                            // still never retried on this machine.
                            PlayerPrefs.SetInt("isHadRecoverRecord", 1);
                            PlayerPrefs.Save();
                            RecoverRecordData(data);
                        }
                    }
                }
            }
            
        }

        private void RecoverRecordData(RecoverRecordData record_data)
        {
            string record_data_str = GameDataPersistance.GetRecordData();

            Dictionary<string, System.Object> record_data_dic = Json.Deserialize(record_data_str) as Dictionary<string, System.Object>;
            List<System.Object> record_list = (List<System.Object>)record_data_dic["record"];

            // record_index counts from 1: index 1 maps to slot 0, and 0 or negative values are
            // clamped to slot 0.
            int index = record_data.record_index - 1;
            if (index < 0) index = 0;

            Dictionary<string, System.Object> record = record_list[index] as Dictionary<string, System.Object>;

            record["gameRound"] = record_data.gameRound;
            record["isFirstTime"] = false;
            record["isGameRoundUp"] = true;
            record["nightmareGameRound"] = record_data.nightmare_gameRound;
            record["time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm");

            ddSystem.gameDataMgr.CheatLoadRecord(record, index);

            // The genius tree is reset to the default list with level 0 and a recomputed soul
            // total. These edits go into record_data_dic, which is serialized and saved at the
            // end.
            Dictionary<string, System.Object> genius_data = Json.Deserialize(GameDataPersistance.default_genius_tree_list) as Dictionary<string, System.Object>;
            Dictionary<string, System.Object> gineus_data = record["genius"] as Dictionary<string, System.Object>;
            gineus_data["tree_list"] = genius_data["tree_list"];

            int levelord_total_soul = 50;
            if (record_data.level >= 50)
            {
                levelord_total_soul = 58;
            }
            // Level 10 gives 50*10 + 11*5*2 = 610. Level 51 uses 58 per level, and 51/2 truncates
            // to 25, giving 2958 + 52*25*2 = 5558.
            int total_soul_num = levelord_total_soul * record_data.level + (1 + record_data.level) * (record_data.level / 2) * 2;

            gineus_data["soul"] = total_soul_num;
            gineus_data["level"] = 0;

            if (record_data.isUnlockAllManual)
            {
                TestManual();
                UnLockItem();
            }

            string json_str = Json.Serialize(record_data_dic);
            GameDataPersistance.SetRecordData(json_str);

            GameDataPersistance.SaveData();
        }

        private void TestManual()
        {
            foreach (EquipmentInfo equip_info in ddSystem.manualDataMgr.equip_manual_list)
            {
                ddSystem.manualDataMgr.AddPickupEquip(equip_info.itemName);
            }

            foreach (ItemInfo item_info in ddSystem.manualDataMgr.item_manual_list)
            {
                ddSystem.manualDataMgr.AddPickupItem(item_info.itemName);
            }

            foreach (UIMonsterManual.MonsterInfo monsterInfo in ddSystem.manualDataMgr.monster_manual_list)
            {
                // The integer overload of Random.Range excludes its maximum, so each monster gets
                // between 1 and 29 kills.
                int count = UnityEngine.Random.Range(1, 30);
                for (int i = 0; i < count; i++)
                {
                    ddSystem.manualDataMgr.AddKilledMonster(monsterInfo.monster_name);
                }
            }

            foreach (UIMonsterManual.MonsterInfo bossInfo in ddSystem.manualDataMgr.boss_manual_list)
            {
                int count = UnityEngine.Random.Range(1, 30);
                for (int i = 0; i < count; i++)
                {
                    ddSystem.manualDataMgr.AddKilledBoss(bossInfo.monster_name);
                }
            }
            ddSystem.manualDataMgr.SaveData();
        }

        private void UnLockItem()
        {
            // Every locked equipment and prop is unlocked, then the inspector-listed entities.
            ddSystem.equipMgr.UnLockEquipAndSave(ddSystem.equipMgr.LockList);
            ddSystem.propsMgr.UnLockProps(ddSystem.propsMgr.LockList);

            foreach (string lock_name in lockEntityList)
            {
                ddSystem.gameDataMgr.UnLockEntity(lock_name);
            }

        }
    }

    [Serializable]
    public class RecoverRecordData
    {
        /// <summary>
        /// Compared with the Steam ID of the app owner from the lobby controller.
        /// </summary>
        public ulong steam_id;
        public int gameRound;
        public int nightmare_gameRound;
        public int record_index;
        public int level;
        public bool isUnlockAllManual;
    }
}
