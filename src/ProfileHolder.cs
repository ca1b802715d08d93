/*
 * Holds the saved state of a run: stage position and seed, per-hero data, controller types, and
 * per-stage tables for chests, NPCs, side branches, placed items and used potions. GetProfile
 * flattens it into a tree of Dictionary<string, object> and lists under a single "profile" key.
 * SetProfile reads that tree back, converting leaf values with System.Convert. Each nested type
 * (HeroData, EquipmentData, SubBranchInfo, ItemInfo) pairs a to-dictionary method with a
 * from-object constructor or setter, plus a copy constructor used by the ProfileHolder copy
 * constructor. The Stage Key methods are get-with-default and add-or-replace accessors for the
 * per-stage tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Solvenex
{
    public class ProfileHolder
    {
        public int stageSeed;
        public StageLevel stageLevel;
        public StageType stageType;
        public int stageIndex;
        public string lastStage;
        public string curStage;
        public int roomIndex;
        public bool isKillMonster;
        public bool isStartChallenge;
        public Dictionary<string, object> challengeData;

        public List<ProfileHolder.HeroData> hero_list;
        public List<ControllerType> type_list;

        /// <summary>
        /// Keyed by object name; Altar stores false here once used, and a name never stored reads
        /// as true.
        /// </summary>
        public Dictionary<string, bool> stage_chest_state;
        /// <summary>
        /// Keyed by NPC name; a missing name reads as 0, the same as a stored 0.
        /// </summary>
        public Dictionary<string, int> stage_npc_state;
        public Dictionary<string, SubBranchInfo> stage_subBranch_state;
        public Dictionary<string, List<ItemInfo>> stage_item_list;

        public bool isInRoom;
        public List<string> usedPotionList;

        public ProfileHolder()
        {
            lastStage = string.Empty;
            curStage = string.Empty;
            hero_list = new List<ProfileHolder.HeroData>();
            type_list = new List<ControllerType>();
            stage_chest_state = new Dictionary<string, bool>();
            stage_npc_state = new Dictionary<string, int>();
            stage_subBranch_state = new Dictionary<string, SubBranchInfo>();
            stage_item_list = new Dictionary<string, List<ItemInfo>>();
            usedPotionList = new List<string>();
            challengeData = new Dictionary<string, object>();
        }

        /// <summary>
        /// Builds new collections rather than sharing the source's, so editing the copy's lists or
        /// tables leaves the source unchanged; heroes, branch infos and item infos go through their
        /// own copy constructors.
        /// </summary>
        public ProfileHolder(ProfileHolder profile_copy)
        {            
            stageSeed = profile_copy.stageSeed;
            stageLevel = profile_copy.stageLevel;
            stageIndex = profile_copy.stageIndex;
            lastStage = profile_copy.lastStage;
            curStage = profile_copy.curStage;
            roomIndex = profile_copy.roomIndex;
            isKillMonster = profile_copy.isKillMonster;
            isStartChallenge = profile_copy.isStartChallenge;
            hero_list = new List<HeroData>();
            foreach (var hero_data in profile_copy.hero_list)
            {
                hero_list.Add(new HeroData(hero_data));
            }
            type_list = new List<ControllerType>(profile_copy.type_list);
            stage_chest_state = new Dictionary<string, bool>(profile_copy.stage_chest_state);
            stage_npc_state = new Dictionary<string, int>(profile_copy.stage_npc_state);
            stage_subBranch_state = new Dictionary<string, SubBranchInfo>();
            foreach (var branch_name in profile_copy.stage_subBranch_state.Keys)
            {
                stage_subBranch_state.Add(branch_name, new SubBranchInfo(profile_copy.stage_subBranch_state[branch_name]));
            }
            stage_item_list = new Dictionary<string, List<ItemInfo>>();
            foreach (var stage_name in profile_copy.stage_item_list.Keys)
            {
                List<ItemInfo> item_info_temp = new List<ItemInfo>();
                var item_info_list = profile_copy.stage_item_list[stage_name];
                foreach (var item_info in item_info_list)
                {
                    item_info_temp.Add(new ItemInfo(item_info));
                }
                stage_item_list.Add(stage_name, item_info_temp);
            }
            isInRoom = profile_copy.isInRoom;
            usedPotionList = new List<string>(profile_copy.usedPotionList);
        }

        /// <summary>
        /// isCanLoadProfile is not kept on the object; the caller supplies it per save and it is
        /// written only into the output.
        /// </summary>
        public object GetProfile(bool isCanLoadProfile)
        {
            Dictionary<string, object> data_dict = new Dictionary<string, object>();
            Dictionary<string, object> profile_dict = new Dictionary<string, object>();

            profile_dict["stageSeed"] = stageSeed;
            profile_dict["lastStage"] = lastStage;
            profile_dict["curStage"] = curStage;
            profile_dict["isKillMonster"] = isKillMonster;
            profile_dict["isStartChallenge"] = isStartChallenge;
            // challengeData, the chest and NPC tables, usedPotionList and each hero's item_dict
            // are placed in the tree as the live collections, not copies, so changing them before
            // the tree is serialized changes what gets saved.
            profile_dict["challengeData"] = challengeData;

            List<object> hero_list_dict = new List<object>();

            foreach (var hero_item in hero_list)
            {
                hero_list_dict.Add(hero_item.GetHeroData());
            }

            profile_dict["hero_list"] = hero_list_dict;

            // Enums are stored as ints; SetProfile casts them back, so reordering StageLevel or
            // ControllerType members changes what saved numbers mean.
            profile_dict["stageLevel"] = (int)stageLevel;
            profile_dict["stageIndex"] = stageIndex;
            profile_dict["roomIndex"] = roomIndex;
            profile_dict["isInRoom"] = isInRoom;

            List<int> control_type_dict = new List<int>();

            foreach (ControllerType control_item in type_list)
            {
                control_type_dict.Add((int)control_item);
            }

            profile_dict["type_list"] = control_type_dict;

            profile_dict["isCanLoadProfile"] = isCanLoadProfile;
            profile_dict["stageChestState"] = stage_chest_state;
            profile_dict["stageNPCState"] = stage_npc_state;

            Dictionary<string, object> stage_subBranch_info = new Dictionary<string, object>();

            foreach (var subBranch in stage_subBranch_state.Keys)
            {
                stage_subBranch_info.Add(subBranch, stage_subBranch_state[subBranch].GetSubBranchInfo());
            }

            profile_dict["stageSubBranchInfo"] = stage_subBranch_info;

            Dictionary<string, object> stage_item_info = new Dictionary<string, object>();
            foreach (var stage_name in stage_item_list.Keys)
            {
                var item_list = stage_item_list[stage_name];
                List<object> item_info_list = new List<object>();
                foreach (var item in item_list)
                {
                    item_info_list.Add(item.GetItemInfo());
                }
                stage_item_info.Add(stage_name, item_info_list);
            }

            profile_dict["stageItemInfo"] = stage_item_info;

            // The tree also carries the global statistics singleton's data, which SetProfile hands
            // back to that singleton rather than storing here.
            var statistics_info = StatisticsData.Instance.GetStatisticsData();
            profile_dict["StatisticsDataInfo"] = statistics_info;

            // Local time to the minute in year/month/day hour:minute form.
            profile_dict["time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm");

            profile_dict["usedPotionList"] = usedPotionList;

            data_dict["profile"] = profile_dict;
            return data_dict;
        }

        /// <summary>
        /// Expects the deserialized form of GetProfile's tree, with nested values arriving as
        /// Dictionary&lt;string, object&gt; and List&lt;object&gt;. GetProfile's direct output
        /// holds typed collections such as List&lt;int&gt; and Dictionary&lt;string, bool&gt;,
        /// which these as-casts would turn into null. The keys read without a ContainsKey check are
        /// required and throw when missing. Optional tables missing from the data are reset to
        /// empty, except challengeData, which keeps its current value.
        /// </summary>
        public void SetProfile(object data_obj)
        {
            Dictionary<string, object> data_dict = data_obj as Dictionary<string, object>;

            Dictionary<string, object> profile_dict = data_dict["profile"] as Dictionary<string, object>;

            // System.Convert accepts any numeric type a deserializer may produce, e.g. a long 7 or
            // a double 7.0 both load as 7.
            stageSeed = System.Convert.ToInt32(profile_dict["stageSeed"]);
            lastStage = System.Convert.ToString(profile_dict["lastStage"]);
            curStage = System.Convert.ToString(profile_dict["curStage"]);
            stageLevel = (StageLevel)System.Convert.ToInt32(profile_dict["stageLevel"]);
            stageIndex = System.Convert.ToInt32(profile_dict["stageIndex"]);
            roomIndex = System.Convert.ToInt32(profile_dict["roomIndex"]);
            isKillMonster = System.Convert.ToBoolean(profile_dict["isKillMonster"]);
            isStartChallenge = System.Convert.ToBoolean(profile_dict["isStartChallenge"]);
            isInRoom = System.Convert.ToBoolean(profile_dict["isInRoom"]);

            if (profile_dict.ContainsKey("challengeData"))
            {
                challengeData = profile_dict["challengeData"] as Dictionary<string, object>;
            }

            // Tables are rebuilt into fresh dictionaries, replacing whatever this object held
            // before.
            if (profile_dict.ContainsKey("stageChestState"))
            {
                var chest_info_dict = profile_dict["stageChestState"] as Dictionary<string, object>;
                stage_chest_state = new Dictionary<string, bool>();
                foreach (var key in chest_info_dict.Keys)
                {
                    stage_chest_state.Add(key, System.Convert.ToBoolean(chest_info_dict[key]));
                }
            }
            else
            {
                stage_chest_state = new Dictionary<string, bool>();
            }

            if (profile_dict.ContainsKey("stageNPCState"))
            {
                var npc_info_dict = profile_dict["stageNPCState"] as Dictionary<string, object>;
                stage_npc_state = new Dictionary<string, int>();
                foreach (var key in npc_info_dict.Keys)
                {
                    stage_npc_state.Add(key, System.Convert.ToInt32(npc_info_dict[key]));
                }
            }
            else
            {
                stage_npc_state = new Dictionary<string, int>();
            }

            if (profile_dict.ContainsKey("stageSubBranchInfo"))
            {
                var subBranch_info_dict = profile_dict["stageSubBranchInfo"] as Dictionary<string, object>;
                stage_subBranch_state = new Dictionary<string, SubBranchInfo>();
                foreach (var key in subBranch_info_dict.Keys)
                {
                    stage_subBranch_state.Add(key, new SubBranchInfo(subBranch_info_dict[key]));
                }
            }
            else
            {
                stage_subBranch_state = new Dictionary<string, SubBranchInfo>();
            }

            if (profile_dict.ContainsKey("stageItemInfo"))
            {
                var stage_item_info_dict = profile_dict["stageItemInfo"] as Dictionary<string, object>;
                stage_item_list = new Dictionary<string, List<ItemInfo>>();

                foreach (var key in stage_item_info_dict.Keys)
                {
                    var item_list = stage_item_info_dict[key] as List<object>;
                    List<ItemInfo> item_info_list = new List<ItemInfo>();
                    foreach (var item in item_list)
                    {
                        item_info_list.Add(new ItemInfo(item));
                    }
                    stage_item_list.Add(key, item_info_list);
                }
            }
            else
            {
                stage_item_list = new Dictionary<string, List<ItemInfo>>();
            }

            // Without this key the statistics singleton keeps its current data.
            if (profile_dict.ContainsKey("StatisticsDataInfo"))
            {
                StatisticsData.Instance.SetStatisticsData(profile_dict["StatisticsDataInfo"]);
            }

            // The existing list is cleared rather than appended to, so loading twice does not
            // duplicate heroes.
            if (hero_list == null)
            {
                hero_list = new List<HeroData>();
            }
            else
            {
                hero_list.Clear();
            }
            List<object> hero_list_dict = profile_dict["hero_list"] as List<object>;

            for (int i = 0; i<hero_list_dict.Count; i++)
            {
                // A fresh HeroData is used for each entry because SetHeroData adds to item_dict
                // without clearing it.
                HeroData hero = new HeroData();
                hero.SetHeroData(hero_list_dict[i]);
                hero_list.Add(hero);
            }

            List<object> control_list_dict = profile_dict["type_list"] as List<object>;

            if (type_list == null)
            {
                type_list = new List<ControllerType>();
            }
            else
            {
                type_list.Clear();
            }

            foreach (var control_item in control_list_dict)
            {
                // No range check: a stored number with no matching ControllerType member still
                // casts to an undefined enum value.
                ControllerType type = (ControllerType)System.Convert.ToInt32(control_item);
                type_list.Add(type);
            }

            if (profile_dict.ContainsKey("usedPotionList"))
            {
                List<object> used_potion_dict = profile_dict["usedPotionList"] as List<object>;

                if (usedPotionList == null)
                {
                    usedPotionList = new List<string>();
                }
                else
                {
                    usedPotionList.Clear();
                }

                foreach (var potion_name in used_potion_dict)
                {
                    usedPotionList.Add(System.Convert.ToString(potion_name));
                }
            }
            else
            {
                usedPotionList = new List<string>();
            }
        }

        #region Stage Key
        /// <summary>
        /// Adds or replaces the entry; calling with only a name stores true.
        /// </summary>
        public void SetCurStageChest(string chest_name, bool isHad = true)
        {
            if (stage_chest_state.ContainsKey(chest_name))
            {
                stage_chest_state[chest_name] = isHad;
            }
            else
            {
                stage_chest_state.Add(chest_name, isHad);
            }
        }

        /// <summary>
        /// An unknown name returns true, the same result as a name stored with the default isHad.
        /// </summary>
        public bool GetCurStageChestState(string chest_name)
        {
            if (stage_chest_state.ContainsKey(chest_name))
            {
                return stage_chest_state[chest_name];
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Adds or replaces; the default index 0 is also what GetCurStageNPCState returns for an
        /// absent name.
        /// </summary>
        public void SetCurStageNPC(string npc_name, int index = 0)
        {
            if (stage_npc_state.ContainsKey(npc_name))
            {
                stage_npc_state[npc_name] = index;
            }
            else
            {
                stage_npc_state.Add(npc_name, index);
            }
        }

        public int GetCurStageNPCState(string npc_name)
        {
            if (stage_npc_state.ContainsKey(npc_name))
            {
                return stage_npc_state[npc_name];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Removing an absent name does nothing.
        /// </summary>
        public void RemoveCurStageNPCState(string npc_name)
        {
            if (stage_npc_state.ContainsKey(npc_name))
            {
                stage_npc_state.Remove(npc_name);
            }
        }

        /// <summary>
        /// SubBranchInfo is a struct, so this returns a copy; changing its fields does not update
        /// the table, which needs SetSubBranchInfo.
        /// </summary>
        public SubBranchInfo GetSubBranchInfo(string branch_name)
        {
            if (stage_subBranch_state.ContainsKey(branch_name))
            {
                return stage_subBranch_state[branch_name];
            }
            else
            {
                // An unknown branch reads as door not opened and monsters not killed.
                return new SubBranchInfo(false, false);
            }
        }

        /// <summary>
        /// Replaces the whole entry, so omitted flags become false: SetSubBranchInfo("b", true)
        /// clears a previously stored isKillMonster of true.
        /// </summary>
        public void SetSubBranchInfo(string branch_name, bool isOpened = false, bool isKillMon = false)
        {
            SubBranchInfo info = new SubBranchInfo(isOpened, isKillMon);
            if (stage_subBranch_state == null)
            {
                stage_subBranch_state = new Dictionary<string, SubBranchInfo>();
            }
            if (stage_subBranch_state.ContainsKey(branch_name))
            {
                stage_subBranch_state[branch_name] = info;
            }
            else
            {
                stage_subBranch_state.Add(branch_name, info);
            }
        }
        #endregion

        #region player data
        /// <summary>
        /// Saved form of a weapon or armor. new EquipmentData() yields a null name, seed 0 and
        /// enchant_attr_index 0, not the -1 used when the key is missing from loaded data.
        /// </summary>
        public struct EquipmentData
        {
            public string name;
            public int seed;
            public int enchant_attr_index;
            public float cur_cd;
            /// <summary>
            /// name and seed are required; enchant_attr_index falls back to -1 and cur_cd to 0 when
            /// absent.
            /// </summary>
            public EquipmentData(object data_obj)
            {
                Dictionary<string, object> data_dict = data_obj as Dictionary<string, object>;
                name = System.Convert.ToString(data_dict["name"]);
                seed = System.Convert.ToInt32(data_dict["seed"]);
                if (data_dict.ContainsKey("enchant_attr_index"))
                {
                    enchant_attr_index = System.Convert.ToInt32(data_dict["enchant_attr_index"]);
                }
                else
                {
                    enchant_attr_index = -1;
                }
                if (data_dict.ContainsKey("cur_cd"))
                {
                    cur_cd = System.Convert.ToSingle(data_dict["cur_cd"]);
                }
                else
                {
                    cur_cd = 0.0f;
                }
            }

            public EquipmentData(string name, int seed, int enchant_attr_index, float cd)
            {
                this.name = name;
                this.seed = seed;
                this.enchant_attr_index = enchant_attr_index;
                this.cur_cd = cd;
            }

            public EquipmentData(EquipmentData equip_data)
            {
                name = equip_data.name;
                seed = equip_data.seed;
                enchant_attr_index = equip_data.enchant_attr_index;
                cur_cd = equip_data.cur_cd;
            }

            public object GetEquipData()
            {
                return new Dictionary<string, object>() {
                    { "name", name },
                    { "seed", seed },
                    { "enchant_attr_index", enchant_attr_index },
                    { "cur_cd", cur_cd }
                };
            }
        }

        /// <summary>
        /// Saved state of one hero. sync_seed is stored under the key "humanAppearentDNA", soulNum
        /// under "soul", and base_hp inside the properties dictionary as "baseHP".
        /// </summary>
        public class HeroData
        {
            public Creature.PropertiesInspector properties;
            public int base_hp;
            public int sync_seed;
            public int cd;
            public EquipmentData weapon;
            public EquipmentData armor;
            public int money;
            public int soulNum;
            public Dictionary<string, int> item_dict;
            public int recordIndex;
            public string unique_id;
            public bool isFreeToBuy;

            public HeroData()
            {
                properties = new Creature.PropertiesInspector();
                item_dict = new Dictionary<string, int>();
                weapon = new EquipmentData();
                armor = new EquipmentData();
            }

            /// <summary>
            /// Properties go onto a new inspector and item_dict into a new dictionary, so the copy
            /// does not share them with the source.
            /// </summary>
            public HeroData(HeroData heroData_copy)
            {
                properties = new Creature.PropertiesInspector();
                properties.SetProperties(heroData_copy.properties);
                base_hp = heroData_copy.base_hp;
                sync_seed = heroData_copy.sync_seed;
                cd = heroData_copy.cd;
                weapon = new EquipmentData(heroData_copy.weapon);
                armor = new EquipmentData(heroData_copy.armor);
                money = heroData_copy.money;
                soulNum = heroData_copy.soulNum;
                item_dict = new Dictionary<string, int>(heroData_copy.item_dict);
                recordIndex = heroData_copy.recordIndex;
                unique_id = heroData_copy.unique_id;
                isFreeToBuy = heroData_copy.isFreeToBuy;
            }

            /// <summary>
            /// Must run on an instance with an empty item_dict, as SetProfile ensures by using new
            /// HeroData(); a name already present makes Add throw. properties, humanAppearentDNA,
            /// cd, weapon, armor, money, soul, item_dict and recordIndex are required keys.
            /// </summary>
            public void SetHeroData(object heroData_obj)
            {
                Dictionary<string, object> heroData_dict = heroData_obj as Dictionary<string, object>;
                SetProperties(heroData_dict["properties"]);
                sync_seed = System.Convert.ToInt32(heroData_dict["humanAppearentDNA"]);
                cd = System.Convert.ToInt32(heroData_dict["cd"]);
                weapon = new EquipmentData(heroData_dict["weapon"]);
                armor = new EquipmentData(heroData_dict["armor"]);
                money = System.Convert.ToInt32(heroData_dict["money"]);
                soulNum = System.Convert.ToInt32(heroData_dict["soul"]);
                Dictionary<string, object> item_dict_object = heroData_dict["item_dict"] as Dictionary<string, object>;
                foreach (var item_name in item_dict_object.Keys)
                {
                    item_dict.Add(item_name, System.Convert.ToInt32(item_dict_object[item_name]));
                }
                recordIndex = System.Convert.ToInt32(heroData_dict["recordIndex"]);

                // The fallback id is the lobby controller's current UniqueId at load time, not one
                // read from the data.
                if (heroData_dict.ContainsKey("unique_id"))
                {
                    unique_id = System.Convert.ToString(heroData_dict["unique_id"]);
                }
                else
                {
                    // 兼容旧存档
                    unique_id = NetworkMgr.gameLobbyCtrl.UniqueId;
                }

                if (heroData_dict.ContainsKey("isFreeToBuy"))
                {
                    isFreeToBuy = System.Convert.ToBoolean(heroData_dict["isFreeToBuy"]);
                }
                else
                {
                    // 兼容旧存档
                    isFreeToBuy = false;
                }
            }

            public object GetHeroData()
            {
                return new Dictionary<string, object>() {
                    { "properties", GetProperties() },
                    { "humanAppearentDNA", sync_seed},
                    { "cd", cd },
                    { "weapon", weapon.GetEquipData() },
                    { "armor", armor.GetEquipData() },
                    { "money", money },
                    { "soul", soulNum },
                    { "item_dict", item_dict },
                    { "recordIndex", recordIndex },
                    { "unique_id", unique_id },
                    { "isFreeToBuy", isFreeToBuy }
                };
            }

            /// <summary>
            /// base_hp is a HeroData field but is saved in this dictionary, and SetProperties reads
            /// it back from here.
            /// </summary>
            private object GetProperties()
            {
                return new Dictionary<string, object>() {
                    { "maxHp", properties.maxHp },
                    { "currentHp", properties.CurrentHp },
                    { "attack", properties.attack },
                    { "critical", properties.critical },
                    { "defence", properties.defence },
                    { "whiteHp", properties.WhiteHp },
                    { "baseHP", base_hp },
                };
            }

            /// <summary>
            /// Replaces the inspector with a new one instead of updating the existing one; all
            /// seven keys are required.
            /// </summary>
            private void SetProperties(object proper_obj)
            {
                properties = new Creature.PropertiesInspector();

                Dictionary<string, object> proper_dict = proper_obj as Dictionary<string, object>;

                properties.maxHp = System.Convert.ToInt32(proper_dict["maxHp"]);
                properties.CurrentHp = System.Convert.ToInt32(proper_dict["currentHp"]);
                properties.attack = System.Convert.ToInt32(proper_dict["attack"]);
                properties.critical = System.Convert.ToInt32(proper_dict["critical"]);
                properties.defence = System.Convert.ToInt32(proper_dict["defence"]);
                properties.WhiteHp = System.Convert.ToInt32(proper_dict["whiteHp"]);
                base_hp = System.Convert.ToInt32(proper_dict["baseHP"]);
            }
        }
        #endregion

        #region others
        /// <summary>
        /// Per-branch flags for whether the door has been opened and the monsters killed.
        /// </summary>
        public struct SubBranchInfo
        {
            public bool isHadOpenDoor;
            public bool isKillMonster;

            public SubBranchInfo(bool isHadOpen, bool isKill)
            {
                isHadOpenDoor = isHadOpen;
                isKillMonster = isKill;
            }

            public SubBranchInfo(SubBranchInfo subBranchInfo_copy)
            {
                isHadOpenDoor = subBranchInfo_copy.isHadOpenDoor;
                isKillMonster = subBranchInfo_copy.isKillMonster;
            }

            /// <summary>
            /// Both keys are required; a missing one throws.
            /// </summary>
            public SubBranchInfo(object data_obj)
            {
                Dictionary<string, object> data_dict = data_obj as Dictionary<string, object>;
                isHadOpenDoor = System.Convert.ToBoolean(data_dict["isHadOpenDoor"]);
                isKillMonster = System.Convert.ToBoolean(data_dict["isKillMonster"]);
            }

            public object GetSubBranchInfo()
            {
                return new Dictionary<string, object>() {
                    { "isHadOpenDoor", isHadOpenDoor },
                    { "isKillMonster", isKillMonster },
                };
            }
        }

        /// <summary>
        /// Position is held as three private floats and exposed through Position, so it is saved as
        /// separate "x", "y" and "z" entries.
        /// </summary>
        public struct ItemInfo
        {
            public string name;
            private float x, y, z;
            public int seed;
            public float cur_cd;
            public int enchant_attr_index;
            
            /// <summary>
            /// seed and enchant_index default to -1 and cd to 0.
            /// </summary>
            public ItemInfo(string name, Vector3 pos, int seed = -1, float cd = 0, int enchant_index = -1)
            {
                this.name = name;
                x = pos.x;
                y = pos.y;
                z = pos.z;
                this.seed = seed;
                cur_cd = cd;
                enchant_attr_index = enchant_index;
            }

            /// <summary>
            /// name, seed, x, y and z are required; cur_cd falls back to 0 and enchant_attr_index
            /// to -1 when absent.
            /// </summary>
            public ItemInfo(object data_obj)
            {
                Dictionary<string, object> item_info_dict = data_obj as Dictionary<string, object>;
                name = System.Convert.ToString(item_info_dict["name"]);
                seed = System.Convert.ToInt32(item_info_dict["seed"]);
                x = System.Convert.ToSingle(item_info_dict["x"]);
                y = System.Convert.ToSingle(item_info_dict["y"]);
                z = System.Convert.ToSingle(item_info_dict["z"]);
                if (item_info_dict.ContainsKey("cur_cd"))
                {
                    cur_cd = System.Convert.ToSingle(item_info_dict["cur_cd"]);
                }
                else
                {
                    cur_cd = 0.0f;
                }

                if (item_info_dict.ContainsKey("enchant_attr_index"))
                {
                    enchant_attr_index = System.Convert.ToInt32(item_info_dict["enchant_attr_index"]);
                }
                else
                {
                    enchant_attr_index = -1;
                }
            }

            public ItemInfo(ItemInfo itemInfo_copy)
            {
                name = itemInfo_copy.name;
                // Position rebuilds a Vector3 from the same three floats, so the copy gets
                // identical coordinates.
                x = itemInfo_copy.Position.x;
                y = itemInfo_copy.Position.y;
                z = itemInfo_copy.Position.z;
                seed = itemInfo_copy.seed;
                cur_cd = itemInfo_copy.cur_cd;
                enchant_attr_index = itemInfo_copy.enchant_attr_index;
            }

            public Vector3 Position
            {
                get
                {
                    return new Vector3(x, y, z);
                }
            }

            public object GetItemInfo()
            {
                return new Dictionary<string, object>() {
                    {"name",name},
                    { "seed", seed },
                    { "x",x},
                    { "y",y},
                    { "z",z},
                    { "cur_cd", cur_cd },
                    { "enchant_attr_index", enchant_attr_index }
                };
            }
        }

        #endregion
    }
}
