/*
 * Holds inspector-set reward data for daily tasks and tells whether the starter reward was claimed
 * recently. Awake publishes the component as the static Instance and caches the DDSystem found on
 * the "system" object. The claim time lives in PlayerPrefs as a short date string:
 * SetGetDafaultRewardTime writes it and IsHadDefaultReward reads it back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Solvenex
{
	public class DailyTaskRewardsMgr : MonoBehaviour
	{
		public enum DailyTaskRewardType
		{
			HairCut,
			Eyes,
			FaceFeature,
			Weapon,
			Armor,
			Coin
		}


		[Serializable]
		public struct RewardInfo
		{
			public int rewardID;
			public Sprite icon;
			public string item_name;
			public DailyTaskRewardType rewardType;
			public Sex sex;
			public DictionaryOfGameLanguageAndString description;
		}

		[Serializable]
		public struct Daily_Award_RewardIDList
		{
			public List<int> rewardIdList;
		}

		//今天可能会掉落的奖励
		public List<RewardInfo> rewardsList;
		public List<Daily_Award_RewardIDList> dailyAwardRewardsIDList;
		DDSystem ddSystem;

		//新手5-4掉落的基础奖励
		public RewardInfo defaultReward;
		public int TotalRewardsCount { get; protected set; }
		public List<int> UnlockRewardsList { get; protected set; }

		public int DailyAwardCount { get; protected set; }
		public List<int> UnlockAwardsList { get; protected set; }

		/// <summary>
		/// Set in Awake, so the last instance to wake replaces any earlier one.
		/// </summary>
		public static DailyTaskRewardsMgr Instance { get; protected set; }
		void Awake()
		{
			Instance = this;
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}

		public void LoadData()
		{
		}

		/// <summary>
		/// Stores the count as given, with no range check.
		/// </summary>
		public void UnlockRewardCount(int count)
		{
			DailyAwardCount = count;
		}

		/// <summary>
		/// 每个日常关卡最多掉落一件DayyTaskReward
		/// </summary>
		public List<RewardInfo> TryGetReward()
		{
			List<RewardInfo> rewardList = new List<RewardInfo>(); //掉落的奖励
			return rewardList;
		}

		//判断新手奖励5-4是否已经领取
		public bool IsHadDefaultReward()
		{
			// With no stored key the default date lies decades back, so the method returns false.
			// A date stored two days ago gives Days 2, which is below 3, so the method returns
			// true. A date stored three days ago gives Days 3, so it returns false.
			string last_data = PlayerPrefs.GetString("GetDafaultRewardTime", "1970/1/1");
			DateTime lastDate = DateTime.Parse(last_data);
			DateTime cur_date = DateTime.Now;
			TimeSpan resultTime = cur_date - lastDate;
			if (resultTime.Days < 3)
				return true;
			return false;
		}

		/// <summary>
		/// Saves only the date part of the local time, in the current culture's short format, which
		/// IsHadDefaultReward parses back.
		/// </summary>
		void SetGetDafaultRewardTime()
		{
			DateTime dtNow = System.DateTime.Now;
			String str = dtNow.ToShortDateString().ToString();
			PlayerPrefs.SetString("GetDafaultRewardTime", str);
		}
	}
}
