/*
 * Runs a boss stage from the intro to the reward. On start it either restores a stage whose chest
 * has already dropped, or waits until every client has loaded. It then plays the boss intro
 * (camera pan, boss start animation, painting, input locks), and on the master client it creates
 * the reward chest away from the arena. Update watches boss_list and calls bossDie once, when
 * every listed boss is active on the network and dead. bossDie drives the death camera, input
 * recovery, chest drop, item unlocks and achievements. Several overlapping coroutines move the
 * input layer between IGNORE, Listener and GAME, with delays taken from the public timer fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class BossStageCtrl : MonoBehaviour, Observer {

		// 宝箱出生点
		public Transform born_gold_chest_pos;
		// 宝箱预制体
		public GameObject gold_chest_prefab;

		// boss列表
		public List<Monster> boss_list;

		// boss类型
		public BossType boss_type;
		// 是否指定入场视角控制
		public bool isNeed_boss_enter_InputCtrl;
		// boss 与 hero 中心点的偏移
		public Vector3 cam_boss_offset;
		// 视角移动速度
		public float cam_move_speed = 11f;
		// 可以开始显示Boss动画
		public float can_show_boss_start_anim_timer;
		// 可以显示boss画像
		public float can_show_boss_painting_timer;
		// 重置视角
		public float cam_reset_timer;
		// 恢复输入
		public float recover_input_timer;
		// boss被发现的动画
		public float boss_discover_timer;
	
		/// <summary>
		/// Looked up in Start from the object named "system"; every other method reads it, so Start
		/// must run before any of them.
		/// </summary>
		DDSystem ddSystem;
		// 可以跳过动画
		public float can_skip_anim_timer;

		// 是否需要给boss死亡设置入场视角控制
		public bool isNeed_boss_die_InputCtrl;
		// 恢复boss死亡时的输入
		public float boss_die_recover_input_timer;
		// boss死亡后刷宝箱
		public float born_gold_chest_timer;

		/// <summary>
		/// Gates every camera change this class makes: the intro offset and speed, their reset, and
		/// the reset on skip.
		/// </summary>
		public bool isNeedMoveCamera = true;
		/// <summary>
		/// Camera speed saved by beginCamCtrl and written back by recoverInput.
		/// </summary>
		float old_cam_speed;

		/// <summary>
		/// Stops Update from calling bossDie again. It is set when the bosses die or when a loaded
		/// profile has already dropped the chest, and cleared by ChanegBoss.
		/// </summary>
		bool isBossDie;

		BossStageUI bossStageUI;

		[SerializeField]
		PedestalForBoss pedestalForBoss;
		/// <summary>
		/// Set only by BornChestOnStart, which runs on the master client, so it stays null on the
		/// other clients.
		/// </summary>
		GameObject chest_obj;

		/// <summary>
		/// Limits the skip RPC to one send per controller.
		/// </summary>
		bool isHadSkip;

		bool isEndPainting;

        /// <summary>
        /// When true, DelayShowAnim ends at once without unlocking anything.
        /// </summary>
        bool isReturnUnlock;
		// Use this for initialization
		void Start () {
			// Registers itself on DDSystem so other code can reach this controller.
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
			ddSystem.bossStageCtrl = this;
            bossStageUI = GetComponent<BossStageUI> ();

			// A loaded profile whose chest already dropped skips the intro: the boss counts as
			// dead, and the pedestal only follows the existing chest.
			if (GameSettingMgr.singleton.isLoadProfile && ddSystem.profileMgr.isHadDropChest) {
				isBossDie = true;
				StartCoroutine (DelayBornPedestal ());
			} else {
				float wait_seconds = 0.0f;

				OffLineDataMgr.singleton.SaveData ();

				// A loaded profile adds one second before the intro starts to poll for loaded
				// clients.
				if (GameSettingMgr.singleton.isLoadProfile) {
					wait_seconds = 1f;
				}
				StartCoroutine (BossStartDelay(wait_seconds));
				// Only the master creates the chest, so one networked copy exists.
				if (PhotonNetwork.isMasterClient) {
					StartCoroutine (BornChestOnStartDelay ());
				}
			}
		}
			
		/// <summary>
		/// Waits the given seconds, then checks every 0.1 s until all clients report their scene
		/// loaded, and only then starts the intro and the BGM.
		/// </summary>
		IEnumerator BossStartDelay(float seconds)
		{
			yield return new WaitForSeconds (seconds);

            while (true) {
				if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
					break;
				}
				yield return new WaitForSeconds (0.1f);
			}

			if (isNeed_boss_enter_InputCtrl) {
				// Started by name so that SkipStartAnim can stop them with StopCoroutine(string).
				StartCoroutine ("beginCamCtrl");
				StartCoroutine ("OverCamCtrl");
			}

			yield return new WaitForSeconds (0.3f);
			ddSystem.stageCtrl.PlayBossBGM ();

        }

		/// <summary>
		/// Polls every 0.1 s for as long as this object lives. Each pass moves the pedestal beside
		/// the first chest whose name contains "goldChest", using the same (2.5, 0.5, 0) offset
		/// that bornGoldChest uses. The break only leaves the foreach loop.
		/// </summary>
		IEnumerator DelayBornPedestal()
		{
            while (true) {
				yield return new WaitForSeconds (0.1f);

				Chest[] chests = FindObjectsOfType<Chest> ();
				foreach (Chest chest in chests) {
					if (chest.name.Contains("goldChest")) {
						Vector3 pedestal_pos = chest.transform.position + new Vector3 (2.5f, 0.5f, 0f);
						if (pedestalForBoss != null) {
							pedestalForBoss.transform.position = pedestal_pos;
						}
						break;
					}
				}
			}
		}

		// Update is called once per frame
		void Update () {
			// Death is not checked while the game is over or while clients are still loading.
			if (GameSettingMgr.singleton.isGameOver) {
				return;
			}
			if (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				return;
			}
			
			if (isBossDie == false) {
				
				// Starts as true and is cleared by a living boss or by any entry that is null, has
				// no photonView or is not active. An entry like that blocks bossDie; an empty list
				// counts as all dead.
				bool is_boss_die = true;
				Monster boss = null;
				foreach (Monster i_boss in boss_list) {
					if (null != i_boss && null != i_boss.photonView && i_boss.photonView.isActived)
					{
						if (i_boss.IsAlive)
						{
							is_boss_die = false;
							boss = i_boss;
							break;
						}
					}
					else
					{
						is_boss_die = false;
						break;
					}
				}
				// Moves the first living boss to the front, because the camera and the achievement
				// code read boss_list[0]. For example, [A dead, B alive] becomes [B, A], so when
				// every boss is dead the last one still alive stays in front.
				if (boss != null) {
					boss_list.Remove (boss);
					boss_list.Insert (0, boss);
				}
				if (is_boss_die) {
					isBossDie = true;
					bossDie ();
				}
			}
		}

		/// <summary>
		/// Swaps in a new boss list and re-arms the death check; the intro does not run again.
		/// </summary>
		public void ChanegBoss(List<Monster> boss)
		{
            Debug.LogWarning("ChanegBoss");
			boss_list = boss;
			isBossDie = false;
		}

		// boss出场的软控制
		IEnumerator beginCamCtrl()
		{
			// The layer is forced to IGNORE at the start, after 0.8 s, and again after the camera
			// setup.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

			yield return new WaitForSeconds (0.8f);
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
			bossStageUI.HideBossStatusUI ();

			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			if (isNeedMoveCamera) {
				Hero hero = ddSystem.GetLocalPlayer ();
				// Points the camera from the stage entry toward the first boss. If that lookup
				// throws, the error is logged and the offset is measured from the local hero
				// instead.
				try {
					DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = (boss_list [0].transform.position - ddSystem.stageCtrl.cur_stage.entry_way.transform.position) + cam_boss_offset;
				} catch (Exception e) {
					Debug.LogError (e);
					DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = (boss_list [0].transform.position - hero.transform.position) + cam_boss_offset;
				}
				// The previous speed is kept so that recoverInput can put it back.
				old_cam_speed = DDSystem.MainCamera.GetComponent<CameraCtrl> ().cam_move_speed;
				DDSystem.MainCamera.GetComponent<CameraCtrl> ().cam_move_speed = cam_move_speed;
			}


			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

			yield return new WaitForSeconds (can_skip_anim_timer);

			// After can_skip_anim_timer, the Listener layer and the subscription let onNotify
			// receive the skip key while the tips are shown.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
			InputListeningSub.GetInstance ().addObserver (this);
			bossStageUI.ShowTips ();
			yield return new WaitForSeconds (1f);

			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
		}

		/// <summary>
		/// Reacts only to a release of the EXIT key. It sends RpcSkipBossAnim to all clients
		/// through ddSystem's photonView, at most once.
		/// </summary>
		public void onNotify (ObEvent obEvent)
		{
			ObEventType type = obEvent.type;

			switch (type) {
			case ObEventType.ButtomReleased:
				{
					if (isHadSkip) {
						return;
					}
    				InputListeningData data = (InputListeningData)obEvent.obj;
					InputController.KeyType key = data.input_key;
					if (key == InputController.KeyType.EXIT) {
						ddSystem.photonView.RPC ("RpcSkipBossAnim", PhotonTargets.All);
						isHadSkip = true;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Called on skip and in OnDestroy.
		/// </summary>
		public void ClearSelfFromSub()
		{
			InputListeningSub.GetInstance ().removeObserver (this);
		}

		// boss被发现的动画
		IEnumerator bossDiscover()
		{
			// Started by PaintingEnd only when boss_discover_timer is positive. It locks input
			// again and plays discover on every boss.
			yield return new WaitForSeconds (boss_discover_timer);

			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
			foreach (Monster boss in boss_list) {
				boss.GetComponent<MonsterAnim> ().discover ();
			}
		}

		// boss出场动画软控制
		IEnumerator OverCamCtrl()
		{
			// Intro timeline: boss StartAnim after can_show_boss_start_anim_timer, then the
			// painting after can_show_boss_painting_timer, then the camera reset after
			// cam_reset_timer.
			yield return new WaitForSeconds (can_show_boss_start_anim_timer);

			foreach (Monster boss in boss_list) {
				boss.GetComponent<BossAI> ().StartAnim ();
			}
			// The two waits add up to can_show_boss_painting_timer, for example 2.0 gives 1.3 +
			// 0.7. Below 0.7 the first wait ends at once, so the gap is about 0.7 s.
			yield return new WaitForSeconds (can_show_boss_painting_timer - 0.7f);
			yield return new WaitForSeconds (0.7f);
			bossStageUI.StartBossPainting ();

			if (isNeedMoveCamera) {
				yield return new WaitForSeconds (cam_reset_timer); 
				DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = Vector3.zero;
			}
		}

		public bool IsEndPainting {
			get {
				return isEndPainting;
			}
		}

		IEnumerator recoverInput()
		{
			// Gives control back once recover_input_timer has passed; SkipStartAnim shortens that
			// timer to 0.5 s.
			yield return new WaitForSeconds (recover_input_timer);
			if (isNeedMoveCamera) {
				DDSystem.MainCamera.GetComponent<CameraCtrl> ().cam_move_speed = old_cam_speed;
			}
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;

			// Two seconds later the layer is forced to GAME again if it is still Listener or
			// IGNORE, which another coroutine such as bossDiscover may have set.
			yield return new WaitForSeconds (2f);
			if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.Listener ||
				ddSystem.inputCtrl.inputLayer == InputController.InputLayer.IGNORE)
			{
				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			}
		}

		[DoNotRenameAttribute]
		public void PaintingEnd()
		{
			StartCoroutine (recoverInput ());

			if (boss_discover_timer > 0) {
				StartCoroutine (bossDiscover ());
			}

			foreach (Monster boss in boss_list) {
				boss.GetComponent<BossAI> ().PaintingEnd ();
			}

			isEndPainting = true;
		}



		/// 玩家软控制
		IEnumerator bossDieRecoverInput()
		{
			// Waits one frame plus 0.5 s, then locks input and puts each living hero into idle.
			yield return null;

			yield return new WaitForSeconds (0.5f);

			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

			foreach (Hero hero in ddSystem.heros) {
				if (hero!=null && hero.IsAlive) {
					hero.ToIdleState ();
				}
			}

			// After boss_die_recover_input_timer, a finished game goes to OverMenu unless the
			// pause menu is open. Otherwise play resumes, and the profile is saved with the kill
			// recorded.
			yield return new WaitForSeconds (boss_die_recover_input_timer);
			if (GameSettingMgr.singleton.isGameOver) {
				if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.PauseMenu) {
					ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;
				}
			} else {
				
				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;

				
				ddSystem.profileMgr.IsKillMonster = true;
				ddSystem.profileMgr.SaveProfile (true);
			}

			DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = Vector3.zero;

			// Three frames pass before heroes can be hit again and their shadow colliders are
			// re-enabled.
			yield return null;
			yield return null;
			yield return null;

			foreach (Hero hero in ddSystem.heros) {
				if (hero!=null && hero.IsAlive) {
					hero.SetIsCanBeAttacked (true);
				}
				if (hero != null) {
					hero.ShadowCollider.enabled = true;
				}
			}


		}

		IEnumerator bornGoldChest()
		{
            // If the chest was not created at start, the master client creates it now. That call
            // does not check for the master client itself.
            if (chest_obj == null && PhotonNetwork.isMasterClient) {
				BornChestOnStart ();
			}

			// After born_gold_chest_timer the master drops the chest at born_gold_chest_pos and
			// the pedestal at the same (2.5, 0.5, 0) offset.
			yield return new WaitForSeconds (born_gold_chest_timer);


			if (PhotonNetwork.isMasterClient) {
				Vector3 chest_pos = born_gold_chest_pos.position;
				chest_obj.GetComponent<Chest> ().RpcFallToGround (chest_pos);

				Vector3 pedastal_pos = chest_pos + new Vector3 (2.5f, 0.5f, 0f);
				if (pedestalForBoss != null) {
					pedestalForBoss.RpcFallToGround (pedastal_pos);
				}
			}
			// One second later, every client calls ItemUnLock on each remaining boss.
			yield return new WaitForSeconds (1f);
			foreach (Monster boss in boss_list) {
				if (boss != null) {
					boss.ItemUnLock ();
				}
			}
		}

		IEnumerator BornGoldChestLoadProfile()
		{
			// Master only: spawns a chest at the spawn point and sets its position again after 2
			// s.
			if (PhotonNetwork.isMasterClient) {
				GameObject goldChest_obj = PhotonNetwork.Instantiate (gold_chest_prefab.name, born_gold_chest_pos.position, Quaternion.identity, 0);
				goldChest_obj.transform.position = born_gold_chest_pos.position;
				yield return new WaitForSeconds (2f);
				goldChest_obj.transform.position = born_gold_chest_pos.position;
			}
		}

		//	boss 死亡方法
		void bossDie()
		{
            Debug.LogWarning("bossDie");
			if (isNeed_boss_die_InputCtrl) {
				Hero hero = ddSystem.GetLocalPlayer ();
				DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = (boss_list[0].transform.position - hero.transform.position) + cam_boss_offset;
			
				foreach (Hero i_hero in ddSystem.heros) {
					if (i_hero != null && i_hero.IsAlive) {
						i_hero.GetComponent<Animator>().Play("idle",0,0);
						i_hero.SetIsCanBeAttacked (false);
						i_hero.CanBeAtackedLockTimer = boss_die_recover_input_timer + 2f;
					}
				}

				StartCoroutine (bossDieRecoverInput ());
				StartCoroutine (bornGoldChest ());
			}

			bossStageUI.HideBossUI ();

			StartCoroutine (DelayShowAnim ());
			StartCoroutine (UnlockBossAchievement ());
		}

		IEnumerator DelayShowAnim()
		{
            if (isReturnUnlock)
            {
                yield break;
            }

			List<Props> unLockPropsList = new List<Props>();
			List<Equipment> unLockEquipList = new List<Equipment>();

			bool isUnLockItem = false;

			bool isFistUnLock = true;
            foreach (Monster boss in boss_list)
            {
                if (boss == null)
                {
                    continue;
                }
                if (boss.unLockPropsList != null && boss.unLockPropsList.Count > 0)
                {
                    unLockPropsList.AddRange(boss.unLockPropsList);
                }
                if (boss.unLockEquipList != null && boss.unLockEquipList.Count > 0)
                {
                    unLockEquipList.AddRange(boss.unLockEquipList);
                }
                if (boss.unLockPropsList.Count > 0 || boss.unLockEquipList.Count > 0)
                {

				// Goblin bosses other than Goblin_Fortress_ChineseNewYear share one check on any
				// unlocked entity containing "Goblin". Every other boss is checked by its
				// monsterData.Name.
				if (!boss.name.Equals("Goblin_Fortress_ChineseNewYear") && boss.name.Contains("Goblin")) {
						isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockContainsEntity("Goblin");
					} else {
						isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockEntity(boss.monsterData.Name);
					}
					// An entity already unlocked has its items applied again without clearing
					// isFistUnLock. A new one is recorded and clears it, which lets the animation
					// play.
					if (isUnLockItem) {
						if (boss.unLockPropsList.Count > 0 || boss.unLockEquipList.Count > 0) {
							ddSystem.propsMgr.UnLockProps (boss.unLockPropsList);
							ddSystem.equipMgr.UnLockEquipAndSave (boss.unLockEquipList);
						}
						continue;
					} else {
						isFistUnLock = false;
						ddSystem.gameDataMgr.UnLockEntity (boss.monsterData.Name);

						ddSystem.propsMgr.UnLockProps (boss.unLockPropsList);
						ddSystem.equipMgr.UnLockEquipAndSave (boss.unLockEquipList);
					}
				
				}
			}

            if (isFistUnLock)
            {
                yield break;
            }
			yield return new WaitForSeconds (1f);
	      
			// The gathered lists also hold items from bosses that were already unlocked.
			if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0)
			{
				GameObject unLock_resource = Resources.Load<GameObject> ("UnlockAnim");
				GameObject unLock_go = GameObject.Instantiate (unLock_resource);
				
				// Spawns the "UnlockAnim" prefab 10 units along z from the camera's local position
				// and passes it both lists.
				Vector3 position = DDSystem.MainCamera.transform.localPosition;
				position.z += 10;
				unLock_go.transform.localPosition = position;
				unLock_go.GetComponent<UnLockItemEvent>().Show(unLockPropsList,unLockEquipList);

				unLock_go.GetComponent<Animator> ().Play ("unlock");
				
			}
		}

		/// <summary>
		/// Waits 1 s, then checks every second until all clients have loaded, then waits 2 s more
		/// before creating the chest.
		/// </summary>
		IEnumerator BornChestOnStartDelay()
		{
            yield return new WaitForSeconds (1f);

			while (true) {
				if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
					break;
				}
				yield return new WaitForSeconds (1f);
			}
			yield return new WaitForSeconds (2f);

			BornChestOnStart ();
		}

		/// <summary>
		/// Creates nothing when the prefab is unset. Otherwise the networked chest is parked at
		/// (1000, 1000, 0) until bornGoldChest drops it, and it is flagged IsNeedSave.
		/// </summary>
		void BornChestOnStart()
		{
			if (gold_chest_prefab != null) {
				chest_obj = PhotonNetwork.Instantiate (gold_chest_prefab.name, new Vector3(1000, 1000, 0), Quaternion.identity, 0);
				chest_obj.transform.position = new Vector3 (1000, 1000, 0);
				Debug.Log("Boss Born Chest");

				Chest chest = chest_obj.GetComponent<Chest> ();
				if (chest != null) {
					chest.IsNeedSave = true;
				}
			}
		}





		/// <summary>
		/// After born_gold_chest_timer, grants achievements by the BossAI subtype of boss_list[0]
		/// only. The first matching branch wins; some branches grant several, and the Bull grants
		/// only when it is not the spring festival variant.
		/// </summary>
		IEnumerator UnlockBossAchievement()
		{
			yield return new WaitForSeconds (born_gold_chest_timer);
			BossAI bossAI = boss_list[0].GetComponent<BossAI> ();
			if (bossAI is GoblinKing_AI) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.King_Slayer);
			} else if (bossAI is AI_Boss_GoblinFortress || bossAI is AI_Boss_GoblinFortress_NewYear) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Siege);
			} else if (bossAI is AI_Boss_Slime_King) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Grume_EVERYWHERE);
			} else if (bossAI is AI_Boss_The_Puppy) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Crisis_of_Dinosaur);
			} else if (bossAI is AI_Boss_DevilSpider) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Spider_Killer);
			} else if (bossAI is AI_Boss_Big_Head) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Gardener);
			} else if (bossAI is AI_Boss_MoleShark) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Beware_of_sharks);
			} else if (bossAI is AI_Boss_Great_Golem) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.As_firm_as_a_rock);
			} else if (bossAI is AI_Boss_Cyclops || bossAI is AI_Boss_Cyclops_ChristmasParty) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Leader_of_the_fools);
			} else if (bossAI is AI_Boss_DeathLord) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.The_Conquerer_of_Death);
			} else if (bossAI is AI_Boss_DeathLord_II_P2) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Asura);
			} else if (bossAI is AI_Boss_Bloody_Yaksha) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Cursed_kanata);
			} else if (bossAI is AI_Boss_Crazy_Yaksha) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Ghost_from_the_east);
			} else if (bossAI is AI_Boss_Death_Dragon) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Dragon_Slayer);
			} else if (bossAI is AI_Boss_GhostGeneral) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Silver_Conquerer);
            } else if (bossAI is AI_Boss_Beettarius_C || bossAI is AI_Boss_Beettarius_D)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Nightmare_Crasher);

            }
            else if (bossAI is AI_Boss_DemonLord_Final)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.The_Regicides);
            }
            else if (bossAI is AI_Boss_EvilEarl_P3)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.The_Regicides);
                ddSystem.achievementMgr.GainAchievement(AchievementType.Uncover_inside_story);
            }
            else if (bossAI is AI_Boss_EvilHunter_P2)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.The_Regicides);
                ddSystem.achievementMgr.GainAchievement (AchievementType.Victory_over_self);
                ddSystem.achievementMgr.GainAchievement(AchievementType.Uncover_inside_story);
            }
            else if (bossAI is AI_Boss_DeathSpiritFinal_MainBody)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.The_Terminator);
            }
            else if (bossAI is AI_Boss_FishGuard)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Fish_Guard);
            }
            else if (bossAI is AI_Boss_FishPrincess || bossAI is AI_Boss_FishPet)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.FishPrincess);
            }
            else if (bossAI is AI_Boss_WoodKnight)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Wood_Knight);
            }
            else if (bossAI is AI_Boss_Red_Dragon)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Red_Dragon);
            }
            else if (bossAI is AI_Boss_Ice_Cyclops)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.IceCyclops);
            }
            else if (bossAI is AI_Boss_Ancient_Trolls)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.RockReal);
            }
            else if (bossAI is AI_Boss_Asura)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Samurai_Asura);
            }
            else if (bossAI is AI_Boss_PigKing)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.PigKing);
            }
            else if (bossAI is AI_Boss_PigKingRed)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.PigKingRed);
            }
            else if (bossAI is AI_Boss_RuinKing)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.RuinKing);
            }
            else if (bossAI is AI_Boss_Lilith)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Lilith);
            }
            else if (bossAI is AI_Boss_God)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.God);
            }
            else if (bossAI is AI_Boss_IceElement)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.IceElement);
            }
            else if (bossAI is AI_Boss_Rollingmon)
            {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Rollingmon);
            }
            else if (bossAI is AI_Boss_Bull)
            {
                AI_Boss_Bull bull = (AI_Boss_Bull)bossAI;
                if (!bull.isChineseSpringFestivalBull)
                {
                    ddSystem.achievementMgr.GainAchievement (AchievementType.FireHoof);
                }
            }
            else if (bossAI is AI_Boss_GoblinFort)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Goblinzilla);
            }
            else if (bossAI is AI_Boss_Hideyoshi)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Hideyoshi);
            }
		}


		/// <summary>
		/// Resets DDSystem's skip confirmation count and removes this controller from the input
		/// subscription.
		/// </summary>
		void OnDestroy()
		{
			ddSystem.ResetSkipConfirmNum ();
			ClearSelfFromSub ();
		}

		/// <summary>
		/// Shortens the later input recovery to 0.5 s, halts the painting, and stops both intro
		/// coroutines by name. It then resets the camera offset and unsubscribes, so no further
		/// skip is received.
		/// </summary>
		public void SkipStartAnim()
		{
			recover_input_timer = 0.5f;
			bossStageUI.StopBossPainting ();
			StopCoroutine ("beginCamCtrl");
			StopCoroutine ("OverCamCtrl");
			foreach (Monster boss in boss_list) {
				boss.GetComponent<BossAI> ().StopPainting ();
			}
			if (isNeedMoveCamera) {
				DDSystem.MainCamera.GetComponent<CameraCtrl> ().follow_offset = Vector3.zero;
			}
			ClearSelfFromSub ();
		}
	}
}
