/*
 * Places an item on a daily-task pedestal and reports whether it has been taken. Init renames the
 * object with its sibling index, stage level and stage index, then derives a seed from that name
 * with GetSyncSeed, so the seeded Born methods draw the same item for the same name. Each Born
 * method creates an item, parents it to the noumenon child and marks it not for sale. It also ties
 * the item to this pedestal's photon view id and repeats the placement after 0.5 seconds. A static
 * list shared by all pedestals keeps passive treasures from repeating until ClearDropData empties
 * it.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
	public class PedestalForDailyTask : Photon.MonoBehaviour
	{
		DDSystem ddsystem;

		/// <summary>
		/// 确定唯一id的随机种子
		/// </summary>
		int random_seed;
		bool isInit;

		void Awake()
		{
			Init();
		}

		void Init()
		{
			// The guard lets Init run only once, so the name suffix is not appended twice.
			if (isInit) return;

			isInit = true;

			ddsystem = GameObject.Find("system").GetComponent<DDSystem>();

			// A pedestal with no parent is moved under the stage's other_layer before its sibling
			// index is read.
			if (transform.parent == null)
				transform.parent = ddsystem.stageCtrl.cur_stage.other_layer;
			
			name += "_" + transform.GetSiblingIndex() + "_" + ddsystem.stageCtrl.level + "_" + ddsystem.stageCtrl.stageIndex;//不用photonview.id，此时还未网络同步
			random_seed = ddsystem.GetSyncSeed(name);
		}

		public static void ClearDropData()
		{
			_treasureCategoryIndexDropList.Clear();
		}

		static List<int> _treasureCategoryIndexDropList = new List<int>();
		Item item_obj;
		public bool b_get_item
		{
			get
			{
				// Taken means the item exists and is no longer a child of noumenon, so no item
				// counts as not taken.
				if (item_obj == null)
					return false;
				if (item_obj.transform.parent.name.Equals("noumenon"))
					return false;
				return true;
			}
		}

		public void BornEquipment(Equipment.EquipType equipType)
		{
			UnityEngine.Random.State last = UnityEngine.Random.state;
			// Seeding before the draw and restoring the old state after keeps the choice fixed per
			// pedestal without altering later random use.
			UnityEngine.Random.InitState(random_seed);
			StageLevel pedestal_level;
			// Range(0,2) gives 0 or 1, so level_4 and level_5 each come up half the time.
			if (UnityEngine.Random.Range(0,2) > 0)
			{
				pedestal_level = StageLevel.level_4;
			}
			else
			{
				pedestal_level = StageLevel.level_5;
			}

			Item item = ddsystem.equipMgr.GetEquipmentByLevel(equipType, pedestal_level);
			item.gameObject.SetActive(true);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
			item.IsForSale = false;
			item.ParentId = photonView.viewID;
			UnityEngine.Random.state = last;
			
			item_obj = item;

			StartCoroutine(DelaySetPos(item));
		}

		public void BornPassive()
		{
			UnityEngine.Random.State last = UnityEngine.Random.state;
			UnityEngine.Random.InitState(random_seed);

			Props item;
			// Repeats the draw until it gets a treasure category not yet in the list, then records
			// that category.
			while (true)
			{
				item = ddsystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, ConditionLevel.GameRound) as Props;
				if (_treasureCategoryIndexDropList.Contains((int)item.treasure_category))
					continue;
				_treasureCategoryIndexDropList.Add((int)item.treasure_category);
				break;
			}

			item.gameObject.SetActive(true);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
			item.IsForSale = false;
			item.ParentId = photonView.viewID;
			UnityEngine.Random.state = last;
			
			item_obj = item;
			StartCoroutine(DelaySetPos(item));
		}

		public void BornKnife()
		{
			UnityEngine.Random.State last = UnityEngine.Random.state;
			UnityEngine.Random.InitState(random_seed);

			Item item;
			// Values 0 to 3 map to one scabbard element each, at equal odds.
			int rand = Random.Range(0, 4);
			if (rand == 0)
				item = ddsystem.propsMgr.getTreasureCloneByType(Props.TreasureCategory.Small_Magic_Scabbard_Electric);
			else if (rand == 1)
				item = ddsystem.propsMgr.getTreasureCloneByType(Props.TreasureCategory.Small_Magic_Scabbard_Fire);
			else if (rand == 2)
				item = ddsystem.propsMgr.getTreasureCloneByType(Props.TreasureCategory.Small_Magic_Scabbard_Ice);
			else
				item = ddsystem.propsMgr.getTreasureCloneByType(Props.TreasureCategory.Small_Magic_Scabbard_Poison);

			item.gameObject.SetActive(true);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
			item.IsForSale = false;
			item.ParentId = photonView.viewID;
			UnityEngine.Random.state = last;
			item_obj = item;
			StartCoroutine(DelaySetPos(item));
		}

		/// <summary>
		/// No random draw happens here, so there is no seeding.
		/// </summary>
		public void BornBigEgg()
		{
			Item item;
			item = ddsystem.propsMgr.getTreasureCloneByType(Props.TreasureCategory.BigEgg);
			item.gameObject.SetActive(true);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
			item.IsForSale = false;
			item.ParentId = photonView.viewID;
			
			item_obj = item;
			StartCoroutine(DelaySetPos(item));
		}

		public void BornElf(Props.ElfCategory elfCategory)
		{
			Props item = ddsystem.propsMgr.getElfPropsCloneByType(elfCategory);
			item.gameObject.SetActive(true);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
			item.IsForSale = false;
			item.ParentId = photonView.viewID;
			
			item_obj = item;
			StartCoroutine(DelaySetPos(item));
		}

		IEnumerator DelaySetPos(Item item)
		{
			// After half a second the item is parented and positioned on noumenon again.
			yield return new WaitForSeconds(0.5f);
			item.transform.parent = transform.Find("noumenon");
			item.transform.localPosition = new Vector3(0, 0.05f, 0);
		}

		[DoNotRenameAttribute]
		public void FallToGround(Vector3 pos)
		{
			// Plays the fall animation and moves the pedestal at once.
			this.GetComponent<Animator>().Play("fall");
			this.transform.position = pos;
		}
		IEnumerator DelayShow(Vector3 pos)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			this.transform.position = pos;
		}
	}
}
