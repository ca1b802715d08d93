/*
 * Runs the treasure chests: each one decides what it holds, spills it onto the floor and remembers
 * across a saved profile that it was opened. Opening goes from Interaction to OpenChest, which
 * adds any bonuses and starts the drop routine. On the master client only, that routine adjusts
 * the item counts for difficulty and daily tasks, then rolls each slot with the chest's own random
 * seed and fills item_list. Once the list is full, isDropThings is set and Update throws one item
 * out at a time until the list is empty. The fall RPCs can later drop a chest at a new position
 * and make it openable again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class Chest : SceneItem
	{
		/// <summary>
		/// Picks the equipment tier in the drop roll and how many items a non-basic chest must give
		/// before a supply and a coin are added.
		/// </summary>
		public ChestType chestType = ChestType.Basis;

		/// <summary>
		/// Each count is how many drop rolls that category gets, not a promise of that many items.
		/// </summary>
		public int supply_num = 0;
		public int coin_num = 0;
		public int common_props_num = 0;
		public int potion_num = 0;
		public int active_props_num = 0;
		public int treasure_props_num = 0;
		public int equip_num = 0;

		/// <summary>
		/// Each drop chance is a percentage, checked against a roll from 0 to 99, so 90 means a
		/// slot drops nine times out of ten.
		/// </summary>
		public int basic_item_drop_prob = 90;
		public int drop_potion_prob;
		public int drop_passive_common_prob = 40;//提供的普通被动，掉落的概率
		public int drop_passive_treasure_prob;
		public int drop_equip_prob;
		public int drop_active_prob;
		
		/// <summary>
		/// When false, ChangeItemNum leaves coin_num alone, both the difficulty bonus and the minus
		/// three.
		/// </summary>
		[NonSerialized]
		public bool isDropCoin = true;
		public bool isCanOpenByAttack = true;

		/// <summary>
		/// Set once item_list is full; Update then drains the list and clears the flag when it is
		/// empty.
		/// </summary>
		protected bool isDropThings = false;
		protected float drop_timer = 0;
		/// <summary>
		/// Holds the items chosen but not yet thrown; UpdateDropThings takes them out in random
		/// order.
		/// </summary>
		protected List<Item> item_list;
		protected Animator animator = null;
		
		SceneItemCollideDetector chest_detector;

		/// <summary>
		/// Stored as the inverse of the base class's isCanInteraction, so an opened chest can no
		/// longer be interacted with, and reopening it for use means setting this to false.
		/// </summary>
		protected bool isOpened
		{
			set 
			{
					isCanInteraction = !value;
				
			}
			get
			{
				return !isCanInteraction;
			}
		}

		/// <summary>
		/// In the profile, a false chest state means opened, because OpenChest saves false under
		/// this chest's name.
		/// </summary>
		public void ReadIsHadOpenStateOnProfile()
		{
			if(GameSettingMgr.singleton.isLoadProfile)
			{
				bool isHadOpen = ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name);

				if(!isHadOpen)
				{
					isOpened = true;
					
					animator.CrossFade("opened", 0.1f);
				}
			}

		}
		/// <summary>
		/// Keeps the animator on the opened pose whenever interaction is turned off.
		/// </summary>
		void PCC_isCanInteraction_change()
		{
			if(isOpened)
			{
				animator.CrossFade("opened", 0.1f);
			}
		}

		
		/// <summary>
		/// The rename must run before the profile lookup below, because the profile keys chests by
		/// their final name.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			if(null == transform.parent && ddSystem.stageCtrl.cur_stage != null)
			{
				transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
			}
			
			if(isNeedResetName)
			{
				// Adds the sibling index, level and stage index, so for example "chest" can become
				// "chest_3_2_1" and chests that share a name still get their own profile entries.
				transform.name = transform.name + "_" + transform.GetSiblingIndex() + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
				// Fixed per chest, so the drop rolls for this chest repeat the same way from the
				// same seed.
				random_seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
				
				int random = UnityEngine.Random.Range(0,10);
			}

			chest_detector = transform.Find("chest_collide").GetComponent<SceneItemCollideDetector>();
			
			animator = GetComponent<Animator>();
			item_list = new List<Item>();
			
			if(GameSettingMgr.singleton.isLoadProfile)
			{
				bool isHadOpen = ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name);
				
				if(!isHadOpen)
				{
					isOpened = true;
					
					animator.CrossFade("opened", 0.1f);
				}
			}

			// Nightmare lowers the basic, potion and common passive chances by 5, 3 and 3 points;
			// with the defaults, basic drops fall from 90 to 85 percent.
			if(GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				basic_item_drop_prob -= 5;
				drop_potion_prob -= 3;
				drop_passive_common_prob -= 3;
			}

			if(ddSystem.pvpMgr.getIsPVPMode && name.Contains("christmasTree") == false)
			{
				StartCoroutine(toOtherLayerDelay());
			}

		}

		protected override void IsCanInteractionChange()
		{
			base.IsCanInteractionChange();
			PCC_isCanInteraction_change();
			
		}

		protected override void Update()
		{
			base.Update();
			if(isDropThings == true)
			{
				UpdateDropThings();
			}
		}


		public override void Interaction(int playerId)
		{
			base.Interaction(playerId);
			OpenChest(playerId);
		}

		/// <summary>
		/// With no detector, only the opened state counts; otherwise a disabled detector also
		/// blocks interaction.
		/// </summary>
		public override bool IsCanInteraction()
		{
			if(chest_detector == null)
			{
				return !isOpened;
			}

			return chest_detector.enabled && !isOpened;
		}

		//打开宝箱的容器当中的具体效果
		public virtual void OpenChest(int playerId)
		{
		  // Counts and chances are changed here before the drop routine reads them, so these
		  // bonuses are also scaled by ChangeItemNum later.
		  if(!isOpened)
		  {
			bool isPVPMode = ddSystem.pvpMgr.getIsPVPMode;
			if(ddSystem.gameDataMgr.IsHadFortuneGenius() == true && !isPVPMode)
			{
				TreatureGenius();
			}
			
			
			animator.CrossFade("open", 0.1f);

			  Hero player = PhotonView.Find(playerId).GetComponent<Hero>();
			  
			  // With this potion, coins are doubled before the difficulty scaling, so 4 coins
			  // become 8 and then take the 33 percent step on 8.
			  if(player.isHadWeathltyPotion == true)
			  {
					coin_num *= 2;
			  }
			
			//开箱子的时候，把玩家正在站的宝箱碰撞体暂时禁用，这样才可以让玩家重新走到该箱子的碰撞体范围内。
			  GetComponentInChildren<SceneItemCollideDetector>().enabled = false;

				if(!isPVPMode)
					photonView.RPC("RpcAchievementForChest",PhotonTargets.All);

			// Saved as false, which ReadIsHadOpenStateOnProfile and Start read back as already
			// opened.
			ddSystem.profileMgr.profileHolder.SetCurStageChest(transform.name,false);

			// The first part of the coroutine runs at once, before isOpened is set, so dropThings
			// passes its own opened check; if the two lines swapped, nothing would drop.
			StartCoroutine(dropThings());
			isOpened = true;
		  }
		}

		[PunRPC]
		protected void RpcAchievementForChest()
		{
			ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Smell_of_Treasure, 1);
			ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Cornucopia, 1);
		}

		/// <summary>
		/// In PVE only, each level of GameDifficulty above 1 adds about a third more supplies and
		/// coins, rounded up. Example: 5 supplies at difficulty 3 gives ceil(1.65) = 2, and 5 + 2 ×
		/// 2 = 9.
		/// </summary>
		protected void ChangeItemNum()
		{
			if(GameSettingMgr.singleton.gameMode != GameMode.PVE)
			{
				return;
			}

			if(supply_num > 0)
			{
				int increase = (int)Mathf.Ceil(this.supply_num * 0.33f);
				supply_num += increase * (DDSystem.GameDifficulty - 1);
			}

			if (coin_num > 0 && isDropCoin)
			{
				int increase = (int)Mathf.Ceil(this.coin_num * 0.33f);
				coin_num += increase * (DDSystem.GameDifficulty - 1);
			}

			// Basis, Silver and Golden chests at difficulty 3 or higher lose 3 supplies and 3
			// coins and return here, so they get no other count changes and no daily task changes.
			if(this.chestType == ChestType.Basis || this.chestType == ChestType.Silver || this.chestType == ChestType.Golden)
			{
				if(DDSystem.GameDifficulty >= 3)
				{
					supply_num -= 3;
					if(isDropCoin)
					{
						coin_num -= 3;
					}
					return;
				}
			}

			// The tiers are exclusive: difficulty 4 or more always adds one or two, difficulty 3
			// adds one or has a 50 percent chance of one, and difficulty 2 has a 50 or 20 percent
			// chance of one; empty categories stay empty.
			if(DDSystem.GameDifficulty >= 4)
			{
				if(common_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						common_props_num += 2;
					}
					else
					{
						common_props_num += 1;
					}
				}
				if(potion_num > 0)
				{
					potion_num += 1;
				}
				if(active_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						active_props_num += 2;
					}
					else
					{
						active_props_num += 1;
					}
				}
				if(treasure_props_num > 0)
				{
					treasure_props_num += 1;
				}
				if(equip_num > 0)
				{
					equip_num += 1;
				}
			}
			else if(DDSystem.GameDifficulty >= 3)
			{
				if(common_props_num > 0)
				{
					common_props_num += 1;
				}
				if(potion_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						potion_num += 1;
					}
				}
				if(active_props_num > 0)
				{
					active_props_num += 1;
				}
				if(treasure_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						treasure_props_num += 1;
					}
				}
				if(equip_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
							equip_num += 1;
					}
				}
			}
			else if(DDSystem.GameDifficulty >= 2)
			{
				if(common_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						common_props_num += 1;
					}
				}
				if(potion_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 20)
					{
							potion_num += 1;
					}
				}
				if(active_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 50)
					{
						active_props_num += 1;
					}
				}
				if(treasure_props_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 20)
					{
						treasure_props_num += 1;
					}
				}
				if(equip_num > 0)
				{
					int ran = UnityEngine.Random.Range(0, 100);
					if(ran < 20)
					{
						equip_num += 1;
					}
				}
			}

			// Foison turns active prop and potion slots into supply slots, so the totals stay the
			// same.
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Foison))
			{
				supply_num += active_props_num;
				supply_num += potion_num;
				active_props_num = 0;
				potion_num = 0;
				Debug.LogWarning("DailyTaskType.Foison  don't drop Active Props and Potion");
			}

			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster) || 
			   DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing))
			{
				Debug.LogWarning("DailyTaskType.DinosaurMaster , DailyTaskType.ElfsKing  don't drop Treasure Props");
				treasure_props_num = 0;
			}

			
			// Runs after Foison, so with both tasks on, half of the combined supply count, rounded
			// down, becomes active prop slots; for example 7 supplies give 3.
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair))
			{
				Debug.LogWarning("DailyTaskType.IamVampair   don't drop supply");
				active_props_num += (supply_num/2);
				supply_num = 0;
			}
		}

		/// <summary>
		/// Only the master client builds the list. Each category rolls once per slot against its
		/// chance, and the yields spread the categories over several frames.
		/// </summary>
		[DoNotRename]
		IEnumerator dropThings()
		{
			if(false == PhotonNetwork.isMasterClient)
			{
				yield break;
			}

			if(isOpened)
			{
				yield break;
			}

			ChangeItemNum();

			drop_timer = 0.4f;

			int random = 0;
			// The global random state is saved, reseeded with this chest's seed and put back at
			// the end, so random calls outside the routine keep their own sequence.
			UnityEngine.Random.State old_state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(random_seed);

			bool isPVPMode = ddSystem.pvpMgr.getIsPVPMode;

			for (int i = 0; i < supply_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				
				if(random < basic_item_drop_prob)
				{
					Supply s;
					if(!isPVPMode)
					{
						s = ddSystem.supplyMgr.getSupplyColneByRandom();
					}
					else 
					{
						s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
					}
					item_list.Add(s);
				}
			}

			yield return null;
			
			for (int i = 0; i < coin_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				
				if(random < basic_item_drop_prob)
				{
					Coin s;
					
					if(!isPVPMode)
					{
						s = ddSystem.coinMgr.getCoinCloneByRandomProb();
					}
					else
					{
						s = ddSystem.pvpMgr.pvpMode.GetCoinCloneByRandom();
					}

					item_list.Add(s);
				}
			}
	
			yield return null;	
			
			for (int i = 0; i < potion_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_potion_prob)
				{
					Potion p;
					if(!isPVPMode)
					{
						p = ddSystem.potionMgr.GetAllPotionByRandom();
					}
					else
					{
						p = ddSystem.pvpMgr.pvpMode.GetPotionByRandom();
					}

					item_list.Add(p);
				}
			}
			
			yield return null;
			
			for(int i = 0; i < common_props_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_passive_common_prob)
				{
					Props p;

					if(!isPVPMode)
					{
						p = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, appear_condition);
					}
					else
					{
						p = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Common);
					}

					item_list.Add(p);
				}
			}

			yield return null;
			
			for(int i = 0; i < treasure_props_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_passive_treasure_prob)
				{
					Props p;

					if(!isPVPMode)
					{
						p = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, appear_condition);
					}
					else
					{
						p = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Treasure);
					}


					// Only treasure passives are checked for null before they are added.
					if(null != p)
					{
						item_list.Add(p);
					}
				}
			}

			yield return null;
			
			for(int i = 0; i < equip_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_equip_prob)
				{
					Equipment equip = null;

					if(!isPVPMode)
					{
						// Basis chests split 50/50 between the last and the current stage level,
						// Silver gives the current level 30 percent and the next level 70 percent,
						// Golden splits 50/50 between current and next, and any other type uses
						// appear_condition.
						if(this.chestType == ChestType.Basis)
						{
							random = UnityEngine.Random.Range(0, 100);
							if(random < 50)
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.LastStageLevel);
							}else
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.CurStageLevel);
							}

						}else if(this.chestType == ChestType.Silver)
						{
							random = UnityEngine.Random.Range(0, 100);
							if(random < 30)
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.CurStageLevel);
							}else
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.NextStageLevel);
							}
						}else if(this.chestType == ChestType.Golden)
						{
							random = UnityEngine.Random.Range(0, 100);
							if(random < 50)
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.CurStageLevel);
							}else
							{
								equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.NextStageLevel);
							}
						}else
						{
							equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(appear_condition);
						}
					}
					else
					{
						equip = ddSystem.pvpMgr.pvpMode.GetEquipmentByConditionRandom();
					}

					item_list.Add(equip);
				}
			}

			yield return null;
		
			for(int i = 0; i < active_props_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_active_prob)
				{
					List<Props> ps = new List<Props>() ;
					if(!isPVPMode)
					{
						ps = ddSystem.propsMgr.GetActivePropsByRandom();
					}
					else
					{
						ps = ddSystem.pvpMgr.pvpMode.GetActivePropsByRandom();
					}

					// KnivesParty throws away the rolled list and uses the dagger active props in
					// its place.
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.KnivesParty))
					{
						ps = ddSystem.propsMgr.GetActivedPropsByType(Props.ActiveCategory.Dagger);
					}
					
					for(int k = 0; k < ps.Count; k++)
					{
						item_list.Add(ps[k]);
					}
				}
				
			}

			
			yield return null;

			// Ensures that at least one item drops, even when every roll fails.
			if(item_list.Count == 0)
			{
				Supply s;
				if(!isPVPMode)
				{
					 s = ddSystem.supplyMgr.getSupplyColneByRandom();
				}
				else  
				{
					s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
				}
				item_list.Add(s);
			}
			
			

			// Adds one supply and one coin, once only, when a Silver, Golden or Great_Golden chest
			// rolls fewer than 3, 5 or 6 items; the list is not filled up to that number.
			if(this.chestType == ChestType.Basis)
			{

			}
			else if(this.chestType == ChestType.Silver)
			{
				if(item_list.Count < 3)
				{
					Supply s;
					if(!isPVPMode)
					{
						s = ddSystem.supplyMgr.getSupplyColneByRandom();
					}else
					{
						s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
					}
					item_list.Add(s);
					Coin c;
					if(!isPVPMode)
					{
						c = ddSystem.coinMgr.getCoinCloneByRandom();
					}else
					{
						c = ddSystem.pvpMgr.pvpMode.GetCoinCloneByRandom();
					}
					item_list.Add(c);
				}
			}
			else if(this.chestType == ChestType.Golden)
			{
				if(item_list.Count < 5)
				{
					Supply s;
					if(!isPVPMode)
					{
						s = ddSystem.supplyMgr.getSupplyColneByRandom();
					}else
					{
						s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
					}
					item_list.Add(s);
					Coin c;
					if(!isPVPMode)
					{
						c = ddSystem.coinMgr.getCoinCloneByRandom();
					}else
					{
						c = ddSystem.pvpMgr.pvpMode.GetCoinCloneByRandom();
					}
					item_list.Add(c);
				}
			}
			else if(this.chestType == ChestType.Great_Golden)
			{
				if(item_list.Count < 6)
				{
					Supply s;
					if(!isPVPMode)
					{
						s = ddSystem.supplyMgr.getSupplyColneByRandom();
					}else
					{
						s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
					}
					item_list.Add(s);
					Coin c;
					if(!isPVPMode)
					{
						c = ddSystem.coinMgr.getCoinCloneByRandom();
					}else
					{
						c = ddSystem.pvpMgr.pvpMode.GetCoinCloneByRandom();
					}
					item_list.Add(c);
				}
			}

			isDropThings = true;
			UnityEngine.Random.state = old_state;
		}

		/// <summary>
		/// Throws one item after each delay of 0.05 to 0.2 seconds, starting with the delay set
		/// when the list was built.
		/// </summary>
		void UpdateDropThings()
		{
			if(item_list.Count == 0)
			{
				isDropThings = false;
				return;
			}

			drop_timer -= Time.deltaTime;
			if(drop_timer < 0)
			{
				drop_timer = UnityEngine.Random.Range(0.05f, 0.2f);

				int which_u = UnityEngine.Random.Range(0, item_list.Count);

				Item item = item_list[which_u];
				
				if(item == null)
				{
					return;
				}
				item.gameObject.SetActive(true);

				item.ResetSyncPosTimer = 2f;

				DropEntity drop = item.GetComponent<DropEntity>(); 

				item.transform.localPosition = this.transform.position;
				
				// The throw goes at an angle from -180 to 0 degrees with a speed of 2.5 to 6.
				// Between -60 and -120 degrees the speed drops by 30 percent, so a throw straight
				// down at 4 leaves at 2.8.
				int angle = UnityEngine.Random.Range(-180, 0); //在 -180 ~ 0 度之间扔
				float z_speed = UnityEngine.Random.Range(2.5f, 6f);
				
				if(angle <-60 && angle>-120)
				{
					z_speed *= 0.7f;
				}

				// The constant turns degrees into radians, so the two lines split the speed into x
				// and y parts.
				float tx = Mathf.Cos(angle * 0.017453292f) * z_speed;
				float ty = Mathf.Sin(angle * 0.017453292f) * z_speed;
				
				item.transform.Find("shadow").GetComponent<BoxCollider2D>().enabled = true;
				
				// Removed only after a throw, so each item leaves the chest once.
				item_list.Remove(item);
								
				drop.Drop(tx, ty, this.transform.position);
			}
		}

		/// <summary>
		/// Scatters 25 landing effects within 1.5 units left or right and from 0.8 below to 0.2
		/// above the chest, then shakes the camera and the joystick once.
		/// </summary>
		[DoNotRename]
		void FallToGround()
		{
			for(int i = 0; i < 25; i++)
			{
				GameObject go = ddSystem.effectsMgr.getEffectByName("JumpOnGroundEffect");

				float rx = UnityEngine.Random.Range(-1.5f, 1.5f);
				float ry = UnityEngine.Random.Range(-0.8f, 0.2f);

				Vector3 v3 = this.transform.localPosition;
				v3.x += rx;
				v3.y += ry;
				go.transform.localPosition = v3;
			}
			
			ddSystem.camCtrl.Shake();
			ddSystem.joystickCtrl.ShakeJoystick(0.3f);
		}

		public void SetDetectable(bool isCanDetect)
		{
			if(isCanDetect)
			{
				chest_detector.enabled = true;
			} else
			{
				chest_detector.enabled = false;
			}
		}


		/// <summary>
		/// Sends the fall to every client, so they all play it and move the chest.
		/// </summary>
		public void RpcFallToGround(Vector3 pos)
		{
			photonView.RPC("OnEventBeginFallToGround", PhotonTargets.All, pos);
		}

		[PunRPC]
		protected void OnEventBeginFallToGround(Vector3 pos)
		{
			// Gets the animator here when it is still null, because this RPC can arrive before
			// Start has set it.
			if(null == animator)
			{
				animator = GetComponent<Animator>();
			}
			animator.Play("fall");
			// Position sync is turned off so the fall isn't moved by synced positions while it
			// plays.
			IsSyncPos = false;
			StartCoroutine(DelayShow(pos));
		}

		/// <summary>
		/// Waits two end-of-frame points before moving the chest, then makes it openable again and
		/// turns its detector back on.
		/// </summary>
		IEnumerator DelayShow(Vector3 pos)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			this.transform.position = pos;
			
			isOpened = false;

			if(chest_detector != null)
			{	
				chest_detector.enabled = true;
			}

		}

		/// <summary>
		/// Adds one supply roll and one coin roll, three points to the passive and equipment
		/// chances and eight points to the active prop chance.
		/// </summary>
		public virtual void TreatureGenius()
		{
			//增加一个物品，增加被动道具饰品的得到概率，增加主动道具的得到概率
			supply_num += 1;
			coin_num += 1;
			drop_passive_common_prob += 3;
			drop_passive_treasure_prob += 3;
			drop_equip_prob += 3;
			drop_active_prob += 8;
		}
	}

	//小宝箱子
	public class ChestSubBranch : Chest
	{
		/// <summary>
		/// Plays the opening and saves its state like the base chest, but without the fortune bonus
		/// and with the achievement RPC sent after opening.
		/// </summary>
		public override void OpenChest(int playerId)
		{
			if(!isOpened)
			{
				animator.CrossFade("open", 0.1f);

				Hero player = PhotonView.Find(playerId).GetComponent<Hero>();
				
				if(player.isHadWeathltyPotion == true)
				{
					coin_num *= 2;
				}
				
				//开箱子的时候，把玩家正在站的宝箱碰撞体暂时禁用，这样才可以让玩家重新走到该箱子的碰撞体范围内。
				GetComponentInChildren<SceneItemCollideDetector>().enabled = false;
				
				ddSystem.profileMgr.profileHolder.SetCurStageChest(transform.name,false);

				// Runs right away in this same call, so it must come before isOpened is set, or
				// its opened check would stop it.
				dropThings();
				
				isOpened = true;

				if(!ddSystem.pvpMgr.getIsPVPMode)
					photonView.RPC("RpcAchievementForChest",PhotonTargets.All);
			}
		}


		/// <summary>
		/// Runs in one frame with no yields, so setting isDropThings before the list is filled does
		/// no harm. Equipment slots always give an item: one roll from 0 up to the sum of the
		/// equipment and treasure chances picks the kind. Example: with 30 and 10, rolls 0 to 14
		/// give armor, 15 to 29 give a weapon and 30 to 39 give a treasure passive.
		/// </summary>
		[DoNotRename]
		void dropThings()
		{
			
			if(false == PhotonNetwork.isMasterClient)
			{
				return;
			}

			if(isOpened)
			{
				return;
			}

			ChangeItemNum();

			isDropThings = true;

			drop_timer = 0.3f;

			int random = 0;
			UnityEngine.Random.State old_state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(random_seed);

			bool isPVPMode = ddSystem.pvpMgr.getIsPVPMode;

			int equip_and_treatu_sum_prob = drop_equip_prob + drop_passive_treasure_prob;


			for(int i = 0; i < equip_num; i++)
			{
				random = UnityEngine.Random.Range(0, equip_and_treatu_sum_prob);
				if(random < drop_equip_prob)
				{
					Equipment equip;
					if(random < drop_equip_prob * 0.5)
					{
						if(!isPVPMode)
						{
							equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, appear_condition);
						}else
						{
							equip = ddSystem.pvpMgr.pvpMode.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR);
						}
						item_list.Add(equip);
					}
					else
					{
						if(!isPVPMode)
						{
							equip = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, appear_condition);
						}else
						{
							equip = ddSystem.pvpMgr.pvpMode.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON);
						}
						item_list.Add(equip);
					}
				}else
				{
					Props p;
					if(!isPVPMode)
					{
						p = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, appear_condition);
					}else
					{
						p = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Treasure);
					}
					item_list.Add(p);
				}
			}


			// Supplies, coins and active props roll as in the base chest; potions, common passives
			// and the minimum top-up are skipped.
			for (int i = 0; i < supply_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < basic_item_drop_prob)
				{
					Supply s;
					if(!isPVPMode)
					{
						s = ddSystem.supplyMgr.getSupplyColneByRandom();
					}else
					{
						s = ddSystem.pvpMgr.pvpMode.getSupplyColneByRandom();
					}
					item_list.Add(s);
				}
			}
			
			for (int i = 0; i < coin_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < basic_item_drop_prob)
				{
					Coin s;
					if(!isPVPMode)
					{
						s = ddSystem.coinMgr.getCoinCloneByRandomProb();
					}else
					{
						s = ddSystem.pvpMgr.pvpMode.GetCoinCloneByRandom();
					}
					item_list.Add(s);
				}
			}
			

			for(int i = 0; i < active_props_num; i++)
			{
				random = UnityEngine.Random.Range(0, 100);
				if(random < drop_active_prob)
				{
					List<Props> ps;
					if(!isPVPMode)
					{
						ps = ddSystem.propsMgr.GetActivePropsByRandom();
					}else
					{
						ps = ddSystem.pvpMgr.pvpMode.GetActivePropsByRandom();
					}
					
					for(int k = 0; k < ps.Count; k++)
					{
						item_list.Add(ps[k]);
					}
				}
			}

			UnityEngine.Random.state = old_state;
		}
	}


	//需要钥匙才能解开的箱子（血瓶房）
	public class KeyChest : Chest
	{

	}
}
