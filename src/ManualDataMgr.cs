/*
 * Keeps the player's bestiary and collection records: which monsters and bosses have been killed
 * and how often, and which items and equipment have been picked up. On Start it finds the DDSystem
 * on its parent and builds display-ordered catalogues of equipment and items from the system's
 * managers. It then reads the saved manual JSON and the saved play records, and keeps only saved
 * names that match a catalogue entry. The Add methods update the lists during play and grant an
 * achievement once a count of distinct names reaches its threshold. SaveData writes all four lists
 * back as JSON and runs when the application quits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

namespace Solvenex
{
    public class ManualDataMgr : MonoBehaviour
    {
        /// <summary>
        /// Thresholds on distinct names: Biologist counts monsters and bosses together, Royal
        /// Treasury counts items, and Collector counts equipment. Each is compared with &gt;=, so
        /// reaching the exact number is enough.
        /// </summary>
        public const int BiologistNum = 85;
        public const int RoyalTreasuryNum = 145;
        public const int CollectorNum = 250;

        /// <summary>
        /// Saved kill counts by monster name; after LoadData the keys are trimmed names that appear
        /// in monster_manual_list.
        /// </summary>
        public Dictionary<string, int> monster_list;
        /// <summary>
        /// Names of picked-up items; because this is a set, picking up the same item again does not
        /// raise the count used for the achievement.
        /// </summary>
        public HashSet<string> item_list;
        public HashSet<string> equip_list;
        /// <summary>
        /// Saved kill counts by boss name, filtered against boss_manual_list the same way as
        /// monster_list.
        /// </summary>
        public Dictionary<string, int> boss_list;

        /// <summary>
        /// Built in Start from the equipment managers in display order. It stays null until Start
        /// runs, and AddPickupEquip skips the achievement check while it is null.
        /// </summary>
        [NonSerialized]
        public List<EquipmentInfo> equip_manual_list;

        /// <summary>
        /// Built in Start from the supply, potion and prop managers; while it is still null,
        /// AddPickupItem skips the achievement check.
        /// </summary>
        [NonSerialized]
        public List<ItemInfo> item_manual_list;

        /// <summary>
        /// Monster and boss catalogues; they are not assigned anywhere in this class, and LoadData
        /// reads them to decide which saved names are kept.
        /// </summary>
        public List<UIMonsterManual.MonsterInfo> monster_manual_list;
        public List<UIMonsterManual.MonsterInfo> boss_manual_list;

        private DDSystem ddSystem;

        private void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // The DDSystem must sit on the parent object; LoadData reads every manager through it,
            // so this has to be assigned first.
            ddSystem = this.transform.parent.GetComponent<DDSystem>();

            // Both lists are created before LoadData, which only appends to them.
            equip_manual_list = new List<EquipmentInfo>();
            item_manual_list = new List<ItemInfo>();

            LoadData();
        }

        /// <summary>
        /// Runs once from Start, and its order matters. The catalogues are built first, then the
        /// saved lists are read and boss kills derived from play records are added. Only after that
        /// are saved names filtered against the catalogues and the achievements checked.
        /// </summary>
        private void LoadData()
        {
            //排序圖鑑
            foreach (EquipmentInfo armor in ddSystem.equipMgr.armors)
            {
                // Each category gets its own pass over the source list, which groups the
                // catalogue: light, normal and heavy armor, then staff, spear, gun, dual sword,
                // bow, single-handed melee and music weapons. An entry whose category is none of
                // these is never added.
                if (armor.category == Equipment.EquipCategory.LIGHT)
                {
                    equip_manual_list.Add(armor);
                }
            }

            foreach (EquipmentInfo armor in ddSystem.equipMgr.armors)
            {
                if (armor.category == Equipment.EquipCategory.NORMAL)
                {
                    equip_manual_list.Add(armor);
                }
            }

            foreach (EquipmentInfo armor in ddSystem.equipMgr.armors)
            {
                if (armor.category == Equipment.EquipCategory.HEAVY)
                {
                    equip_manual_list.Add(armor);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.STAFF)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.SPEAR)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.GUN)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.Dual_Sword)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.Bow)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            foreach (EquipmentInfo weapon in ddSystem.equipMgr.weapons)
            {
                if (weapon.category == Equipment.EquipCategory.Music)
                {
                    equip_manual_list.Add(weapon);
                }
            }

            // Items are appended with no filter, in source order: supplies, potions, active props,
            // then the three passive prop lists.
            foreach (ItemInfo item in ddSystem.supplyMgr.supplies)
            {
                item_manual_list.Add(item);
            }
            foreach (ItemInfo item in ddSystem.potionMgr.potion_prefab_list)
            {
                item_manual_list.Add(item);
            }
            foreach (ItemInfo item in ddSystem.propsMgr.active_props_list)
            {
                item_manual_list.Add(item);
            }
            foreach (ItemInfo item in ddSystem.propsMgr.passive_common_list)
            {
                item_manual_list.Add(item);
            }
            foreach (ItemInfo item in ddSystem.propsMgr.passive_elf_list)
            {
                item_manual_list.Add(item);
            }
            foreach (ItemInfo item in ddSystem.propsMgr.passive_treasure_list)
            {
                item_manual_list.Add(item);
            }


            //讀取資料
            string load_json_text = GameDataPersistance.GetManualData();

            // The saved text is read as an object with a "manual" object. That object holds
            // "monster" and "boss" as name-to-count objects, and "item" and "equipment" as arrays.
            Dictionary<string, object> jsonObject = Json.Deserialize(load_json_text) as Dictionary<string, object>;
            Dictionary<string, object> manual = jsonObject["manual"] as Dictionary<string, object>;
            Dictionary<string, object> some_list;

            //------------------------------------怪物資料

            some_list = manual["monster"] as Dictionary<string, object>;
            monster_list = new Dictionary<string, int>();
            // If "monster" is not an object the list stays empty. Convert.ToInt32 turns whatever
            // number type the parser produced into an int.
            if (some_list != null)
            {
                foreach (KeyValuePair<string, object> pair in some_list)
                {
                    string key = pair.Key;
                    monster_list.Add(key, Convert.ToInt32(pair.Value));
                }
            }

            //-----------------------------------王資料

            some_list = manual["boss"] as Dictionary<string, object>;
            boss_list = new Dictionary<string, int>();
            if (some_list != null)
            {
                foreach (KeyValuePair<string, object> pair in some_list)
                {
                    string key = pair.Key;
                    boss_list.Add(pair.Key, Convert.ToInt32(pair.Value));
                }
            }
            
            //讀取紀錄強制刷新王圖鑑
            string load_record_text = GameDataPersistance.GetRecordData();
            Dictionary<string, object> recordObject = Json.Deserialize(load_record_text) as Dictionary<string, object>;
            // Each play record is an object whose "gameRound" is read as an int.
            List<System.Object> some_list2 = recordObject["record"] as List<System.Object>;

            // Tracks the highest gameRound across all records, starting at 1, so having no
            // records, or only round-1 records, adds no bosses. Example: rounds 1, 3 and 2 give
            // max 3, which takes the second branch and adds three bosses.
            int max = 1;
            for (int i = 0; i < some_list2.Count; i++)
            {
                Dictionary<string, object> jsonObject2 = some_list2[i] as Dictionary<string, object>;
                int num = Convert.ToInt32(jsonObject2["gameRound"]);
                if (num > max)
                {
                    max = num;
                }
            }
            // At max 2, 3, or above 3, a fixed set of boss names is marked as killed; a max above
            // 3 adds six names. AddKilledBoss increments, so each load adds one to each of these
            // counts, and SaveData keeps the result.
            if (max == 2)
            {
                AddKilledBoss("DemonTheLord_P2");
            }
            else if (max == 3)
            {
                AddKilledBoss("DemonTheLord_P2");
                AddKilledBoss("Evil_Earl_P3");
                AddKilledBoss("npc_death");
            }
            else if (max > 3)
            {
                AddKilledBoss("Beettarius_typeC");
                AddKilledBoss("Beettarius_typeD");
                AddKilledBoss("DemonTheLord_P2");
                AddKilledBoss("Evil_Earl_P3");
                AddKilledBoss("Evil_Hunter_P2");
                AddKilledBoss("npc_death");
            }
            //-----------------------------------物品資料

            List<System.Object> some_list3 = manual["item"] as List<System.Object>;
            List<string> tmp_list = some_list3.ConvertAll(x => x.ToString());
            if (some_list3 != null)
            {
                // These five names are added to the saved item names when missing, so they count
                // as picked up once they pass the catalogue filter below.
                if (!tmp_list.Contains("Dumpling"))
                {
                    tmp_list.Add("Dumpling");
                }
                if (!tmp_list.Contains("FireCracker"))
                {
                    tmp_list.Add("FireCracker");
                }
                if (!tmp_list.Contains("Chain of Spirit"))
                {
                    tmp_list.Add("Chain of Spirit");
                }
                if (!tmp_list.Contains("Emergency Kit"))
                {
                    tmp_list.Add("Emergency Kit");
                }
                if (!tmp_list.Contains("Souls Crystal"))
                {
                    tmp_list.Add("Souls Crystal");
                }
                // Building a set drops any name the save listed more than once.
                item_list = new HashSet<string>(tmp_list);
            }
            else
            {
                item_list = new HashSet<string>();
            }

            some_list3 = manual["equipment"] as List<System.Object>;
            List<string> tmp_list2 = some_list3.ConvertAll(x => x.ToString());
            if (some_list3 != null)
            {
                // As with items, the set collapses repeated saved equipment names.
                equip_list = new HashSet<string>(tmp_list2);
            }
            else
            {
                equip_list = new HashSet<string>();
            }


            //檢查重複的怪物列表
            if (monster_list == null)
            {
                monster_list = new Dictionary<string, int>();
            }
            // Rebuilds the kill counts, keyed by trimmed catalogue names. For each catalogue
            // entry, the first saved key whose trimmed text equals the trimmed entry name supplies
            // its count, and saved names with no match are dropped. Example: saved {" Bat": 2}
            // with catalogue entry "Bat" gives {"Bat": 2}. If the catalogue held "Bat" twice, the
            // second entry adds the count again and gives 4.
            Dictionary<string, int> check_list = new Dictionary<string, int>();
            for (int i = 0; i < monster_manual_list.Count; i++)
            {
                var manual_obj = monster_manual_list[i];
                var manual_str = manual_obj.monster_name.Trim();
                foreach (var monster_obj in monster_list.Keys)
                {
                    if (monster_obj.Trim().Equals(manual_str))
                    {
                        if (!check_list.ContainsKey(manual_str))
                        {
                            check_list.Add(manual_str, monster_list[monster_obj]);
                        }
                        else
                        {
                            check_list[manual_str] = check_list[manual_str] + monster_list[monster_obj];
                        }
                        // The break stops at the first matching saved key, so a second saved key
                        // with the same trimmed text is not added.
                        break;
                    }
                }
            }
            // Replaces the loaded counts, so later Add calls and SaveData see only the filtered
            // entries.
            monster_list = new Dictionary<string, int>(check_list);

            //檢查重複的王列表
            if (boss_list == null)
            {
                boss_list = new Dictionary<string, int>();
            }
            // Same filter for bosses: names added from the play records above are kept only if
            // boss_manual_list lists them.
            Dictionary<string, int> check_list2 = new Dictionary<string, int>();
            for (int i = 0; i < boss_manual_list.Count; i++)
            {
                var manual_obj = boss_manual_list[i];
                var manual_str = manual_obj.monster_name.Trim();
                foreach (var monster_obj in boss_list.Keys)
                {
                    if (monster_obj.Trim().Equals(manual_str))
                    {
                        if (!check_list2.ContainsKey(manual_str))
                        {
                            check_list2.Add(manual_str, boss_list[monster_obj]);
                        }
                        else
                        {
                            check_list2[manual_str] = check_list2[manual_str] + boss_list[monster_obj];
                        }
                        break;
                    }
                }
            }
            boss_list = new Dictionary<string, int>(check_list2);

            //增加成就
            if (monster_list.Count + boss_list.Count >= BiologistNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Biologist);
            }

            //檢查重複的物品列表
            if (item_list == null)
            {
                item_list = new HashSet<string>();
            }
            // Items are filtered the same way, but into a set, so a name is kept once however many
            // catalogue entries or saved names match it.
            HashSet<string> check_list3 = new HashSet<string>();
            for (int i = 0; i < item_manual_list.Count; i++)
            {
                var manual_obj = item_manual_list[i];
                var manual_str = manual_obj.itemName.Trim();
                foreach (var item_obj in item_list)
                {
                    if (item_obj.Trim().Equals(manual_str))
                    {
                        check_list3.Add(manual_str);
                        break;
                    }
                }
            }
            item_list = new HashSet<string>(check_list3);
            //增加成就
            if (item_list.Count >= RoyalTreasuryNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Royal_treasury);
            }

            //檢查重複的裝備列表
            if (equip_list == null)
            {
                equip_list = new HashSet<string>();
            }
            // Equipment is matched against the trimmed itemName of each entry in the equipment
            // catalogue built earlier in this method.
            HashSet<string> check_list4 = new HashSet<string>();
            for (int i = 0; i < equip_manual_list.Count; i++)
            {
                var manual_obj = equip_manual_list[i];
                var manual_str = manual_obj.itemName.Trim();
                foreach (var item_obj in equip_list)
                {
                    if (item_obj.Trim().Equals(manual_str))
                    {
                        check_list4.Add(manual_str);
                        break;
                    }
                }
            }
            equip_list = new HashSet<string>(check_list4);
            //增加成就
            if (equip_list.Count >= CollectorNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Collector);
            }
        }

        /// <summary>
        /// Counts one kill: a new name starts at 1 and a known one is incremented. Names are stored
        /// exactly as given, untrimmed. Both dictionaries are created if null because the
        /// achievement check reads both counts.
        /// </summary>
        public void AddKilledMonster(string name)
        {
            if (monster_list == null)
            {
                monster_list = new Dictionary<string, int>();
            }
            if (boss_list == null)
            {
                boss_list = new Dictionary<string, int>();
            }

            if (monster_list.ContainsKey(name))
            {
                monster_list[name]++;
            }
            else
            {
                monster_list.Add(name, 1);
            }
            // If either catalogue is null, the kill is still recorded but the achievement check is
            // skipped.
            if (monster_manual_list == null)
            {
                return;
            }
            if (boss_manual_list == null)
            {
                return;
            }
            //增加成就
            if (monster_list.Count + boss_list.Count >= BiologistNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Biologist);
            }
        }

        /// <summary>
        /// Adding a name already in the set changes nothing, so the achievement count grows only on
        /// new names.
        /// </summary>
        public void AddPickupItem(string name)
        {
            if (item_list == null)
            {
                item_list = new HashSet<string>();
            }
            item_list.Add(name);
            // item_manual_list is null until Start, so pickups recorded before then skip the
            // achievement check.
            if (item_manual_list == null)
            {
                return;
            }
            //增加成就
            if (item_list.Count >= RoyalTreasuryNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Royal_treasury);
            }
        }

        public void AddPickupEquip(string name)
        {
            if (equip_list == null)
            {
                equip_list = new HashSet<string>();
            }
            equip_list.Add(name);
            if (equip_manual_list == null)
            {
                return;
            }
            //增加成就
            if (equip_list.Count >= CollectorNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Collector);
            }
        }

        /// <summary>
        /// Mirrors AddKilledMonster for bosses. LoadData also calls it for names derived from the
        /// play records, before the boss list is filtered.
        /// </summary>
        public void AddKilledBoss(string name)
        {
            if (boss_list == null)
            {
                boss_list = new Dictionary<string, int>();
            }
            if (monster_list == null)
            {
                monster_list = new Dictionary<string, int>();
            }

            if (boss_list.ContainsKey(name))
            {
                boss_list[name]++;
            }
            else
            {
                boss_list.Add(name, 1);
            }
            if (monster_manual_list == null)
            {
                return;
            }
            if (boss_manual_list == null)
            {
                return;
            }
            //增加成就
            if (monster_list.Count + boss_list.Count >= BiologistNum && ddSystem != null)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Biologist);
            }
        }

        /// <summary>
        /// Builds the same shape LoadData reads back. "manual" holds the "monster" and "boss"
        /// dictionaries, "item" and "equipment" as lists because JSON has no set type, and a "time"
        /// string in local time formatted year/month/day hour:minute.
        /// </summary>
        public void SaveData()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            Dictionary<string, object> sub_dict = new Dictionary<string, object>();

            sub_dict["monster"] = monster_list;
            if (item_list == null)
            {
                sub_dict["item"] = new List<String>();
            }
            else
            {
                sub_dict["item"] = new List<String>(item_list);
            }
            if (equip_list == null)
            {
                sub_dict["equipment"] = new List<String>();
            }
            else
            {
                sub_dict["equipment"] = new List<String>(equip_list);
            }

            sub_dict["boss"] = boss_list;
            sub_dict["time"] = (DateTime.Now).ToString("yyyy/MM/dd HH:mm");

            dict["manual"] = sub_dict;

            string save_json_text = Json.Serialize(dict);
            // The full JSON is also written to the Unity log on every save.
            Debug.Log(save_json_text);

            GameDataPersistance.SetManualData(save_json_text);
        }

        /// <summary>
        /// Progress from the session is stored when the application exits, or earlier only if
        /// SaveData is called directly.
        /// </summary>
        private void OnApplicationQuit()
        {
            SaveData();
        }
    }
}
