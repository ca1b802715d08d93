/*
 * Decides which item prefabs may drop and spawns them over the network through Photon.
 * Inspector-filled lists hold item descriptors: active items in five weighted tiers plus a flat
 * lookup list, and passive items split into common, elf and treasure lists. ResetUnLockProps
 * collects items not marked droppable into a lock list, and the UnLockProps overloads release
 * entries into an unlock list. Passive eligibility in IsCanDrop combines lock state, player count
 * and a per-item cap counted from two tallies: one kept across stages, and one cleared when a
 * new-stage event arrives through the observer registration. Spawn methods pick a descriptor, add
 * passive picks to the per-stage tally, then instantiate the prefab by its item name. Start must
 * run before any other call because it creates the tracking collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Registered as an observer of NewStageChangeSub in Start and removed in OnDestroy. onNotify
	/// reacts only to NewStageChanged events.
	/// </summary>
	public class PropsMgr : MonoBehaviour, Observer
    {
        #region var
		/// <summary>
		/// Found in Start. It supplies gameDataMgr, which gives the game round and records
		/// persisted unlocks, and stageCtrl, which gives the stage level and stage index used as
		/// drop thresholds.
		/// </summary>
		private DDSystem ddSystem;

		/// <summary>
		/// The five tier lists map to tiers 0 to 4 in GetActivePropsByLevel. GetAllPropsByName
		/// searches them in this order before the passive lists.
		/// </summary>
		public List<PropsInfo> active_level_1_list;
		public List<PropsInfo> active_level_2_list;
		public List<PropsInfo> active_level_3_list;
		public List<PropsInfo> active_level_4_list;
		public List<PropsInfo> active_level_5_list;
		/// <summary>
		/// One weight per active tier, in tier order. GetActivePropsByRandom sums them and picks a
		/// tier in proportion. Only the first five positions map to a tier list.
		/// </summary>
		public List<int> active_weight_list;

		/// <summary>
		/// A flat list of active items that GetActivePropsByName and GetActivedPropsByType search.
		/// ResetUnLockProps also scans it for locked entries.
		/// </summary>
		public List<PropsInfo> active_props_list;
        public List<PropsInfo> passive_elf_list;
        public List<PropsInfo> passive_common_list;
        public List<PropsInfo> passive_treasure_list;

        /// <summary>
        /// Items whose isCanDrop flag was false at the last reset. An item in here stays ineligible
        /// until it also appears in unLock_list.
        /// </summary>
        private List<PropsInfo> lock_list;
        private List<PropsInfo> unLock_list;
        /// <summary>
        /// drop_dict is fed only by the public DropPassProp and lasts until ClearDropData.
        /// temp_drop_dict counts spawns made by this class and is emptied on every NewStageChanged
        /// event. IsCanDrop adds the two together against the per-item cap.
        /// </summary>
        private Dictionary<string, int> drop_dict;
        private Dictionary<string, int> temp_drop_dict;
        #endregion

        #region property
        /// <summary>
        /// Returns the live list rather than a copy, so a caller that changes it also changes what
        /// IsCanDrop treats as locked.
        /// </summary>
        public List<PropsInfo> LockList
        {
            get { return lock_list; }
        }
        #endregion

        private void Start()
		{
			// Needs a scene object named "system" that carries a DDSystem component; without one,
			// the GetComponent call fails here.
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			// These collections are created before ResetAllData because ResetUnLockProps and
			// ClearDropData call Clear on them and would fail on null.
			lock_list = new List<PropsInfo>();
			unLock_list = new List<PropsInfo>();
			drop_dict = new Dictionary<string, int>();
			temp_drop_dict = new Dictionary<string, int>();
			ResetAllData();
			// Pairs with ClearSelfFromSub in OnDestroy, so a destroyed manager stops receiving
			// stage-change notifications.
			NewStageChangeSub.GetInstance().addObserver(this);
			var day = DateTime.Now.Day;
			var month = DateTime.Now.Month;
			isDropFireCracker = false;
			LunarDate lunar = new LunarDate(DateTime.Now);
			day = lunar.Day;
			month = lunar.Month;
			if (month > 1 && month < 12)
			{
				isDropFireCracker = false;
			}
			if (month == 12 && day < 29)
			{
				isDropFireCracker = false;
			}
			if (month == 1 && day > 15)
			{
				isDropFireCracker = false;
			}
		}

        /// <summary>
        /// Rebuilds the lock state from the inspector lists and empties both drop tallies.
        /// </summary>
        public void ResetAllData()
        {
            ResetUnLockProps();
            ClearDropData();
        }

        /// <summary>
        /// Clears unLock_list as well, so every earlier unlock is lost until an UnLockProps
        /// overload runs again. lock_list is filled in order: elf, common, treasure, then active
        /// items. An item present in two source lists is added twice.
        /// </summary>
        public void ResetUnLockProps()
        {
			unLock_list.Clear();
			lock_list.Clear();
            int count = passive_elf_list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo props = passive_elf_list[i];
                if (!props.isCanDrop)
                {
                    lock_list.Add(props);
                }
            }
            count = passive_common_list.Count;
            for (int i = 0; i < count; i++)
            {
                
				PropsInfo props = passive_common_list[i];
                if (!props.isCanDrop)
                {
                    lock_list.Add(props);
                }
            }
            count = passive_treasure_list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo props = passive_treasure_list[i];
                if (!props.isCanDrop)
                {
                    lock_list.Add(props);
                }
            }
            count = active_props_list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo props = active_props_list[i];
                if (!props.isCanDrop)
                {
                    lock_list.Add(props);
                }
            }
        }

		/// <summary>
		/// Matches names against lock_list after trimming both sides, taking the first match for
		/// each name. Names with no locked match are ignored. This overload does not pass the names
		/// on to gameDataMgr. It returns at once on a null or empty input, or when lock_list does
		/// not exist yet.
		/// </summary>
		public void UnLockProps(List<string> unLock)
		{
			if (unLock == null)
			{
				return;
			}
			if (unLock.Count == 0)
			{
				return;
			}
			if (lock_list == null)
			{
				return;
			}
			for (int i = 0; i < unLock.Count; i++)
			{
				foreach (PropsInfo l in lock_list)
				{
					if (l.itemName.Trim().Equals(unLock[i].Trim()))
					{
						unLock_list.Add(l);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Releases only the locked items whose visible flag is set. Invisible ones are logged as
		/// warnings and stay locked.
		/// </summary>
		public void UnLockAllProps()
		{
			foreach (PropsInfo l in lock_list)
			{
				if (l.visible)
				{
					unLock_list.Add(l);
				}
				else
				{
					Debug.LogWarning("Props " + l.itemName + " is not visible!");
				}
			}
		}

		/// <summary>
		/// Maps each Props to the locked PropsInfo with exactly the same itemName, with no
		/// trimming. It skips entries already in unLock_list, then forwards the original list to
		/// gameDataMgr.
		/// </summary>
		public void UnLockProps(List<Props> props_list)
		{
			if (props_list == null) {
				return;
			}
			if (props_list.Count == 0) {
				return;
			}
			for(int i = 0;i<props_list.Count;i++)
			{
				PropsInfo p = null;
				foreach (PropsInfo info in lock_list) {
					if(info.itemName.Equals(props_list[i].itemName))
					{
						p = info;
                        break;
					}
				}
				if (!unLock_list.Contains(p))
				{
					unLock_list.Add(p);
				}
			}
            ddSystem.gameDataMgr.UnLockProps(props_list);
		}

        /// <summary>
        /// Adds the descriptors directly, without requiring them to be in lock_list, and skips ones
        /// already unlocked. It then forwards the same list to gameDataMgr.
        /// </summary>
        public void UnLockProps(List<PropsInfo> props_list)
        {
            if (props_list == null)
            {
                return;
            }
            if (props_list.Count == 0)
            {
                return;
            }
            for (int i = 0; i < props_list.Count; i++)
            {
                if (!unLock_list.Contains(props_list[i]))
                {
                    unLock_list.Add(props_list[i]);
                }
            }
            ddSystem.gameDataMgr.UnLockProps(props_list);
        }

        /// <summary>
        /// Passive eligibility, tested in order: soul-gem treasures are refused, locked items
        /// without an unlock are refused, too few players is refused, the daily-task exclusion
        /// applies, and finally the drop cap. Any failed test returns false at once.
        /// </summary>
        private bool IsCanDrop(PropsInfo p)
        {
            // A treasure whose category is SoulsGem never passes, whatever its lock or tally
            // state.
            if (p.props_type == Props.PropsType.Passive
                && p.passive_type == Props.PassiveType.Treasure
                && p.treasure_category == Props.TreasureCategory.SoulsGem)
            {
                return false;
            }
            if (lock_list.Contains(p) && !unLock_list.Contains(p))
            {
                return false;
            }
            // An item whose drop_allow_player_num is 3 is refused in a 2-player game but allowed
            // with 3 or more players.
            if (p.drop_allow_player_num > GameSettingMgr.singleton.player_num)
            {
                return false;
            }
            // Counts drops recorded across stages plus spawns in the current stage. A name missing
            // from either dictionary contributes 0.
            int num = 0;
            if (drop_dict.ContainsKey(p.itemName))
            {
                num+=drop_dict[p.itemName];
            }
            if (temp_drop_dict.ContainsKey(p.itemName))
            {
                num+=temp_drop_dict[p.itemName];
            }
			// While the Predator daily task is active, the item named "Cannibals' Favor" cannot
			// drop.
			if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Predator) && p.itemName.Equals("Cannibals' Favor"))
			{
				return false;
			}
            // The cap scales with player count. With player_num 2 and drop_num 1 the cap is 2, so
            // one persisted drop plus one spawn this stage gives 2 and the item is refused.
            if (num >= GameSettingMgr.singleton.player_num * p.drop_num)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds num to the persisted tally. A name that already has an entry is incremented alone.
        /// A new name containing "Magic Scabbard" instead creates entries for all four scabbard
        /// variants at num, so one scabbard drop counts against every variant's cap.
        /// </summary>
        public void DropPassProp(string p_name,int num = 1)
        {
            if (drop_dict.ContainsKey(p_name))
            {
                drop_dict[p_name] += num;
            }
            else if (p_name.Contains("Magic Scabbard"))
            {
                drop_dict.Add("Magic Scabbard of Ice", num);
                drop_dict.Add("Magic Scabbard of Fire", num);
                drop_dict.Add("Magic Scabbard of Poison", num);
                drop_dict.Add("Magic Scabbard of Electric", num);
            }
            else
            {
                drop_dict.Add(p_name, num);
            }
        }

        /// <summary>
        /// The same counting rules as DropPassProp, applied to the per-stage tally. Every spawn
        /// path for a passive item calls it before instantiating.
        /// </summary>
        private void DropPassPropTemp(string p_name, int num = 1)
        {
            if (temp_drop_dict.ContainsKey(p_name))
            {
                temp_drop_dict[p_name] += num;
            }
            else if (p_name.Contains("Magic Scabbard"))
            {
                temp_drop_dict.Add("Magic Scabbard of Ice", num);
                temp_drop_dict.Add("Magic Scabbard of Fire", num);
                temp_drop_dict.Add("Magic Scabbard of Poison", num);
                temp_drop_dict.Add("Magic Scabbard of Electric", num);
            }
            else
            {
                temp_drop_dict.Add(p_name, num);
            }
        }

        private void ClearDropData()
        {
            drop_dict.Clear();
            temp_drop_dict.Clear();
        }

        /// <summary>
        /// Only changes names already present in drop_dict. An unknown name is ignored and no entry
        /// is created.
        /// </summary>
        public void AddDropPropsNumByName(string item_name, int num)
        {
            if (drop_dict.ContainsKey(item_name))
            {
                if (drop_dict[item_name] >= num)
                {
                    drop_dict[item_name] += num;
                }
                else
                {
                    drop_dict[item_name] = 0;
                }
            }
        }

        /// <summary>
        /// Keeps items whose gameRound threshold has been reached and that pass IsCanDrop. The
        /// round test comes first, so IsCanDrop runs only for items that pass it.
        /// </summary>
        public List<PropsInfo> GetPassPropsListByGameRound(Props.PassiveType pass_type)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            List<PropsInfo> list = new List<PropsInfo>();
            switch (pass_type)
            {
                case Props.PassiveType.Common:
                    list = passive_common_list;
                    break;
                case Props.PassiveType.Elf:
                    list = passive_elf_list;
                    break;
                case Props.PassiveType.Treasure:
                    list = passive_treasure_list;
                    break;
                default:
                    list = passive_common_list;
                    break;
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo l = list[i];
                if (ddSystem.gameDataMgr.GetGameRound() >= l.dropConditions.gameRound
                    && IsCanDrop(l))
                {
                    result_list.Add(l);
                }
            }
            // With no candidates, this returns the field list itself: the treasure list for Elf
            // and the common list otherwise. That list is unfiltered, so its items skip IsCanDrop,
            // and callers receive a reference to the live field.
            if (result_list.Count == 0)
            {
                if (pass_type == Props.PassiveType.Elf)
                {
                    result_list = passive_treasure_list;
                }
                else
                {
                    result_list = passive_common_list;
                }
                Debug.LogError(pass_type + " can't drop new props");
            }
            return result_list;
        }

        /// <summary>
        /// Adds a stage-level threshold to the round test. An Elf request with no candidates
        /// recurses once with Treasure, so its fallback is filtered. Treasure's own fallback is the
        /// common list, so the recursion ends after one step.
        /// </summary>
        public List<PropsInfo> GetPassPropsListByStageLevel(Props.PassiveType pass_type)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            List<PropsInfo> list = new List<PropsInfo>();
            switch (pass_type)
            {
                case Props.PassiveType.Common:
                    list = passive_common_list;
                    break;
                case Props.PassiveType.Elf:
                    list = passive_elf_list;
                    break;
                case Props.PassiveType.Treasure:
                    list = passive_treasure_list;
                    break;
                default:
                    list = passive_common_list;
                    break;
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo l = list[i];
                if (IsCanDrop(l) &&
                    ddSystem.gameDataMgr.GetGameRound() >= l.dropConditions.gameRound
                    && ddSystem.stageCtrl.level >= l.dropConditions.stageLevel)
                {
                    result_list.Add(l);
                }
            }
            if (result_list.Count == 0)
            {
                if (pass_type == Props.PassiveType.Elf)
                {
                    result_list = GetPassPropsListByStageLevel(Props.PassiveType.Treasure);
                }
                else
                {
                    result_list = passive_common_list;
                }
                Debug.LogError(pass_type + " can't drop new props");
            }
            return result_list;
        }

        /// <summary>
        /// Measures stage level one step ahead. At stage level 2, an item needing stageLevel 3
        /// passes because 2 + 1 &gt;= 3.
        /// </summary>
        public List<PropsInfo> GetPassPropsListByNextStageLevel(Props.PassiveType pass_type)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            List<PropsInfo> list = new List<PropsInfo>();
            switch (pass_type)
            {
                case Props.PassiveType.Common:
                    list = passive_common_list;
                    break;
                case Props.PassiveType.Elf:
                    list = passive_elf_list;
                    break;
                case Props.PassiveType.Treasure:
                    list = passive_treasure_list;
                    break;
                default:
                    list = passive_common_list;
                    break;
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo l = list[i];
                if (IsCanDrop(l) &&
                    ddSystem.gameDataMgr.GetGameRound() >= l.dropConditions.gameRound
                    && ddSystem.stageCtrl.level + 1 >= l.dropConditions.stageLevel)
                {
                    result_list.Add(l);
                }
            }
            if (result_list.Count == 0)
            {
                if (pass_type == Props.PassiveType.Elf)
                {
                    result_list = passive_treasure_list;
                }
                else
                {
                    result_list = passive_common_list;
                }
                Debug.LogError(pass_type + " can't drop new props");
            }
            return result_list;
        }

        /// <summary>
        /// Requires the game round, stage level and stage index thresholds all to be met. It uses
        /// the same unfiltered fallback lists as the round-only variant.
        /// </summary>
        public List<PropsInfo> GetPassPropsListByStageIndex(Props.PassiveType pass_type)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            List<PropsInfo> list = new List<PropsInfo>();
            switch (pass_type)
            {
                case Props.PassiveType.Common:
                    list = passive_common_list;
                    break;
                case Props.PassiveType.Elf:
                    list = passive_elf_list;
                    break;
                case Props.PassiveType.Treasure:
                    list = passive_treasure_list;
                    break;
                default:
                    list = passive_common_list;
                    break;
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo l = list[i];
                if (IsCanDrop(l) &&
                    ddSystem.gameDataMgr.GetGameRound() >= l.dropConditions.gameRound
                    && ddSystem.stageCtrl.level >= l.dropConditions.stageLevel
                    && ddSystem.stageCtrl.stageIndex >= l.dropConditions.stageIndex)
                {
                    result_list.Add(l);
                }
            }
            if (result_list.Count == 0)
            {
                if (pass_type == Props.PassiveType.Elf)
                {
                    result_list = passive_treasure_list;
                }
                else
                {
                    result_list = passive_common_list;
                }
                Debug.LogError(pass_type + " can't drop new props");
            }
            return result_list;
        }

        /// <summary>
        /// Filters only by IsCanDrop, with no progress thresholds. GetPassPropsByName uses it to
        /// limit name lookups to droppable items.
        /// </summary>
        public List<PropsInfo> GetPassPropsList(Props.PassiveType pass_type)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            List<PropsInfo> list = new List<PropsInfo>();
            switch (pass_type)
            {
                case Props.PassiveType.Common:
                    list = passive_common_list;
                    break;
                case Props.PassiveType.Elf:
                    list = passive_elf_list;
                    break;
                case Props.PassiveType.Treasure:
                    list = passive_treasure_list;
                    break;
                default:
                    list = passive_common_list;
                    break;
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                PropsInfo l = list[i];
                if (IsCanDrop(l))
                {
                    result_list.Add(l);
                }
            }
            if (result_list.Count == 0)
            {
                if (pass_type == Props.PassiveType.Elf)
                {
                    result_list = passive_treasure_list;
                }
                else
                {
                    result_list = passive_common_list;
                }
                Debug.LogError(pass_type + " can't drop new props");
            }
            return result_list;
        }

        /// <summary>
        /// Takes the first common item of the given category and skips IsCanDrop entirely. It
        /// returns null when no item matches.
        /// </summary>
        public Props getCommonPropsCloneByType(Props.CommonCategory common_category)
		{
			int count = passive_common_list.Count;
			PropsInfo info = null;
			for (int i = 0;i<count;i++)
			{
				PropsInfo inf = passive_common_list[i];
				if(inf.common_category == common_category)
				{
					info = passive_common_list[i];
					break;
				}
			}
			if(info == null)
			{
				return null;
			}
            DropPassPropTemp(info.itemName);
			// The token's data is passed to Photon as instantiation data. sync_seed comes from the
			// integer Random.Range, whose upper bound is exclusive.
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			// The prefab is loaded by itemName, so a prefab of that exact name must exist for
			// Photon to instantiate. Every spawn starts at born_pos.
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			// Unity appends "(Clone)" to instantiated object names; removing it makes the object's
			// name equal its itemName.
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

		/// <summary>
		/// Picks uniformly from the whole common list, ignoring eligibility. An empty list makes
		/// the index 0 and the lookup throws.
		/// </summary>
		public Props getAllCommonPropsCloneByRandom()
		{
			int index = UnityEngine.Random.Range(0,passive_common_list.Count);
			PropsInfo info = passive_common_list[index];
			DropPassPropTemp(info.itemName);
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

        /// <summary>
        /// Exact-name lookup in the common list, ignoring eligibility. It returns null when the
        /// name is absent.
        /// </summary>
        public Props GetAllCommonPropsCloneByName(string item_name)
        {

            PropsInfo info = null;
            foreach (PropsInfo info1 in passive_common_list)
            {
                if (info1.itemName.Equals(item_name))
                {
                    info = info1;
                    break;
                }
            }
            if (info != null)
            {
                DropPassPropTemp(info.itemName);
                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
                p.transform.name = p.transform.name.Replace("(Clone)", string.Empty);
                return p;
            }
            return null;
        }

		/// <summary>
		/// Takes the first elf item of the given category, ignoring eligibility. It returns null if
		/// none matches.
		/// </summary>
		public Props getElfPropsCloneByType(Props.ElfCategory elf_category)
		{
			int count = passive_elf_list.Count;
			PropsInfo info = null;
			for (int i = 0;i<count;i++)
			{
				PropsInfo inf = passive_elf_list[i];
				if(inf.elf_category == elf_category)
				{
					info = passive_elf_list[i];
					break;
				}
			}
			if(info == null)
			{
				return null;
			}
            DropPassPropTemp(info.itemName);
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

		/// <summary>
		/// Uniform pick over all elf items, ignoring eligibility. It requires a non-empty list.
		/// </summary>
		public Props getAllElfPropsCloneByRandom()
		{
			int index = UnityEngine.Random.Range(0,passive_elf_list.Count);
			PropsInfo info = passive_elf_list[index];
			DropPassPropTemp(info.itemName);
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

        /// <summary>
        /// Exact-name lookup in the elf list. It returns null when the name is absent.
        /// </summary>
        public Props GetAllElfPropsCloneByName(string item_name)
        {

            PropsInfo info = null;
            foreach (PropsInfo info1 in passive_elf_list)
            {
                if (info1.itemName.Equals(item_name))
                {
                    info = info1;
                    break;
                }
            }
            if (info != null)
            {
                DropPassPropTemp(info.itemName);
                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
                p.transform.name = p.transform.name.Replace("(Clone)", string.Empty);
                return p;
            }
            return null;
        }

		/// <summary>
		/// Takes the first treasure of the category, ignoring IsCanDrop, so it can spawn a SoulsGem
		/// treasure.
		/// </summary>
		public Props getTreasureCloneByType(Props.TreasureCategory treasure_category)
		{
			int count = passive_treasure_list.Count;
			PropsInfo info = null;
			for (int i = 0;i<count;i++)
			{
				if(passive_treasure_list[i].treasure_category == treasure_category)
				{
					info = passive_treasure_list[i];
					break;
				}
			}
			if(info == null)
			{
				return null;
			}
            DropPassPropTemp(info.itemName);
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

		/// <summary>
		/// Uniform pick over all treasures, ignoring eligibility. It requires a non-empty list.
		/// </summary>
		public Props getAllTreasureCloneByRandom()
		{
			int index = UnityEngine.Random.Range(0,passive_treasure_list.Count);
			PropsInfo info = passive_treasure_list[index];
			DropPassPropTemp(info.itemName);
			EntityToken token = new EntityToken();
			token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
			p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
			return p;
		}

        /// <summary>
        /// Exact-name lookup in the treasure list. It returns null when the name is absent.
        /// </summary>
        public Props GetAllTreatureCloneByName(string item_name)
        {

            PropsInfo info = null;
            foreach (PropsInfo info1 in passive_treasure_list)
            {
                if (info1.itemName.Equals(item_name))
                {
                    info = info1;
                    break;
                }
            }
            if (info != null)
            {
                DropPassPropTemp(info.itemName);
                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
                p.transform.name = p.transform.name.Replace("(Clone)", string.Empty);
                return p;
            }
            return null;
        }

        /// <summary>
        /// Chooses the filter by level, with StageIndex both as the default argument and for
        /// unmatched values. It then picks uniformly from the result. It returns null only when
        /// even the fallback list is empty.
        /// </summary>
        public Props GetPassPropsByConditonRandom(Props.PassiveType pass_type,ConditionLevel level = ConditionLevel.StageIndex)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            switch (level)
            {
                case ConditionLevel.GameRound:
                    result_list = GetPassPropsListByGameRound(pass_type);
                    break;
                case ConditionLevel.StageLevel:
                    result_list = GetPassPropsListByStageLevel(pass_type);
                    break;
                case ConditionLevel.StageIndex:
                    result_list = GetPassPropsListByStageIndex(pass_type);
                    break;
                case ConditionLevel.NextStageLevel:
                    result_list = GetPassPropsListByNextStageLevel(pass_type);
                    break;
                default:
                    result_list = GetPassPropsListByStageIndex(pass_type);
                    break;
            }
            if (result_list.Count == 0)
            {
                return null;
            }
            int index = UnityEngine.Random.Range(0, result_list.Count);
            PropsInfo info = result_list[index];
            DropPassPropTemp(info.itemName);
            EntityToken token = new EntityToken();
            token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
            Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
            p.transform.name = p.transform.name.Replace("(Clone)", string.Empty);
            return p;
        }

        /// <summary>
        /// Searches only currently droppable items of the type. If the name is not found there,
        /// which includes a name that is locked or capped, it spawns a random common item instead.
        /// </summary>
        public Props GetPassPropsByName(Props.PassiveType pass_type, string item_name)
        {
            List<PropsInfo> result_list = new List<PropsInfo>();
            result_list = GetPassPropsList(pass_type);
            if (result_list.Count == 0)
            {
                return null;
            }
            PropsInfo info = null;
            foreach (PropsInfo info1 in result_list)
            {
                if (info1.itemName.Equals(item_name))
                {
                    info = info1;
                    break;
                }
            }
            if (info != null)
            {
                DropPassPropTemp(info.itemName);
                EntityToken token = new EntityToken();
                token.sync_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                Props p = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props>();
                p.transform.name = p.transform.name.Replace("(Clone)", string.Empty);
                return p;
            }
            return getAllCommonPropsCloneByRandom();
        }

		#region activeProps
		/// <summary>
		/// When set, bomb requests are served as FireCracker. GetActivePropsByName also maps
		/// FireCracker back to Bomb while it is clear.
		/// </summary>
		private bool isDropFireCracker;
		public string GetBombName()
		{
			if (isDropFireCracker)
			{
				return "FireCracker";
			}
			return "Bomb";
		}

        /// <summary>
        /// Active items face only the lock check: no player-count test, tally or cap.
        /// </summary>
        private bool IsCanDropActivedPorps(PropsInfo p)
        {
            if (lock_list.Contains(p) && !unLock_list.Contains(p))
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Takes the first active item of the category and spawns drop_num copies, activating each
		/// one. If nothing matches, it returns an empty list.
		/// </summary>
		public List<Props> GetActivedPropsByType(Props.ActiveCategory type)
		{
			if (isDropFireCracker && type == Props.ActiveCategory.Bomb)
			{
				type = Props.ActiveCategory.FireCracker;
			}
			PropsInfo info = null;
			List<Props> result = new List<Props>();
			foreach (PropsInfo info1 in active_props_list)
			{
                if (info1.active_category == type)
                {
                    info = info1;
                    break;
                }
			}
			if( info != null )
			{
				for (int i = 0,length = info.drop_num; i < length; i++) {
					EntityToken token = new EntityToken ();
					token.sync_seed = UnityEngine.Random.Range (int.MinValue + 1, int.MaxValue - 1);
					Props p = PhotonNetwork.Instantiate (info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props> ();
					p.gameObject.SetActive (true);
					p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);	
					result.Add (p);
				}
			}
			return result;
		}

		/// <summary>
		/// Weighted tier pick. With weights 50, 30 and 20 the total is 100. rand 65 fails 65 &lt;
		/// 50, the running sum becomes 80, and 65 &lt; 80 selects tier 1.
		/// </summary>
		public List<Props> GetActivePropsByRandom()
		{
			List<Props> result = new List<Props>();
			int totalWeight = 0;
			for (int i = 0;i<active_weight_list.Count;i++)
			{
				totalWeight += active_weight_list[i];
			}
			int rand = UnityEngine.Random.Range(0, totalWeight);
			int temp = active_weight_list[0];
			for(int i = 1;i<=active_weight_list.Count;i++)
			{
				if(rand < temp)
				{
					return GetActivePropsByLevel(i-1);
				}
				if(i == active_weight_list.Count)
				{
					Debug.LogError("active drop error");
				}
				temp += active_weight_list[i];
			}
			Debug.LogError("active drop error");
			return result;
		}

		/// <summary>
		/// Levels 0 to 4 choose a tier list. Any other level leaves an empty list, which logs an
		/// error and returns an empty result. Candidates must be unlocked and at or below the
		/// current stage level, and the chosen name is spawned through GetActivePropsByName.
		/// </summary>
		public List<Props> GetActivePropsByLevel(int level)
		{
			List<PropsInfo> list = new List<PropsInfo>();
			switch (level)
			{
				case 0:
					list = active_level_1_list;
					break;
				case 1:
					list = active_level_2_list;
					break;
				case 2:
					list = active_level_3_list;
					break;
				case 3:
					list = active_level_4_list;
					break;
				case 4:
					list = active_level_5_list;
					break;
			}
            List<PropsInfo> list_can = new List<PropsInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                PropsInfo p = list[i];
                if (IsCanDropActivedPorps(p) && ddSystem.stageCtrl.level >= p.dropConditions.stageLevel)
                {
                    list_can.Add(p);
                }
            }
			// Random.Range(0, 0) returns 0, so the index is only used after the count check.
			int index = UnityEngine.Random.Range(0,list_can.Count);
			List<Props> result = new List<Props>();
			if(list_can.Count > 0)
			{
                result = GetActivePropsByName(list_can[index].itemName);
				return result;
			}
			Debug.LogError("Error active item " + level);
			return result;
		}

		/// <summary>
		/// Swaps Bomb and FireCracker in whichever direction the flag needs, then spawns drop_num
		/// copies of the first item with that exact name. An unknown name yields an empty list.
		/// </summary>
		public List<Props> GetActivePropsByName(string item_name)
		{
			if (isDropFireCracker && item_name.Equals("Bomb"))
			{
				item_name = "FireCracker";
			}
			else if (!isDropFireCracker && item_name.Equals("FireCracker"))
			{
				item_name = "Bomb";
			}
			PropsInfo info = null;
			foreach (PropsInfo info1 in active_props_list)
			{
                if (info1.itemName.Equals(item_name))
                {
                    info = info1;
                    break;
                }
			}
			List<Props> result = new List<Props>();
			if( info != null )
			{
				for (int i = 0,length = info.drop_num; i < length; i++) {
					EntityToken token = new EntityToken ();
					token.sync_seed = UnityEngine.Random.Range (int.MinValue + 1, int.MaxValue - 1);
					Props p = PhotonNetwork.Instantiate (info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props> ();
					p.transform.name = p.transform.name.Replace("(Clone)",string.Empty);
					result.Add (p);
				}
			}
			return result;
		}

		/// <summary>
		/// Searches the five active tiers, then the elf, common and treasure lists, and the first
		/// exact match wins. A passive match is counted once for num spawns in the per-stage tally,
		/// while active matches are not counted. It spawns num copies, so num of 0 or less gives an
		/// empty list.
		/// </summary>
		public List<Item> GetAllPropsByName(string item_name,int num = 1)
		{
				bool found = false;
				PropsInfo info = null;
				List<Item> result = new List<Item>();
				foreach (PropsInfo info1 in active_level_1_list)
				{
					if (info1.itemName.Equals(item_name))
					{
						found = true;
						info = info1;
						break;
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in active_level_2_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in active_level_3_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in active_level_4_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in active_level_5_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in passive_elf_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in passive_common_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (!found)
				{
					foreach (PropsInfo info1 in passive_treasure_list)
					{
						if (info1.itemName.Equals(item_name))
						{
							found = true;
							info = info1;
							break;
						}
					}
				}
				if (info != null)
				{
                    if (info.props_type == Props.PropsType.Passive)
                    {
                        DropPassPropTemp(info.itemName, num);
                    }
					for (int i = 0; i < num; i++)
					{
						EntityToken token = new EntityToken ();
						token.sync_seed = UnityEngine.Random.Range (int.MinValue + 1, int.MaxValue - 1);
						Props p = PhotonNetwork.Instantiate (info.itemName, born_pos, Quaternion.identity, 0, token.data).GetComponent<Props> ();
						p.transform.name = p.transform.name.Replace ("(Clone)", string.Empty);
						result.Add (p);
					}
				}
				return result;
		}

		/// <summary>
		/// Iterates each tier backwards so removals do not shift unvisited indices.
		/// active_props_list is left untouched, so name and category lookups can still spawn
		/// removed items.
		/// </summary>
		public void DeleteActivePropsByList(List<string> propsList)
		{
			for(int i = active_level_1_list.Count-1;i>=0;i--)
			{
				PropsInfo p = active_level_1_list[i];
				if (propsList.Contains(p.itemName))
				{
					active_level_1_list.Remove(p);
				}
			}
			for (int i = active_level_2_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = active_level_2_list[i];
				if (propsList.Contains(p.itemName))
				{
					active_level_2_list.Remove(p);
				}
			}
			for (int i = active_level_3_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = active_level_3_list[i];
				if (propsList.Contains(p.itemName))
				{
					active_level_3_list.Remove(p);
				}
			}
			for (int i = active_level_4_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = active_level_4_list[i];
				if (propsList.Contains(p.itemName))
				{
					active_level_4_list.Remove(p);
				}
			}
			for (int i = active_level_5_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = active_level_5_list[i];
				if (propsList.Contains(p.itemName))
				{
					active_level_5_list.Remove(p);
				}
			}
		}
        #endregion

        #region passiveProps
        /// <summary>
        /// Removes matching names from the passive lists, walking backwards for the same reason.
        /// lock_list and unLock_list keep any entries they already hold.
        /// </summary>
        public void DeletePassivePropsByList(List<string> propsList)
		{
			for (int i = passive_treasure_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = passive_treasure_list[i];
				if (propsList.Contains(p.itemName))
				{
					passive_treasure_list.Remove(p);
				}
			}
			for (int i = passive_common_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = passive_common_list[i];
				if (propsList.Contains(p.itemName))
				{
					passive_common_list.Remove(p);
				}
			}
			for (int i = passive_elf_list.Count - 1; i >= 0; i--)
			{
				PropsInfo p = passive_elf_list[i];
				if (propsList.Contains(p.itemName))
				{
					passive_elf_list.Remove(p);
				}
			}
		}
		#endregion

		/// <summary>
		/// On a stage change only the per-stage tally is cleared, so this stage's spawns stop
		/// counting against caps while drop_dict counts remain.
		/// </summary>
		public void onNotify(ObEvent obEvent)
		{
			ObEventType type = obEvent.type;
			if (type == ObEventType.NewStageChanged)
			{
                temp_drop_dict.Clear();
			}
		}

		/// <summary>
		/// The fixed position every spawn method passes to Photon.
		/// </summary>
		private Vector3 born_pos = new Vector3(-50,-50,0);

		/// <summary>
		/// Unregisters so the observer subject stops notifying a destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			ClearSelfFromSub();
		}

		public void ClearSelfFromSub()
		{
			NewStageChangeSub.GetInstance().removeObserver(this);
		}
    }
}
