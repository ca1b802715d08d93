/*
 * Keeps the game's weapon and armor catalogs, tracks which locked items have been unlocked, and
 * picks and spawns equipment over the network. Start caches the DDSystem component on the scene
 * object named "system", builds lock_list from catalog items whose isCanDrop is false, and copies
 * weapons and armors into per-run drop lists. ResetAllData repeats that copy, rebuilds lock_list
 * and clears the spawn counts. Most filtering methods read a drop list through
 * GetDropEquipmentList, pass each entry through IsCanDrop (lock state, stage-type unlock, Cthulhu
 * pool exclusion) and then compare drop conditions with the current round and stage. Spawning
 * methods pick an entry and call PhotonNetwork.Instantiate with its itemName as the prefab name,
 * then strip Unity's "(Clone)" suffix; most unlock methods also persist through gameDataMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Solvenex
{
    /// <summary>
    /// As a MonoBehaviour this gets its Start call from Unity before its first frame update; until
    /// then ddSystem and both drop lists are null, so the filtering and PVP methods here need Start
    /// to have run first.
    /// </summary>
    public class EquipmentMgr : MonoBehaviour
    {
        /// <summary>
        /// Every round, stage, PVP and save query in this class goes through this reference, so any
        /// method touching gameDataMgr, stageCtrl or pvpMgr depends on Start having found it.
        /// </summary>
        private DDSystem ddSystem;

        /// <summary>
        /// 强化属性介绍
        /// </summary>
        [System.NonSerialized]
        public DictionaryOfGameLanguageAndString appendAttributeIntro;
        /// <summary>
        /// 属性类型名字列表
        /// </summary>
        [System.NonSerialized]
        public List<DictionaryOfGameLanguageAndString> attributeTypeNameList;

        /// <summary>
        /// Full weapon catalog: the weapon drop list is copied from it, spawning by name searches
        /// it, and UnlockDailyTaskRewardWeapon appends to it.
        /// </summary>
        public List<EquipmentInfo> weapons;
        /// <summary>
        /// Full armor catalog, used the same way as weapons for the armor side, including the
        /// daily-task armor unlock.
        /// </summary>
        public List<EquipmentInfo> armors;
        /// <summary>
        /// IsCanDrop refuses any item whose itemName matches an entry here, so these items come out
        /// only through GetCthulhuWeaponByRandom.
        /// </summary>
        public List<EquipmentInfo> cthulhu_weapons; //克苏鲁武器
        /// <summary>
        /// Read only by GetOutCropArmorByRandom, which spawns from it with no lock or condition
        /// checks.
        /// </summary>
        public List<EquipmentInfo> outcrop_armors; //山头武器
        /// <summary>
        /// Filtered by GetWeaponByRandom_MysteriousSmithInShop against round and exact stage level;
        /// this class returns the filtered list and does not spawn from it.
        /// </summary>
        public List<EquipmentInfo> mysteriousSmithInShop_weapons; //厌战铁匠武器

        /// <summary>
        /// Every spawn in this class places the new object at this position with
        /// Quaternion.identity.
        /// </summary>
        private Vector3 born_pos = new Vector3(-50, -50, 0);//装备生成初始点

        /// <summary>
        /// Filled only by ResetUnLockEquip, weapons first and then armors, with catalog entries
        /// whose isCanDrop is false; the name-based unlock methods search only this list, so a name
        /// missing from it is not added to unLock_list.
        /// </summary>
        List<EquipmentInfo> lock_list;//未解锁列表
        /// <summary>
        /// The two drop lists are copies, not the catalogs: PVPChangeDropEquipmentList can swap in
        /// a filtered list, and ResetAllData puts a full copy back.
        /// </summary>
        List<EquipmentInfo> weapons_drop_list;//武器掉落表
        List<EquipmentInfo> armors_drop_list;//防具掉落表
        /// <summary>
        /// IsCanDrop lets a locked item through only when it is in this list, and IsUnLock, the
        /// Cthulhu pool and the smith pool all compare names against it.
        /// </summary>
        List<EquipmentInfo> unLock_list;//解锁列表

        /// <summary>
        /// Compared with UnityEngine.Random.Range(0, 100), which yields 0 to 99: at 33, the 33
        /// rolls 0 to 32 give a weapon, so the chance is 33 in 100. A value of 0 turns random
        /// weapon drops off, and 100 or more makes every roll a weapon, unless a daily task decides
        /// first.
        /// </summary>
        public int weapon_percent = 33; //武器出现概率33%

        /// <summary>
        /// Gives the private lists, the weapon and armor lists and SpawnEquipDict non-null defaults
        /// so Clear, Add and lookups work before Start; cthulhu_weapons, outcrop_armors, the smith
        /// list and the two daily-task lists get no default here.
        /// </summary>
        public EquipmentMgr()
        {
            this.weapons = new List<EquipmentInfo>();

            this.armors = new List<EquipmentInfo>();

            this.lock_list = new List<EquipmentInfo>();

            this.unLock_list = new List<EquipmentInfo>();

            this.SpawnEquipDict = new Dictionary<string, int>();
        }

        //每日任务解锁装备表
        public List<EquipmentInfo> dailyTaskRewardWeaponList;
        /// <summary>
        /// The two daily-task lists feed UnlockDailyTaskRewardWeapon and UnlockDailyTaskRewardArmor
        /// and the two GetDailyReward methods at the end of the class.
        /// </summary>
        public List<EquipmentInfo> dailyTaskRewardArmorList;

        /// <summary>
        /// Hands out the live lock_list, not a copy, so anything a caller adds or removes changes
        /// every later lock check in this class.
        /// </summary>
        public List<EquipmentInfo> LockList
        {
            get
            {
                return this.lock_list;
            }
        }

        /// <summary>
        /// Counts spawns per itemName, filled only through AddSpwanEquip; no spawn method in this
        /// class records into it, so callers that want counts must call AddSpwanEquip themselves.
        /// ResetAllData clears it.
        /// </summary>
        public Dictionary<string, int> SpawnEquipDict { get; protected set; }

        void Start()
        {
            // GameObject.Find returns null when no active object is named "system", and
            // GetComponent would then throw, leaving the rest of Start undone.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            ResetUnLockEquip();


            // UITextCtrl.Instance must already be set up when this Start runs. The attribute names
            // go in a fixed order (atk_str, def_str, hp_str, ct_str, cd_str, speed_str), so
            // positions 0 to 5 of attributeTypeNameList refer to those texts.
            appendAttributeIntro = UITextCtrl.Instance.enchant_str;
            attributeTypeNameList = new List<DictionaryOfGameLanguageAndString>();
            attributeTypeNameList.Add(UITextCtrl.Instance.atk_str);
            attributeTypeNameList.Add(UITextCtrl.Instance.def_str);
            attributeTypeNameList.Add(UITextCtrl.Instance.hp_str);
            attributeTypeNameList.Add(UITextCtrl.Instance.ct_str);
            attributeTypeNameList.Add(UITextCtrl.Instance.cd_str);
            attributeTypeNameList.Add(UITextCtrl.Instance.speed_str);

            // Copies, so PVPChangeDropEquipmentList can replace a drop list without touching the
            // catalogs; items appended to weapons or armors later reach the drop lists only when
            // ResetAllData copies again.
            this.weapons_drop_list = new List<EquipmentInfo>(this.weapons);
            this.armors_drop_list = new List<EquipmentInfo>(this.armors);

        }

        #region 公共方法

        /// <summary>
        /// 重置所有数据
        /// </summary>
        public void ResetAllData()
        {
            // Throws away any drop list swapped in by PVPChangeDropEquipmentList and recopies the
            // full catalogs, including items the daily-task unlocks appended since.
            this.weapons_drop_list = new List<EquipmentInfo>(this.weapons);
            this.armors_drop_list = new List<EquipmentInfo>(this.armors);

            // Rebuilding also empties unLock_list, so every unlock held in memory is lost here;
            // saved unlocks have to be applied again afterwards, for example through UnLockEquip.
            ResetUnLockEquip();

            this.SpawnEquipDict.Clear();
        }

        /// <summary>
        /// 添加生成的装备index
        /// </summary>
        /// <param name="itemName"></param>
        public void AddSpwanEquip(string itemName)
        {
            // The first spawn of a name stores 1 and later ones add 1: recording "A", "A", "B"
            // leaves A = 2 and B = 1. A null itemName makes the dictionary throw
            // ArgumentNullException.
            if (!this.SpawnEquipDict.ContainsKey(itemName))
            {
                this.SpawnEquipDict.Add(itemName, 1);
            }
            else
            {
                this.SpawnEquipDict[itemName]++;
            }
        }

        /// <summary>
        /// 解锁装备【HOTFIX】
        /// 调整解锁装备的代码逻辑
        /// </summary>
        private void UnLockEquip_HotFix()
        {
        }

        /// <summary>
        /// Clears both lists before rebuilding, so earlier unlocks do not survive. Weapons are
        /// scanned before armors, which sets the order of lock_list; when the same name sits in
        /// both catalogs, the unlock searches match the weapon entry first.
        /// </summary>
        public void ResetUnLockEquip()
        {
            unLock_list.Clear();
            lock_list.Clear();
            UnLockEquip_HotFix();

            //武器
            int weaponCount = this.weapons.Count;
            for (int i = 0; i < weaponCount; i++)
            {
                EquipmentInfo temp = this.weapons[i];
                if (!temp.isCanDrop)
                {
                    lock_list.Add(temp);
                }
            }
            //防具
            int armorCount = this.armors.Count;
            for (int i = 0; i < armorCount; i++)
            {
                EquipmentInfo temp = this.armors[i];
                if (!temp.isCanDrop)
                {
                    lock_list.Add(temp);
                }
            }
        }

        /// <summary>
        /// 特殊解锁某个装备,并且存档
        /// </summary>
        /// <param name="unLock"></param>
        public void SpecialUnLockEquipAndSave(string unLock)
        {
            // Null or empty input returns before any save. Names are trimmed on both sides before
            // comparing, so " A " matches "A"; only the first match in lock_list is added and
            // saved, and a name with no match saves nothing.
            if (string.IsNullOrEmpty(unLock))
            {
                return;
            }
            foreach (EquipmentInfo temp in lock_list)
            {
                if (temp.itemName.Trim().Equals(unLock.Trim()))
                {
                    unLock_list.Add(temp);

                    //存档
                    ddSystem.gameDataMgr.UnLockEquipSpecial(temp);
                    break;
                }
            }
        }

        /// <summary>
        /// Works only in memory and passes nothing to gameDataMgr. Each name is trimmed before
        /// matching, only its first lock_list match is added, and names with no match are ignored.
        /// </summary>
        public void UnLockEquip(List<string> unLock)
        {
            if (unLock == null) return;
            if (unLock.Count == 0)
            {
                return;
            }
            for (int j = 0; j < unLock.Count; j++)
            {
                foreach (EquipmentInfo temp in lock_list)
                {
                    if (temp.itemName.Trim().Equals(unLock[j].Trim()))
                    {
                        unLock_list.Add(temp);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 解锁装备
        /// </summary>
        /// <param name="equip_list"></param>
        public void UnLockEquipAndSave(List<String> equip_list)
        {
            // Unlike SpecialUnLockEquipAndSave and UnLockEquip, names are compared exactly,
            // without trimming. A matched item is added once even if the input repeats it, and the
            // whole input, including names that matched nothing, is handed to
            // gameDataMgr.UnLockEquip.
            if (equip_list == null) return;
            if (equip_list.Count == 0)
            {
                return;
            }
            for (int i = 0; i < equip_list.Count; i++)
            {
                EquipmentInfo temp = null;

                foreach (EquipmentInfo eq in lock_list)
                {
                    if (eq.itemName.Equals(equip_list[i]))
                    {
                        temp = eq;
                        break;
                    }
                }

                if (temp != null && !unLock_list.Contains(temp))
                {
                    unLock_list.Add(temp);
                }
            }

            //存档
            ddSystem.gameDataMgr.UnLockEquip(equip_list);
        }

        /// <summary>
        /// 解锁装备
        /// </summary>
        /// <param name="equip_list"></param>
        public void UnLockEquipAndSave(List<EquipmentInfo> equip_list)
        {
            // Adds the given entries directly without looking them up in lock_list, so IsCanDrop
            // only changes for entries that are also in lock_list. Entries already in unLock_list
            // are skipped, and the full input is saved.
            if (equip_list == null) return;
            if (equip_list.Count == 0)
            {
                return;
            }
            for (int i = 0; i < equip_list.Count; i++)
            {
                if (unLock_list.Contains(equip_list[i]))
                {
                    continue;
                }
                else
                {
                    unLock_list.Add(equip_list[i]);
                }
            }

            //存档
            ddSystem.gameDataMgr.UnLockEquip(equip_list);
        }

        /// <summary>
        /// Null entries in the input and in lock_list are skipped. Each Equipment is matched to its
        /// catalog entry by exact itemName, so a spawned object's itemName has to equal the catalog
        /// name for the unlock to take effect in memory. The full input is saved either way.
        /// </summary>
        public void UnLockEquipAndSave(List<Equipment> equip_list)
        {
            if (equip_list == null) return;
            if (equip_list.Count == 0)
            {
                return;
            }

            for (int i = 0; i < equip_list.Count; i++)
            {
                if (equip_list[i] == null)
                {
                    continue;
                }

                EquipmentInfo tmpEquip = null;

                foreach (EquipmentInfo eq in lock_list)
                {
                    if (eq == null)
                    {
                        continue;
                    }
                    else if (eq.itemName.Equals(equip_list[i].itemName))
                    {
                        tmpEquip = eq;
                        break;
                    }
                }

                if (tmpEquip != null && !unLock_list.Contains(tmpEquip))
                {
                    unLock_list.Add(tmpEquip);
                }
            }

            //存档
            ddSystem.gameDataMgr.UnLockEquip(equip_list);
        }

        /// <summary>
        /// 生成的装备是否被锁
        /// </summary>
        /// <param name="equip"></param>
        /// <returns></returns>
        private bool IsCanDrop(EquipmentInfo equip)
        {

            // Three refusals, in this order: the item is locked and not unlocked; its stage type
            // is not unlocked according to ContentUnlockCtrl; its name is in cthulhu_weapons.
            // Because lock_list is filled only with isCanDrop false entries, an isCanDrop true
            // item meets only the last two checks.
            if (lock_list.Contains(equip) && !unLock_list.Contains(equip))
            {
                return false;
            }

            if (!this.IsCanDrop_DLCContent(equip))
            {
                return false;
            }

            //!@克苏鲁武器池中的武器
            for (int i = 0; i < this.cthulhu_weapons.Count; i++)
            {
                EquipmentInfo info = cthulhu_weapons[i];
                if (info.itemName.Equals(equip.itemName))
                {
                    return false;
                }
                else
                    continue;
            }

            return true;
        }

        /// <summary>
        /// The answer is whatever ContentUnlockCtrl reports for the item's
        /// dropConditions.stageType; stageLevel only appears in the log line.
        /// </summary>
        private bool IsCanDrop_DLCContent(EquipmentInfo equip)
        {
            bool isCanDrop = true;

            if (ContentUnlockCtrl.Instance.IsUnlockStageLevel_InNet(equip.dropConditions.stageType))
            {
                isCanDrop = true;
            }
            else
            {
                isCanDrop = false;
            }
            // Each filtering pass reaches this for every entry not refused by the lock check, so
            // one log line is written per entry per pass.
            Debug.Log("CanDrop: itemName: " + equip.itemName + ", dropLevel: " + equip.dropConditions.stageLevel + ", dropType: " + equip.dropConditions.stageType + ", result: " + isCanDrop);
            return isCanDrop;
        }

        /// <summary>
        /// 装备是否解锁
        /// </summary>
        /// <param name="equip_name"></param>
        /// <returns></returns>
        public bool IsUnLock(string equip_name)
        {
            // Exact, case-sensitive name match against unLock_list only: an item whose isCanDrop
            // is true was never locked and still gets false here.
            if (unLock_list == null) return false;
            if (string.IsNullOrEmpty(equip_name))
            {
                return false;
            }

            foreach (EquipmentInfo equip in unLock_list)
            {
                if (equip != null && equip.itemName.Equals(equip_name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 决定随机装备是否掉武器
        /// </summary>
        /// <returns></returns>
        public bool IsDropWeapon()
        {
            //每日任务 WeaponMaster、SuperBomber不掉武器
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.WeaponMaster) ||
                DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
            {
                // WeaponMaster or SuperBomber is checked first, so when either is active the roll
                // yields armor even if FamilyEquipment is also active.
                Debug.LogWarning("DailyTaskType.WeaponMaster don't drop weapon");
                return false;
            }
            else if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.FamilyEquipment))
            {
                // For FamilyEquipment the result follows DailyTaskMgr.equip_type: WEAPON gives
                // false, so armor is chosen, and any other type gives true, so a weapon is chosen.
                if (DailyTaskMgr.Instance.equip_type == Equipment.EquipType.WEAPON)
                {
                    Debug.LogWarning("DailyTaskType.FamilyEquipment don't drop weapon");
                    return false;
                }
                else
                {
                    Debug.LogWarning("DailyTaskType.FamilyEquipment don't drop armor");
                    return true;
                }
            }

            // Reached only when none of those tasks is active. With weapon_percent 33, a roll of
            // 32 gives a weapon and a roll of 33 gives armor.
            int randomInt = UnityEngine.Random.Range(0, 100);
            if (randomInt < this.weapon_percent)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据名字，克隆装备，并且初始化该装备
        /// </summary>
        /// <param name="equip_name"></param>
        /// <returns></returns>
        public Equipment getEquipmentCloneAndInit(string equip_name)
        {
            // The catalogs only decide whether the name is known; both branches spawn the prefab
            // named equip_name. That name goes to Photon as the prefab name, so it must match a
            // prefab PUN can load. A name in neither catalog returns null, and lock state and drop
            // conditions are not checked.
            foreach (EquipmentInfo weapon in weapons)
            {
                if (weapon.itemName.Equals(equip_name))
                {
                    EntityToken token = new EntityToken();
                    // Random.Range with ints excludes its upper bound, so seeds run from
                    // -2147483647 to 2147483645. sync_seed is set before token.data is read and
                    // sent along as the Photon instantiation data.
                    token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                    Equipment equip = PhotonNetwork.Instantiate(equip_name, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
                    // Activates the new object, which matters when the prefab itself was saved
                    // inactive.
                    equip.gameObject.SetActive(true);
                    // Unity appends "(Clone)" to instantiated objects; removing it makes the
                    // object's name equal the prefab name, which the Equipment overload below
                    // relies on when it spawns again by gameObject.name.
                    equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);
                    return equip;
                }
            }
            foreach (EquipmentInfo armor in armors)
            {
                if (armor.itemName.Equals(equip_name))
                {
                    EntityToken token = new EntityToken();
                    token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                    Equipment equip = PhotonNetwork.Instantiate(equip_name, born_pos, Quaternion.identity, 0,token.data).GetComponent<Equipment>();
                    equip.gameObject.SetActive(true);
                    equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

                    return equip;
                }
            }

            return null;
        }

        /// <summary>
        /// Spawns again from the source object's name, so e must carry the plain prefab name, as
        /// the suffix stripping in this class leaves it. There is no catalog lookup and no lock
        /// check.
        /// </summary>
        public Equipment getEquipmentCloneAndInit(Equipment e)
        {
            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            Equipment equip = PhotonNetwork.Instantiate(e.gameObject.name, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 获得掉落表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<EquipmentInfo> GetDropEquipmentList(Equipment.EquipType type)
        {
            // Returns the live drop list, not a copy, so callers that add or remove entries change
            // later drops. Any type other than WEAPON or ARMOR logs an error and returns null, and
            // before Start both lists are null.
            if (type == Equipment.EquipType.WEAPON)
            {
                return this.weapons_drop_list;
            }
            else if (type == Equipment.EquipType.ARMOR)
            {
                return this.armors_drop_list;
            }
            else
            {
                Debug.LogError("EquipmentMgr: can find equip list!");
                return null;
            }
        }

        /// <summary>
        /// 获得所有武器
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<EquipmentInfo> GetAllEquipmentList(Equipment.EquipType type)
        {
            // Returns the catalog itself, unaffected by any PVP drop-list swap, or null for other
            // types.
            if (type == Equipment.EquipType.WEAPON)
            {
                return this.weapons;
            }
            else if (type == Equipment.EquipType.ARMOR)
            {
                return this.armors;
            }
            else
            {
                Debug.LogError("EquipmentMgr: can find equip list!");
                return null;
            }
        }

        /// <summary>
        /// 根据概率与掉落条件随机出一个装备
        /// </summary>
        /// <returns></returns>
        public Equipment getAllEquipmentCloneByRandom()
        {
            // Draws uniformly from the full catalog of the chosen type, bypassing lock state,
            // IsCanDrop and drop conditions; only the weapon or armor split follows IsDropWeapon.
            Equipment equip = null;
            if (this.IsDropWeapon())
            {
                int itemIndex = UnityEngine.Random.Range(0, this.weapons.Count);

                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                equip = PhotonNetwork.Instantiate(weapons[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            }
            else
            {
                int itemIndex = UnityEngine.Random.Range(0, this.armors.Count);

                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                equip = PhotonNetwork.Instantiate(armors[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            }
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 获得随机武器
        /// </summary>
        /// <returns></returns>
        public Equipment GetAllWeaponCloneByRandom()
        {
            Equipment equip = null;

            // Uniform over every weapon: with n entries each has chance 1/n, whatever its lock
            // state or drop conditions.
            int itemIndex = UnityEngine.Random.Range(0, this.weapons.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(weapons[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 获得随机防具
        /// </summary>
        /// <returns></returns>
        public Equipment GetAllArmorCloneByRandom()
        {
            Equipment equip = null;

            // Same uniform pick as GetAllWeaponCloneByRandom, over the armor catalog.
            int itemIndex = UnityEngine.Random.Range(0, this.armors.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(armors[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 根据谜题类型和地图坐标[已丢弃]
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByCondition(Equipment.EquipType type)
        {
            // Keeps drop-list entries that pass IsCanDrop and meet all four gates: round at least
            // gameRound, stage level at least stageLevel, stage type equal, stage index at least
            // stageIndex. For example, round 2 at level_3 and index 4 admits an item asking for
            // round 1, level_2 and index 4 when the stage type matches.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);
            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!this.IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && ddSystem.stageCtrl.level >= equip.dropConditions.stageLevel
                     && ddSystem.stageCtrl.type == equip.dropConditions.stageType
                     && ddSystem.stageCtrl.stageIndex >= equip.dropConditions.stageIndex)
                {
                    result_list.Add(equip);
                }
            }

            return result_list;
        }

        /// <summary>
        /// 根据谜题类型随机掉落[已丢弃]
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByGameRound(Equipment.EquipType type)
        {
            // Only the round gate: an item with gameRound 3 enters from round 3 on, whatever the
            // stage.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);
            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!this.IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound)
                {
                    result_list.Add(equip);
                }
            }

            return result_list;
        }

        /// <summary>
        /// 根据关卡等级随机掉落
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByStageLevel(Equipment.EquipType type)
        {
            // Stage type is compared with >= here rather than ==, so an item tagged with a lower
            // stage type also passes on a higher one.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);
            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!this.IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && ddSystem.stageCtrl.level >= equip.dropConditions.stageLevel
                     && ddSystem.stageCtrl.type >= equip.dropConditions.stageType)
                {
                    result_list.Add(equip);
                }
            }

            return result_list;
        }

        /// <summary>
        /// 武器掉落几率1.25
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetWeaponListByStageLevel()
        {
            // Rolls 0 to 99 once and then keeps only items whose stageLevel equals one chosen
            // level. Levels 1 to 3 split 50/50 between the current level and the next; level_4
            // gives 60 to level_4 and 40 to level_5; level_5 and level_hidden give 40 to level_4
            // and 60 to level_5. At level_4 a roll of 59 picks level_4 and 60 picks level_5; a
            // level with no case leaves the list empty.
            int ranInt = UnityEngine.Random.Range(0, 100);
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();
            switch (ddSystem.stageCtrl.level)
            {
                case StageLevel.level_1:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_1);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_2);
                        }
                    }
                    break;
                case StageLevel.level_2:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_2);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_3);
                        }
                    }
                    break;
                case StageLevel.level_3:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_3);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_4);
                        }
                    }
                    break;
                case StageLevel.level_4:
                    {
                        if (ranInt < 60)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_4);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_5);
                        }
                    }
                    break;
                case StageLevel.level_5:
                case StageLevel.level_hidden:
                    {
                        if (ranInt < 40)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_4);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_5);
                        }
                    }
                    break;
            }
            return result_list;
        }

        /// <summary>
        /// 防具出现几率2.5
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetArmorListByStageLevel()
        {
            // Same roll table as GetWeaponListByStageLevel, applied to the armor drop list.
            int ranInt = UnityEngine.Random.Range(0, 100);
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();
            switch (ddSystem.stageCtrl.level)
            {
                case StageLevel.level_1:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_1);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_2);
                        }
                    }
                    break;
                case StageLevel.level_2:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_2);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_3);
                        }
                    }
                    break;
                case StageLevel.level_3:
                    {
                        if (ranInt < 50)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_3);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_4);
                        }
                    }
                    break;
                case StageLevel.level_4:
                    {
                        if (ranInt < 60)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_4);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_5);
                        }
                    }
                    break;
                case StageLevel.level_5:
                case StageLevel.level_hidden:
                    {
                        if (ranInt < 40)
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_4);
                        }
                        else
                        {
                            result_list = this.GetEquipmentListEqualStageLevel(Equipment.EquipType.ARMOR, StageLevel.level_5);
                        }
                    }
                    break;
            }
            return result_list;
        }

        /// <summary>
        /// 根据下一关关卡等级随机出装备
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByNextStageLevel(Equipment.EquipType type)
        {
            // The level bound is one above the current level: at level_2, items asking for level_3
            // or lower pass. The sum is enum arithmetic, so the comparison works on the numeric
            // value even past the last named level.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);
            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && ddSystem.stageCtrl.level + 1 >= equip.dropConditions.stageLevel)
                {
                    result_list.Add(equip);
                }

            }

            return result_list;
        }

        /// <summary>
        /// 根据上一关关卡等级随机出装备
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByLastStageLevel(Equipment.EquipType type)
        {
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);

            //上一级
            StageLevel tmpStageLevel = ddSystem.stageCtrl.level > 0 ? (ddSystem.stageCtrl.level - 1) : 0;

            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && tmpStageLevel >= equip.dropConditions.stageLevel)
                {
                    result_list.Add(equip);
                }

            }

            return result_list;
        }

        /// <summary>
        /// 根据指定关卡等级随机掉落
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stage_level"></param>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListByStageLevel(Equipment.EquipType type, StageLevel stage_level)
        {
            // Uses stage_level as an upper bound. The second branch admits items that failed only
            // the round gate when PVP mode is on, so PVP mode waives the round requirement;
            // IsCanDrop is checked again there.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);
            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!this.IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && stage_level >= equip.dropConditions.stageLevel)
                {
                    result_list.Add(equip);
                }
                else if (this.IsCanDrop(equip) && ddSystem.pvpMgr.getIsPVPMode && stage_level >= equip.dropConditions.stageLevel)
                {
                    //创造模式的装备数值解锁
                    result_list.Add(equip);
                }
            }

            return result_list;
        }

        /// <summary>
        /// 根据指定精确关卡等级随机掉落
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stage_level"></param>
        /// <returns></returns>
        public List<EquipmentInfo> GetEquipmentListEqualStageLevel(Equipment.EquipType type, StageLevel stage_level, StageType stage_type = StageType.Normal)
        {
            // Exact level match instead of an upper bound; PVP mode again waives the round gate
            // through the second branch.
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);

            // Clamps into 0 to level_hidden, so callers passing the current level plus or minus
            // one stay in range: level_hidden + 1 becomes level_hidden and a value below 0 becomes
            // 0.
            stage_level = stage_level > StageLevel.level_hidden ? StageLevel.level_hidden : stage_level;
            stage_level = stage_level < 0 ? 0 : stage_level;

            int source_list_count = source_list.Count;
            for (int i = 0; i < source_list_count; i++)
            {
                EquipmentInfo equip = source_list[i];
                if (!this.IsCanDrop(equip))
                {
                    continue;
                }
                else if (ddSystem.gameDataMgr.GetGameRound() >= equip.dropConditions.gameRound
                     && stage_level == equip.dropConditions.stageLevel )
                {
                    result_list.Add(equip);
                }
                else if (this.IsCanDrop(equip) && ddSystem.pvpMgr.getIsPVPMode && stage_level == equip.dropConditions.stageLevel)
                {
                    //创造模式的装备数值解锁
                    result_list.Add(equip);
                }
            }

            return result_list;
        }

        /// <summary>
        /// 获得随机掉落装备
        /// 【默认】根据关卡等级随机掉落
        /// </summary>
        /// <returns></returns>
        public Equipment GetEquipmentByConditionRandom(Equipment.EquipType type, ConditionLevel level = ConditionLevel.StageLevel)
        {
            // StageLevel, the default, goes through the rolled weapon and armor tables. Next, Last
            // and Cur pass one exact level to the clamping filter. PVPLevel takes the drop list as
            // it stands, with no IsCanDrop or condition filtering, so it depends on what
            // PVPChangeDropEquipmentList put there.
            List<EquipmentInfo> result_list;
            switch (level)
            {
                case ConditionLevel.GameRound:
                    {
                        result_list = this.GetEquipmentListByGameRound(type);
                        break;
                    }
                case ConditionLevel.StageLevel:
                    {
                        if (type == Equipment.EquipType.ARMOR)
                        {
                            result_list = this.GetArmorListByStageLevel();
                        }
                        else
                        {
                            result_list = this.GetWeaponListByStageLevel();
                        }
                        break;
                    }
                case ConditionLevel.StageIndex:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
                case ConditionLevel.NextStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level + 1);
                        break;
                    }
                case ConditionLevel.LastStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level - 1);
                        break;
                    }
                case ConditionLevel.CurStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level);
                        break;
                    }
                case ConditionLevel.PVPLevel:
                    if (type == Equipment.EquipType.ARMOR)
                    {
                        result_list = armors_drop_list;
                    }
                    else
                    {
                        result_list = weapons_drop_list;
                    }
                    break;
                default:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
            }

            Equipment equip = null;

            // An empty candidate list logs an error and returns null without spawning, so callers
            // must handle null.
            if (result_list.Count == 0)
            {
                Debug.LogError("Error born equip  " + level);
                return equip;
            }

            // Uniform pick: with 4 candidates, Range(0, 4) gives 0 to 3.
            int index = UnityEngine.Random.Range(0, result_list.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// [储备] 根据条件随机掉落装备，排除指定装备
        /// </summary>
        /// <param name="type"></param>
        /// <param name="except_list"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public Equipment GetEquipmentByConditionRandom(Equipment.EquipType type, List<string> except_list, ConditionLevel level = ConditionLevel.StageLevel)
        {
            // Same candidate lists as the overload above, except that PVPLevel has no case here
            // and falls to the default round, level, type and index filter; an empty list returns
            // null without logging.
            List<EquipmentInfo> result_list;
            switch (level)
            {
                case ConditionLevel.GameRound:
                    {
                        result_list = this.GetEquipmentListByGameRound(type);
                        break;
                    }
                case ConditionLevel.StageLevel:
                    {
                        if (type == Equipment.EquipType.ARMOR)
                        {
                            result_list = this.GetArmorListByStageLevel();
                        }
                        else
                        {
                            result_list = this.GetWeaponListByStageLevel();
                        }
                        break;
                    }
                case ConditionLevel.StageIndex:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
                case ConditionLevel.NextStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level + 1);
                        break;
                    }
                case ConditionLevel.LastStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level - 1);
                        break;
                    }
                case ConditionLevel.CurStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level);
                        break;
                    }
                default:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
            }

            Equipment equip = null;
            if (result_list.Count == 0)
            {
                return equip;
            }

            int index = UnityEngine.Random.Range(0, result_list.Count);

            // Rerolls until the picked name is not in except_list. If every entry in result_list
            // is excluded, nothing is spawned. A null except_list throws here, because Count was
            // already checked above.
            if (result_list.TrueForAll(e => except_list.Contains(e.itemName)))
            {
                return equip;
            }
            while (except_list.Contains(result_list[index].itemName))
            {
                index = UnityEngine.Random.Range(0, result_list.Count);
            }

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity,0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// Instead of a random pick, starts at index and walks forward past excluded names, so
        /// index must lie between 0 and Count - 1, a non-excluded entry must exist at or after it,
        /// and except_list must not be null. With the default StageLevel the candidate list itself
        /// still comes from a random roll.
        /// </summary>
        public Equipment GetEquipmentByConditionAndIndex(Equipment.EquipType type, List<string> except_list, int index, ConditionLevel level = ConditionLevel.StageLevel)
        {
            List<EquipmentInfo> result_list;
            switch (level)
            {
                case ConditionLevel.GameRound:
                    {
                        result_list = this.GetEquipmentListByGameRound(type);
                        break;
                    }
                case ConditionLevel.StageLevel:
                    {
                        if (type == Equipment.EquipType.ARMOR)
                        {
                            result_list = this.GetArmorListByStageLevel();
                        }
                        else
                        {
                            result_list = this.GetWeaponListByStageLevel();
                        }
                        break;
                    }
                case ConditionLevel.StageIndex:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
                case ConditionLevel.NextStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level + 1);
                        break;
                    }
                case ConditionLevel.LastStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level - 1);
                        break;
                    }
                case ConditionLevel.CurStageLevel:
                    {
                        result_list = this.GetEquipmentListEqualStageLevel(type, ddSystem.stageCtrl.level);
                        break;
                    }
                default:
                    {
                        result_list = this.GetEquipmentListByCondition(type);
                        break;
                    }
            }

            Equipment equip = null;
            if (result_list.Count == 0)
            {
                return equip;
            }

            // For example, candidates [A, B, C], index 0 and except_list [A, B] step to index 2
            // and spawn C.
            while (except_list.Contains(result_list[index].itemName))
            {
                index++;
            }

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity,0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 获得装备(既Weapon,Armor)[推荐]
        /// </summary>
        /// <returns></returns>
        public Equipment GetEquipmentByConditionRandom(ConditionLevel level = ConditionLevel.StageLevel)
        {
            // Chooses the type through IsDropWeapon and delegates; when that type's candidate list
            // is empty the result is null, and the other type is not tried.
            Equipment equip = null;

            if (this.IsDropWeapon())
            {
                equip = this.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, level);
            }
            else
            {
                equip = this.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, level);
            }

            return equip;
        }


        /// <summary>
        /// 获得克苏鲁武器[代码逻辑验证完毕]
        /// </summary>
        /// <returns></returns>
        public Equipment GetCthulhuWeaponByRandom()
        {
            Equipment equip = null;

            List<EquipmentInfo> lst = new List<EquipmentInfo>();
            // Builds the pool from cthulhu_weapons directly rather than through IsCanDrop, which
            // refuses every entry of this list by name. An entry qualifies when its isCanDrop is
            // true or its name is in unLock_list; stage unlock and drop conditions are not
            // checked.
            for (int i = 0; i < cthulhu_weapons.Count; i++)
            {
                EquipmentInfo info = cthulhu_weapons[i];
                bool b = false;
                if (info.isCanDrop)
                {
                    lst.Add(info);

                    b = true;
                }

                //----判断是否已经解锁了
                if (!b)
                {
                    for (int j = 0; j < unLock_list.Count; j++)
                    {
                        if (unLock_list[j].itemName.Equals(info.itemName))
                        {
                            lst.Add(info);

                            b = true;
                            break;
                        }
                    }
                }

                if (!b)
                {
                    Debug.LogWarning("CthulhuWeapon " + info.itemName + " is lock!");
                }
            }

            // If no Cthulhu weapon is droppable or unlocked, lst is empty and nothing is spawned.
            if (lst.Count == 0)
            {
                return equip;
            }
            // Uniform over the qualifying entries only, so locked ones never come out of this
            // pick.
            int itemIndex = UnityEngine.Random.Range(0, lst.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(lst[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);
            return equip;
        }

        /// <summary>
        /// 根据关卡等级实例装备
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stage_level"></param>
        /// <returns></returns>
        public Equipment GetEquipmentByLevel(Equipment.EquipType type, StageLevel stage_level)
        {
            // Exact-level pick from the drop list through the clamping filter; logs and returns
            // null when nothing matches.
            List<EquipmentInfo> result_list = this.GetEquipmentListEqualStageLevel(type, stage_level);

            Equipment equip = null;

            if (result_list.Count == 0)
            {
                Debug.LogError("Error born equip  " + stage_level);
                return equip;
            }

            int index = UnityEngine.Random.Range(0, result_list.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 获得商店厌战铁匠武器
        /// </summary>
        /// <returns></returns>
        public List<EquipmentInfo> GetWeaponByRandom_MysteriousSmithInShop()
        {
            List<EquipmentInfo> lst = new List<EquipmentInfo>();

            // Filters by round and exact current stage level first; within that, isCanDrop true or
            // a name in unLock_list qualifies, as in the Cthulhu pool. The result is data only,
            // and callers decide what to spawn.
            for (int i = 0; i < mysteriousSmithInShop_weapons.Count; i++)
            {
                EquipmentInfo info = mysteriousSmithInShop_weapons[i];
                if (ddSystem.gameDataMgr.GetGameRound() >= info.dropConditions.gameRound && ddSystem.stageCtrl.level == info.dropConditions.stageLevel)
                {
                    bool b = false;
                    if (info.isCanDrop)
                    {
                        lst.Add(info);

                        b = true;
                    }

                    //----判断是否已经解锁了
                    if (!b)
                    {
                        for (int j = 0; j < unLock_list.Count; j++)
                        {
                            if (unLock_list[j].itemName.Equals(info.itemName))
                            {
                                lst.Add(info);

                                b = true;
                                break;
                            }
                        }
                    }

                    if (!b)
                    {
                        Debug.LogWarning("MysteriousSmithWeapon " + info.itemName + " is lock!");
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Returns names, not objects, from the current drop list, skipping invisible entries; no
        /// IsCanDrop, round or unlock check applies.
        /// </summary>
        public List<string> PVPGetEquipmentListByStageLevel(Equipment.EquipType type, StageLevel stage_level)
        {
            List<string> result_list = new List<string>();

            List<EquipmentInfo> source_list = this.GetDropEquipmentList(type);

            stage_level = stage_level > StageLevel.level_hidden ? StageLevel.level_hidden : stage_level;
            stage_level = stage_level < 0 ? 0 : stage_level;

            // The neighbouring level accepted alongside stage_level: normally the one above, but
            // the one below when the one above would pass level_hidden. At level_hidden this gives
            // level_hidden - 1.
            StageLevel replace = (stage_level + 1) > StageLevel.level_hidden ? (stage_level - 1) : (stage_level + 1);

            for (int i = 0; i < source_list.Count; i++)
            {
                EquipmentInfo equip = source_list[i];

                if (equip.visible == false)
                {
                    continue;
                }

                if (stage_level == equip.dropConditions.stageLevel || replace == equip.dropConditions.stageLevel)
                {
                    result_list.Add(equip.itemName);
                }
            }

            return result_list;
        }


        /// <summary>
        /// 根据等级得到创意工坊装备掉落表（常规种子）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stage_level"></param>
        public void PVPChangeDropEquipmentList(Equipment.EquipType type, StageLevel stage_level, List<string> except_list = null)
        {
            // Rebuilds from the full catalog, not the current drop list, so repeated calls do not
            // narrow one another; invisible entries are skipped with a warning.
            List<EquipmentInfo> source_list = this.GetAllEquipmentList(type);

            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            stage_level = stage_level > StageLevel.level_hidden ? StageLevel.level_hidden : stage_level;
            stage_level = stage_level < 0 ? 0 : stage_level;

            StageLevel replace = (stage_level + 1) > StageLevel.level_hidden ? (stage_level - 1) : (stage_level + 1);

            for (int i = 0; i < source_list.Count; i++)
            {
                EquipmentInfo equip = source_list[i];

                if (equip.visible == false)
                {
                    Debug.LogWarning("Equipment : " + equip.itemName + " is not visible!");
                    continue;
                }

                if (stage_level == equip.dropConditions.stageLevel || replace == equip.dropConditions.stageLevel)
                {
                    if (except_list != null)
                    {
                        if (!except_list.Contains(equip.itemName))
                        {
                            result_list.Add(equip);
                        }
                    }
                }
            }

            // The new list replaces the drop list until ResetAllData recopies; any type other than
            // WEAPON replaces the armor list.
            if (type == Equipment.EquipType.WEAPON)
            {
                this.weapons_drop_list = result_list;
            }
            else
            {
                this.armors_drop_list = result_list;
            }
        }

        /// <summary>
        /// 根据等级返回条件装备
        /// </summary>
        /// <param name="equip_type"></param>
        /// <param name="stage_level"></param>
        /// <returns></returns>
        public Equipment PVPGetDropEquipmentByRandom(Equipment.EquipType equip_type, StageLevel stage_level)
        {
            // Keeps visible entries of the current drop list at exactly stage_level, with no lock
            // or IsCanDrop check; the pick indexes result_list directly, so at least one such
            // entry has to exist.
            List<EquipmentInfo> source_list = this.GetDropEquipmentList(equip_type);

            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            foreach (EquipmentInfo info in source_list)
            {
                if (info.visible == false)
                {
                    continue;
                }

                if (info.dropConditions.stageLevel == stage_level)
                {
                    result_list.Add(info);
                }
            }

            int index = UnityEngine.Random.Range(0, result_list.Count);

            Equipment equip = null;
            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 根据等级和装备列表名字返回对应装备
        /// </summary>
        /// <param name="weapons"></param>
        /// <returns></returns>
        public Equipment GetRandomPVPUnlockWeapon(List<string> weapons)
        {
            // Filters the full weapon catalog, not the drop list, to the PVP mode's current level
            // and the given names; inside the lambda, weapons is the parameter, which hides the
            // field of the same name.
            Equipment equip = this.GetEquipmentByFilter(Equipment.EquipType.WEAPON, delegate (EquipmentInfo e)
            {
                return e.dropConditions.stageLevel == ddSystem.pvpMgr.pvpMode.curStageLevel && weapons.Contains(e.itemName);
            });

            if (equip != null)
            {
                // A spawned weapon is queued on pvpMode as a delayed unlock; a null result queues
                // nothing.
                ddSystem.pvpMgr.pvpMode.AddDelayUnlockWeapon(equip.itemName);
            }
            return equip;
        }


        /// <summary>
        /// 根据给出的条件生成装备
        /// </summary>
        /// <param name="equip_type"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public Equipment GetEquipmentByFilter(Equipment.EquipType equip_type, System.Func<EquipmentInfo, bool> filter)
        {
            // A null filter returns null before any work. The filter runs over the full catalog,
            // so lock state and drop lists apply only if the filter itself checks them; no match
            // returns null.
            if (filter == null) return null;

            List<EquipmentInfo> source_list = this.GetAllEquipmentList(equip_type);
            List<EquipmentInfo> result_list = new List<EquipmentInfo>();
            foreach (EquipmentInfo tmpequip in source_list)
            {
                if (filter(tmpequip))
                {
                    result_list.Add(tmpequip);
                }
            }
            if (result_list.Count == 0) return null;

            int index = UnityEngine.Random.Range(0, result_list.Count);
            Equipment equip = null;
            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 隐藏区域掉落表[已丢弃]
        /// </summary>
        /// <returns></returns>
        public Equipment GetOutCropArmorByRandom()
        {
            Equipment equip = null;

            // Uniform pick over outcrop_armors with no lock, visibility or condition checks.
            int itemIndex = UnityEngine.Random.Range(0, this.outcrop_armors.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(outcrop_armors[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);
            return equip;
        }

        /// <summary>
        /// 创作工作坊 - 氏族规则 - 装备随机
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="stage_level"></param>
        /// <returns></returns>
        public Equipment PVPGetRuleArmorByRandom(PVPMode.EquipmentRulePVP rule, StageLevel stage_level)
        {
            // Draws from the current armor drop list and keeps visible entries whose category
            // matches the rule's Light, Normal or Heavy mapping and whose stageLevel equals
            // stage_level.
            List<EquipmentInfo> source_list = this.GetDropEquipmentList(Equipment.EquipType.ARMOR);

            List<EquipmentInfo> result_list = new List<EquipmentInfo>();

            Equipment.EquipCategory category = Equipment.EquipCategory.LIGHT;
            if (rule == PVPMode.EquipmentRulePVP.Light)
            {
                category = Equipment.EquipCategory.LIGHT;
            }
            else if (rule == PVPMode.EquipmentRulePVP.Normal)
            {
                category = Equipment.EquipCategory.NORMAL;
            }
            else if (rule == PVPMode.EquipmentRulePVP.Heavy)
            {
                category = Equipment.EquipCategory.HEAVY;
            }

            foreach (EquipmentInfo info in source_list)
            {
                if (info.visible == false)
                {
                    continue;
                }

                if (info.category.Equals(category) && info.dropConditions.stageLevel == stage_level)
                {
                    result_list.Add(info);
                }
            }

            // An empty result_list returns null without spawning. A rule not listed above keeps
            // the LIGHT category.
            if (result_list.Count == 0)
            {
                return null;
            }
            int index = UnityEngine.Random.Range(0, result_list.Count);

            Equipment equip = null;
            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(result_list[index].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();
            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 手动解锁所有装备
        /// </summary>
        public void UnLockALLEquip()
        {
            // Adds every visible locked item to unLock_list in memory only; nothing is passed to
            // gameDataMgr, and invisible items stay locked.
            foreach (EquipmentInfo equip in lock_list)
            {
                if (equip.visible == false)
                {
                    Debug.LogWarning("Equipment : " + equip.itemName + " is not visible!");
                    continue;
                }
                unLock_list.Add(equip);
            }
        }
        #endregion

        /// <summary>
        /// 日常任务解锁武器和防具
        /// </summary>
        public void UnlockDailyTaskRewardWeapon(string weapon_name)
        {
            // Appends each matching reward entry to the weapons catalog, not to the drop list or
            // unLock_list: spawning by name sees it at once, while random drops see it only after
            // ResetAllData copies the catalog again.
            foreach (EquipmentInfo info in this.dailyTaskRewardWeaponList)
            {
                if (info.itemName.Equals(weapon_name))
                {
                    weapons.Add(info);
                }
            }
        }
        /// <summary>
        /// Same as the weapon version, appending matching reward entries to the armors catalog.
        /// </summary>
        public void UnlockDailyTaskRewardArmor(string armor_name)
        {
            foreach (EquipmentInfo info in this.dailyTaskRewardArmorList)
            {
                if (info.itemName.Equals(armor_name))
                {
                    armors.Add(info);
                }
            }
        }

        /// <summary>
        /// 日常任务装备比赛奖励 -- 武器   ---常规种子
        /// </summary>
        /// <returns></returns>
        public Equipment GetDailyRewardWeaponByRandom()
        {
            Equipment equip = null;

            // Uniform pick over the whole weapon reward list, independent of whether
            // UnlockDailyTaskRewardWeapon has run.
            int itemIndex = UnityEngine.Random.Range(0, this.dailyTaskRewardWeaponList.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(dailyTaskRewardWeaponList[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }

        /// <summary>
        /// 日常任务装备比赛奖励 -- 防具   ---常规种子
        /// </summary>
        /// <returns></returns>
        public Equipment GetDailyRewardArmorByRandom()
        {
            Equipment equip = null;

            // Uniform pick over the whole armor reward list, independent of
            // UnlockDailyTaskRewardArmor.
            int itemIndex = UnityEngine.Random.Range(0, this.dailyTaskRewardArmorList.Count);

            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
            equip = PhotonNetwork.Instantiate(dailyTaskRewardArmorList[itemIndex].itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Equipment>();

            equip.gameObject.SetActive(true);
            equip.transform.name = equip.transform.name.Replace("(Clone)", string.Empty);

            return equip;
        }
    }
}
