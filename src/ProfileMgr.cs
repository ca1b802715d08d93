/*
 * Saves the state of a PVE run as JSON and later rebuilds the run from it. SaveProfile copies each
 * hero's stats, gear, bag, money, souls and record index, plus the items and scene items lying in
 * the current stage, into the shared ProfileHolder and writes it through GameDataPersistance. When
 * saving is not allowed it writes only a small stub holding the flag and a time. LoadProfile
 * starts a coroutine that reads the profile back, spawns the heroes over the network, refills
 * their bags and equipment, may replay the previous room, loads the current one, and then restores
 * input and audio. A watchdog coroutine sends the player to the main menu if loading is not
 * finished after 25 seconds. Stage change events keep the per-stage item lists in ProfileHolder
 * current between saves.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
namespace Solvenex
{
	// DataPersistance wrapper class
	public class ProfileMgr : MonoBehaviour, Observer
	{
		/// <summary>
		/// Looked up in Awake two levels up the hierarchy. Almost every method reads it, so Awake
		/// must run before any save or load; ResetMusic falls back to a scene object named
		/// "system".
		/// </summary>
		private DDSystem ddSystem;
		[HideInInspector]
		public bool isHadDropChest = false;
		[HideInInspector]
		public ProfileHolder profileHolder = new ProfileHolder ();
		/// <summary>
		/// Final decision of the last SaveProfile call; passed to profileHolder.GetProfile when the
		/// profile is serialized.
		/// </summary>
		bool isCanLoadProfile = true;


		[System.NonSerialized]
		public bool isHadKillMonsterOver = false;

		public void Awake ()
		{
			// Recreates the holder if it ended up null.
			if (profileHolder == null) {
				profileHolder = new ProfileHolder ();
			}
			// Requires this object to sit exactly two levels below the DDSystem object; otherwise
			// ddSystem stays null and later calls on it throw.
			this.ddSystem = this.transform.parent.parent.GetComponent<DDSystem> ();
		}


		void Start ()
		{
			// Both subscriptions are removed again in OnDestroy through ClearSelfFromSub.
			BeforeStageChangeSub.getInstance ().addObserver (this);
			NewStageChangeSub.GetInstance ().addObserver (this);
		}

		/// <summary>
		/// Stage seed stored in the profile; the load hands it to DDSystem.SetSyncOnLoadProfile.
		/// </summary>
		public int SyncSeed {
			get {
				return profileHolder.stageSeed;
			}
			set {
				profileHolder.stageSeed = value;
			}
		}

		public string StageName {
			get {
				return profileHolder.curStage;
			}
			// lastStage keeps the stage that was current before. If curStage is null, empty or a
			// single space, lastStage takes the new value instead. Example: with curStage
			// "room_3", setting "room_4" gives lastStage "room_3"; from an empty curStage, setting
			// "room_1" makes both "room_1".
			set {
				if (profileHolder.curStage == null
				    || profileHolder.curStage == string.Empty
				    || profileHolder.curStage == " ") {
					profileHolder.lastStage = value;
				} else {
					profileHolder.lastStage = profileHolder.curStage;
				}
				profileHolder.curStage = value;
			}
		}

		/// <summary>
		/// Room inside the current stage; the load passes it to SetProfileScene for the current
		/// stage.
		/// </summary>
		public int RoomIndex {
			get {
				return profileHolder.roomIndex;
			}
			set {
				profileHolder.roomIndex = value;
			}
		}
		public bool IsKillMonster {
			get {
				return profileHolder.isKillMonster;
			}
			// Setting false snapshots every hero's current soul count into hero_list; SaveProfile
			// later uses that snapshot to roll the bag back while the stage is not cleared.
			// Setting true only stores the flag.
			set {
				profileHolder.isKillMonster = value;
				if (!value) {
					for (int i = 0; i < this.ddSystem.heros.Count; i++) {
						ProfileHolder.HeroData heroData = new ProfileHolder.HeroData ();
						// Grows hero_list so that hero i has a slot before its soul count is
						// written; heroes and entries are matched by position.
						if (i < profileHolder.hero_list.Count) {
							heroData = profileHolder.hero_list [i];
							if (heroData == null) {
								heroData = new ProfileHolder.HeroData ();
								profileHolder.hero_list.Add (heroData);
							}
						} else {
							profileHolder.hero_list.Add (heroData);
						}
						Hero hero = this.ddSystem.heros [i];
						BagSystem bag = this.ddSystem.bagMgr.GetBagSystem (hero.NetId);
						profileHolder.hero_list [i].soulNum = bag.GetSoul ();
					}
				}
			}
		}

		/// <summary>
		/// Set true at the end of a load, or by ResetMusic when the final load step throws; the
		/// watchdog checks it.
		/// </summary>
		private bool _IsLoadEnd = false;
		public bool IsLoadEnd {
			get {
				return _IsLoadEnd;
			}
			private set {
				_IsLoadEnd = value;
			}
		}

		/// <summary>
		/// Runs alongside the loading coroutine; if after 25 seconds IsLoadEnd is still false, the
		/// return to the main menu is started. It does not stop LoadingSceneTimer.
		/// </summary>
		IEnumerator CheckIsLoadProfileToLong ()
		{
			yield return new WaitForSeconds (25f);
			if (!IsLoadEnd) {
				Debug.LogWarning ("CheckIsLoadProfileToLong");
				this.BackToMainMenu ();
			}
		}

		/// <summary>
		/// Starts the loading coroutine and its watchdog together. The try only covers starting
		/// them; an exception inside a coroutine step does not reach this catch.
		/// </summary>
		public void LoadProfile ()
		{
			try {
				StartCoroutine (LoadingSceneTimer ());
				StartCoroutine (CheckIsLoadProfileToLong ());

			} catch (System.Exception e) {
				Debug.LogError (e);
				this.BackToMainMenu ();
			}
		}

		/// <summary>
		/// Rebuilds the whole run over many frames: read the profile, silence audio, spawn heroes,
		/// restore their bags and gear, clear items, optionally replay the previous room, load the
		/// current stage, place saved items, then restore input, audio and UI.
		/// </summary>
		IEnumerator LoadingSceneTimer ()
		{
			yield return new WaitForSeconds (0.5f);
			try {
				// A read failure logs the error and starts the return to the main menu.
				this.GetProfile ();
			} catch (System.Exception e) {
				Debug.LogError (e);
				BackToMainMenu ();
			}
			// Input is moved to the game layer and set to be ignored, and the saved stage seed
			// reaches DDSystem before stage control is told that every client finished loading.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			ddSystem.inputCtrl.IgnoreInput (true);
			ddSystem.SetSyncOnLoadProfile(profileHolder.stageSeed);
			ddSystem.stageCtrl.EveryClientsLoadSceneOver ();
			UIMgr.Instance.sceneChange.Default ();
			UIMgr.Instance.gameUI.Hide ();
			// The player's volumes are kept in locals and zeroed; they are put back from these
			// locals in the final try block.
			float soundEffect = GameSettingMgr.singleton.sound_value;
			float bgMusic = GameSettingMgr.singleton.bg_music_value;
			GameSettingMgr.singleton.bg_music_value = 0f;
			GameSettingMgr.singleton.sound_value = 0f;
			ddSystem.inputCtrl.ClearBind (true);
			ddSystem.audioMgr.SetSoundEffectVolume (GameSettingMgr.singleton.sound_value);
			ddSystem.audioMgr.SetBgMusicVolume (GameSettingMgr.singleton.bg_music_value);
			// More than one controller type means local multiplayer, otherwise single player;
			// player_num is the count of saved controller types.
			if (profileHolder.type_list.Count > 1) {
				GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;
			} else {
				GameSettingMgr.singleton.gameType = GameType.SingelPlayer;

			}
			GameSettingMgr.singleton.gameMode = GameMode.PVE;
			GameSettingMgr.singleton.player_num = profileHolder.type_list.Count;
			GameSettingMgr.singleton.type_list = profileHolder.type_list;

			// With a challenge running, DailyTaskMgr is initialised here before the heroes exist;
			// ProfileResetHero runs after they are restored.
			if (profileHolder.isStartChallenge) {
				DailyTaskMgr.Instance.ProfileInit ();
			}

			string data = GameDataPersistance.GetRecordData ();
			// MiniJSON parses the record data; each hero's saved recordIndex selects its entry in
			// the "record" list.
			Dictionary<string, object> dict = Json.Deserialize (data) as Dictionary<string, object>;
			List<object> record_list = (List<object>)dict ["record"];

			// One network character is instantiated per saved hero at (50, 50, 0), carrying a
			// HeroToken with the local unique id and the hero's saved appearance seed; the hero's
			// record is loaded just before.
			for (int i = 0; i < profileHolder.hero_list.Count; i++) {
				HeroToken heroToken = new HeroToken ();
				string id = NetworkMgr.gameLobbyCtrl.UniqueId;
				heroToken.unique_id = id;
				heroToken.sync_seed = profileHolder.hero_list [i].sync_seed;
				int recordIndex = profileHolder.hero_list [i].recordIndex;
				ddSystem.gameDataMgr.LoadRecordOnProfile (record_list [recordIndex], recordIndex);
				PhotonNetwork.Instantiate (ddSystem.prefabsInNet.character_prefab_name, new Vector3 (50f, 50f, 0f), Quaternion.identity, 0, heroToken.data);
			}
			// Polls every frame until as many heroes exist as were saved and no hero has both
			// armor and a weapon, then parents the heroes under DDSystem. This wait has no timeout
			// of its own.
			while (true) {
                if (ddSystem.heros.Count == profileHolder.hero_list.Count)
                {
					bool isExecute = true;
					for (int j = 0; j < this.ddSystem.heros.Count; j++) {
						if (ddSystem.heros [j].Armor != null
							&& ddSystem.heros [j].Weapon != null) {
							isExecute = false;
						}
					}
					if (isExecute) {
						for (int j = 0; j < this.ddSystem.heros.Count; j++) {
							Hero hero = this.ddSystem.heros [j];
							hero.transform.parent = this.ddSystem.transform;
						}
						break;
					}
				}
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForSeconds (1f);
            // Difficulty is set one second after the heroes are in place.
            ddSystem.SetDifficultyModeBeforeGame();

            // Heroes are matched to saved entries by position, so heros[i] must be the hero
            // spawned from hero_list[i].
            for (int heroIndex = 0; heroIndex < ddSystem.heros.Count; heroIndex++) {
				Hero h = ddSystem.heros [heroIndex];
				ProfileHolder.HeroData heroData = profileHolder.hero_list [heroIndex];
				h.GetComponent<HumanAppearance> ().ResetAppearent (heroData.sync_seed);
				BagSystem bag = ddSystem.bagMgr.GetBagSystem (h.NetId);

				// Money is added to the bag rather than set.
				bag.AddMoneyOnServer (heroData.money, true);
				h.IsFreeToBuy = heroData.isFreeToBuy;

				// item_dict maps item name to count. Each name is looked up once; an unknown name
				// is logged and skipped, and every pick-up is preceded by frame waits.
				if (heroData.item_dict != null) {
					foreach (string itemName in heroData.item_dict.Keys) {
						int num = heroData.item_dict [itemName];
						List<Item> item_list = ddSystem.itemDropSys.GetItemByName (itemName, 1);
						if (item_list.Count == 0) {
							Debug.LogError ("wrong item name " + itemName);
							continue;
						}
						// BigEgg treasure: the DinosaurMaster daily task flag is on for this
						// block, the egg is picked up and its value set to the saved count, then
						// up to two passes feed the first matching dinosaur found below y 500
						// whose master is this hero.
						if (item_list [0] is Props) {
							Props props = (Props)item_list [0];
							if (props.props_type == Props.PropsType.Passive
							    && props.passive_type == Props.PassiveType.Treasure
							    && props.treasure_category == Props.TreasureCategory.BigEgg) {
								
								DailyTaskMgr.Instance.SetDailyTask (DailyTaskMgr.DailyTaskType.DinosaurMaster, true);
								yield return null;
								yield return null;
								props.GetWithoutPick (h.NetId);
								yield return null;
								yield return null;
								yield return null;
								yield return null;
								props.curValue = num;
								for (int i = 0; i < 2; i++) {
									AI_CharacterSummon_DinosaurA[] dinosaur_list = ddSystem.stageCtrl.cur_stage.hero_layer.GetComponentsInChildren<AI_CharacterSummon_DinosaurA> ();
									foreach (AI_CharacterSummon_DinosaurA dina in dinosaur_list) {
										if (dina.transform.position.y < 500f && dina.master == h) {
											// Example with eatMeat_2_grow 5 and num 7: pass one
											// grows the dinosaur and leaves 2; pass two has 2
											// below 5, so SetEatedMeatNum(2) is called and setting
											// i to 3 ends the loop.
											if (num >= dina.eatMeat_2_grow) {
												dina.BroadcastMessage ("EvtGrowUp");
												num -= dina.eatMeat_2_grow;
												yield return null;
												yield return null;
												yield return null;
												yield return null;
											} else {
												i = 3;
												dina.SetEatedMeatNum (num);
											}
											break;
										}
									}
								}
								DailyTaskMgr.Instance.SetDailyTask (DailyTaskMgr.DailyTaskType.DinosaurMaster, false);
							} else if (props.isHadCurValue) {
								yield return null;
								yield return null;
								props.GetWithoutPick (h.NetId);
								props.SetLevel (num);
							} else {
                                // Other props: the first copy is picked up, then num - 1 more
                                // copies are fetched and picked up one by one; a count of 3 gives
                                // the first plus two more.
                                if (num > 1)
                                {
                                    yield return null;
                                    yield return null;
                                    item_list[0].GetWithoutPick(h.NetId);
                                    item_list = ddSystem.itemDropSys.GetItemByName(itemName, num-1);
                                    foreach (Item item in item_list)
                                    {
                                        yield return null;
                                        yield return null;
                                        item.GetWithoutPick(h.NetId);
                                    }
                                }
                                else
                                {
                                    yield return null;
                                    yield return null;
                                    item_list[0].GetWithoutPick(h.NetId);

                                }
							}
						} else {
							// Non-prop items use the same counted pick-up as above.
							if (num > 1) {
								yield return null;
								yield return null;
								item_list [0].GetWithoutPick (h.NetId);
								item_list = ddSystem.itemDropSys.GetItemByName (itemName, num - 1);
								foreach (Item item in item_list) {
									yield return null;
									yield return null;
									item.GetWithoutPick (h.NetId);
								}
							} else {
								yield return null;
								yield return null;
								item_list [0].GetWithoutPick (h.NetId);
							}
						}
					}
				}
				yield return null;
				yield return null;
				// Base stats are written directly from the save after the bag is refilled.
				h.Attribute.Attack = heroData.properties.attack;
				h.Attribute.Defence = heroData.properties.defence;
				h.Attribute.Critical = heroData.properties.critical;
				h.Attribute.HP = heroData.base_hp;

				// The weapon is cloned by name, given its saved seed, re-initialised and given its
				// enchant index before it is picked up four frames later; a null clone skips the
				// weapon.
				Equipment weapon = ddSystem.equipMgr.getEquipmentCloneAndInit (heroData.weapon.name);
				if (weapon != null) {
					weapon.Sync_Seed = heroData.weapon.seed;
					weapon.ReInitAttribute ();
					weapon.EnchantAttributeIndex = heroData.weapon.enchant_attr_index;
				}
				yield return null;
				yield return null;
				yield return null;
				yield return null;
				if (weapon != null) {
					weapon.GetWithoutPick (h.NetId);
				}
				// Armor follows the same clone, seed, re-init, enchant, wait and pick-up order as
				// the weapon.
				Equipment armor = ddSystem.equipMgr.getEquipmentCloneAndInit (heroData.armor.name);
				armor.Sync_Seed = heroData.armor.seed;
				armor.ReInitAttribute ();
				armor.EnchantAttributeIndex = heroData.armor.enchant_attr_index;
				yield return null;
				yield return null;
				yield return null;
				yield return null;
				armor.GetWithoutPick (h.NetId);
				// HP is restored after the equipment; a hero saved at zero or less HP is killed
				// again.
				h.propertiesInspector.maxHp = heroData.properties.maxHp;
				h.propertiesInspector.CurrentHp = heroData.properties.CurrentHp;
				h.propertiesInspector.WhiteHp = heroData.properties.WhiteHp;
				h.CD_Reduction = heroData.cd;
				if (h.Skill != null) {
					// The saved weapon charge is restored into the hero's skill when it has one.
					h.Skill.CurChargeValue = heroData.weapon.cur_cd;
				}
				if (h.propertiesInspector.CurrentHp <= 0) {
					h.die ();
				}

				// Souls are only added, never removed: saved 15 with 12 in the record adds 3;
				// saved 10 with 12 adds nothing.
				int cur_soul = ddSystem.gameDataMgr.GetRecordMgr (heroData.unique_id).geniusMgr.SoulNum;
				Debug.LogWarning ("Load " + heroData.soulNum + " " + cur_soul);
				if (heroData.soulNum > cur_soul) {
					int add_num = (int)(heroData.soulNum - cur_soul);
					bag.AddSoul (add_num);
				}
			}
			if (profileHolder.isStartChallenge) {
				DailyTaskMgr.Instance.ProfileResetHero ();
			}

			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			// After six frame ends, the current stage's item layer is cleared: active network
			// views owned here are destroyed through Photon, views owned by another client are
			// left, and objects without an active view are destroyed locally.
			foreach (Transform child in ddSystem.stageCtrl.cur_stage.item_layer) {
				PhotonView photonView = child.GetComponent<PhotonView> ();
				if (photonView != null && photonView.isActived) {
					if (photonView.isMine) {
						PhotonNetwork.Destroy (photonView);
					}
				} else {
					UnityEngine.Object.Destroy (child.gameObject);
				}
			}
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();

			ddSystem.stageCtrl.LoadBGM (false);

			// roomIndex is zeroed and only put back when the previous room is replayed, so
			// otherwise the current stage loads with room 0. The saved kill flag is kept aside
			// because the replay overrides it.
			int tempRoomIndex = profileHolder.roomIndex;
			profileHolder.roomIndex = 0;
			bool isHadLoadLastScene = false;
			bool curStage_isKillMonster = profileHolder.isKillMonster;

			// Replay needs a real lastStage that is not a start, boss or test stage, a current
			// stage that is a room and not a boss, and a nonzero stageIndex. Example: lastStage
			// "room_2", curStage "room_3", stageIndex 4 loads index 2 first and then index 3.
			if (profileHolder.lastStage != string.Empty
			    && profileHolder.lastStage != "null"
			    && profileHolder.lastStage != null
			    && !profileHolder.lastStage.Contains ("start_stage")
			    && !profileHolder.lastStage.Contains ("boss")
				&& !profileHolder.curStage.Contains("boss")
			    && profileHolder.curStage.Contains ("room")
			    && !profileHolder.lastStage.Contains ("test")
			    && !profileHolder.lastStage.Contains ("StartStage")
			    && profileHolder.stageIndex != 0) {
				isHadLoadLastScene = true;
				isHadKillMonsterOver = false;
				// During the replay the room counts as cleared, so its monsters are removed and
				// isHadDropChest is set.
				profileHolder.isKillMonster = true;
				ddSystem.stageCtrl.SetProfileScene (profileHolder.lastStage, 
					profileHolder.stageLevel, profileHolder.stageType, profileHolder.stageIndex - 2, 0);
				this.isHadDropChest = true;
				profileHolder.roomIndex = tempRoomIndex;
				yield return new WaitForSeconds (0.5f);
				// Waits for every client to load and then for at least one monster; unlike the
				// current-stage wait this one has no time limit.
				while (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
					yield return new WaitForSeconds (0.1f);
				}
				while (ddSystem.stageCtrl.cur_stage.monster_layer.childCount <= 0) {
					yield return new WaitForSeconds (0.1f);
				}			
				yield return new WaitForSeconds (0.5f);

				// Monsters owned here go through PhotonNetwork.Destroy, monsters of other owners
				// are left, and monsters without a network view are destroyed locally.
				foreach (Transform child in ddSystem.stageCtrl.cur_stage.monster_layer) {

					PhotonView photonView = child.GetComponent<PhotonView> ();
					if (photonView != null) {
						if (photonView.isMine) {
							PhotonNetwork.Destroy (photonView);
						}
					} else {
						UnityEngine.Object.Destroy (child.gameObject);
					}

				}
				isHadKillMonsterOver = true;
				// Saved items of the replayed stage are placed again: a known item goes into the
				// item layer at its saved local position and equipment gets its seed, enchant and
				// charge; otherwise a scene item whose name contains the saved name goes into the
				// other layer with its seed and is marked to be saved. Names found by neither are
				// skipped.
				if (profileHolder.stage_item_list.ContainsKey (profileHolder.lastStage)) {
					List<ProfileHolder.ItemInfo> itemInfo_list = profileHolder.stage_item_list [profileHolder.lastStage];
					foreach (ProfileHolder.ItemInfo item_info in itemInfo_list) {
						List<Item> item_list = ddSystem.itemDropSys.GetItemByName (item_info.name, 1);
						if (item_list.Count > 0) {

							Item item = item_list [0];
							item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
							item.transform.localPosition = item_info.Position;
							if (item is Equipment) {
								Equipment e = (Equipment)item;
								e.Sync_Seed = item_info.seed;
								e.EnchantAttributeIndex = item_info.enchant_attr_index;
								ActionInfo info = e.GetComponent<ActionInfo> ();
								if (info != null) {
									info.CurChargeValue = item_info.cur_cd;
								}
							}
							yield return new WaitForEndOfFrame ();
							yield return new WaitForEndOfFrame ();
							yield return new WaitForEndOfFrame ();
						} else {
							GameObject sceneItem = ddSystem.sceneItemMgr.GetSceneItemContainName (item_info.name);
							if (sceneItem != null) {
								sceneItem.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
								sceneItem.transform.localPosition = item_info.Position;
								if (sceneItem.GetComponent<SceneItem> () != null) {
									SceneItem chest = sceneItem.GetComponent<SceneItem> ();
									chest.IsNeedSave = true;
									chest.isNeedResetName = false;
									chest.random_seed = item_info.seed;
									yield return new WaitForEndOfFrame ();
									yield return new WaitForEndOfFrame ();
								}
							}
						}
					}
				}

				// The replayed room stays loaded three seconds before the current stage is loaded.
				yield return new WaitForSeconds (3f);
			}
			isHadKillMonsterOver = false;
			// The saved kill flag is restored and mirrored into isHadDropChest, and the current
			// stage loads with stageIndex - 1 and the room index.
			profileHolder.isKillMonster = curStage_isKillMonster;
			isHadDropChest = profileHolder.isKillMonster;
			ddSystem.stageCtrl.SetProfileScene (profileHolder.curStage, 
				profileHolder.stageLevel, profileHolder.stageType, 
				profileHolder.stageIndex - 1, profileHolder.roomIndex);
			yield return new WaitForSeconds (0.5f);
			while (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				yield return new WaitForSeconds (0.1f);
			}
			if (profileHolder.isKillMonster) {
				yield return new WaitForSeconds (1f);
			} else {
				yield return new WaitForSeconds (1f);
			}
        
			// For a stage saved as cleared, except boss_big_head, spawned monsters are removed;
			// the wait for them gives up after about 3 seconds of 0.1-second polls.
			if (profileHolder.isKillMonster) {
				if (!profileHolder.curStage.Equals ("boss_big_head")) {
					float checkMonstertimer = 0f;
					while (ddSystem.stageCtrl.cur_stage.monster_layer.childCount <= 0) {
						yield return new WaitForSeconds (0.1f);
						checkMonstertimer += 0.1f;
						if (checkMonstertimer >= 3f) {
							break;
						}
					}
					yield return new WaitForSeconds (0.5f);
					foreach (Transform child in ddSystem.stageCtrl.cur_stage.monster_layer) {
						PhotonView photonView = child.GetComponent<PhotonView> ();
						if (photonView != null) {
							if (photonView.isMine) {
								PhotonNetwork.Destroy (photonView);
							}
						} else {
							UnityEngine.Object.Destroy (child.gameObject);
						}
					}
					isHadKillMonsterOver = true;
				}
			}
			// Same item placement as for the replayed room, applied to the current stage.
			if (profileHolder.stage_item_list.ContainsKey (profileHolder.curStage)) {
				List<ProfileHolder.ItemInfo> itemInfo_list = profileHolder.stage_item_list [profileHolder.curStage];
				foreach (ProfileHolder.ItemInfo item_info in itemInfo_list) {
					List<Item> item_list = ddSystem.itemDropSys.GetItemByName (item_info.name, 1);
					if (item_list.Count > 0) {
						Item item = item_list [0];
						if (item != null) {
							item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
							item.transform.localPosition = item_info.Position;
							if (item is Equipment) {
								Equipment e = (Equipment)item;
								e.Sync_Seed = item_info.seed;
								ActionInfo info = e.GetComponent<ActionInfo> ();
								if (info != null) {
									info.CurChargeValue = item_info.cur_cd;
								}
								e.EnchantAttributeIndex = item_info.enchant_attr_index;
							}
						}
						yield return new WaitForEndOfFrame ();
						yield return new WaitForEndOfFrame ();
						yield return new WaitForEndOfFrame ();
					} else {
						GameObject sceneItem = ddSystem.sceneItemMgr.GetSceneItemContainName (item_info.name);
						if (sceneItem != null) {
							sceneItem.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
							sceneItem.transform.localPosition = item_info.Position;
							if (sceneItem.GetComponent<SceneItem> () != null) {
								SceneItem s_item = sceneItem.GetComponent<SceneItem> ();
								s_item.isNeedResetName = false;
								s_item.IsNeedSave = true;
								s_item.random_seed = item_info.seed;
								yield return new WaitForEndOfFrame ();
								yield return new WaitForEndOfFrame ();
							}
						}
					}
				}
			}
			// After a replay, each hero carrying the CloakOfShadows treasure has its phantom
			// spawned.
			if (isHadLoadLastScene) {
				foreach (Hero hero in ddSystem.heros) {
					BagSystem bag = ddSystem.bagMgr.GetBagSystem (hero.NetId);
					Item item = bag.GetTreasureByType (Props.TreasureCategory.CloakOfShadows);
					if (item != null) {
						item.GetComponent<CloakOfShadows> ().BornPhantom ();
					}
				}
			}

			// When the room was replayed and the save was not made inside a room, the stage
			// changes back to the last one, three seconds later if the stage was cleared.
			if (isHadLoadLastScene && !profileHolder.isInRoom) {
				if (profileHolder.isKillMonster) {
					yield return new WaitForSeconds (3f);
				}
				ddSystem.stageCtrl.SceneChangeToLast ();
				yield return new WaitForSeconds (2f);
			}
			// Potions already drunk in the run are restored.
			ddSystem.potionMgr.SetHadDrinkPotion (profileHolder.usedPotionList);
			// Rebinds controllers, with one device bound in single mode and several in shared
			// mode, restores the saved volumes, plays stage music, clears item focus and ends the
			// load. On an exception ResetMusic redoes the bindings and ends the load.
			try {
				GameSettingMgr.singleton.type_list = profileHolder.type_list;
				List<ControllerType> type_list = GameSettingMgr.singleton.type_list;
				ddSystem.inputCtrl.ClearBind (true);
				for (int i = 0; i < type_list.Count; i++) {
					if (type_list.Count > 1) {
						ddSystem.inputCtrl.SetInputDevice (type_list [i], false);
					} else {
						ddSystem.inputCtrl.SetInputDevice (type_list [i], true);
					}
				}
				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
				GameSettingMgr.singleton.bg_music_value = bgMusic;
				GameSettingMgr.singleton.sound_value = soundEffect;
				ddSystem.audioMgr.SetSoundEffectVolume (GameSettingMgr.singleton.sound_value);
				ddSystem.audioMgr.SetBgMusicVolume (GameSettingMgr.singleton.bg_music_value);
				ddSystem.stageCtrl.PlaySceneBGM ();

				for (int i = 0; i < ddSystem.heros.Count; i++) {
					ddSystem.heros [i].FocusItemOnGround = null;
				}
				IsLoadEnd = true;
				UIMgr.Instance.sceneChange.UnCover ();
				UIMgr.Instance.gameUI.Show ();
			} catch (Exception e) {
				Debug.LogError (e);
				this.ResetMusic ();
			}
			yield return new WaitForSeconds (0.5f);
			// Cleared half a second after the load ends; until then SaveProfile and the
			// stage-change save return early.
			GameSettingMgr.singleton.isLoadProfile = false;
		}

		/// <summary>
		/// Fallback end of a load: rebinds controllers, plays the music for stage levels 1 to 5
		/// (other levels play nothing), clears item focus, sets IsLoadEnd and shows the game UI.
		/// </summary>
		void ResetMusic ()
		{
			if(ddSystem == null)
			{
				ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			}
			GameSettingMgr.singleton.type_list = profileHolder.type_list;
			List<ControllerType> type_list = GameSettingMgr.singleton.type_list;
			ddSystem.inputCtrl.ClearBind (true);
			for (int i = 0; i < type_list.Count; i++) {
				if (type_list.Count > 1) {
					ddSystem.inputCtrl.SetInputDevice (type_list [i], false);
				} else {
					ddSystem.inputCtrl.SetInputDevice (type_list [i], true);
				}
			}
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			if (profileHolder.stageLevel == StageLevel.level_1) {
				ddSystem.audioMgr.playBkgMusic (AudioCategory.sceneBGM_goblinTower.ToString ());
			} else if (profileHolder.stageLevel == StageLevel.level_2) {
				ddSystem.audioMgr.playBkgMusic (AudioCategory.sceneBGM_courtyard.ToString ());
			} else if (profileHolder.stageLevel == StageLevel.level_3) {
				ddSystem.audioMgr.playBkgMusic (AudioCategory.sceneBGM_cave.ToString ());
			} else if (profileHolder.stageLevel == StageLevel.level_4) {
				ddSystem.audioMgr.playBkgMusic (AudioCategory.sceneBGM_skullDungeon.ToString ());
			} else if (profileHolder.stageLevel == StageLevel.level_5) {
				ddSystem.audioMgr.playBkgMusic (AudioCategory.sceneBGM_demonCastle.ToString ());
			}
			for (int i = 0; i < ddSystem.heros.Count; i++) {
				ddSystem.heros [i].FocusItemOnGround = null;
			}
			IsLoadEnd = true;
			UIMgr.Instance.sceneChange.UnCover ();
			UIMgr.Instance.gameUI.Show ();
		}

		void BackToMainMenu ()
		{
			Debug.LogWarning ("BackToMainMenu");
			StartCoroutine (BackToMainMenuTimer ());
		}

		/// <summary>
		/// Clears isLoadProfile first so saving works again, shows the load error tip in red in the
		/// current language, plays the error sound, and one second later changes to the main menu
		/// on the server. UI_Root is found by name.
		/// </summary>
		IEnumerator BackToMainMenuTimer ()
		{
			GameSettingMgr.singleton.isLoadProfile = false;
			UIMgr uiMgr = GameObject.Find ("UI_Root").GetComponent<UIMgr> ();
			uiMgr.sceneChange.SetTipsStr (UITextCtrl.Instance.load_profile_error_str [GameSettingMgr.singleton.language], 
				Color.red);
			ddSystem.audioMgr.playSoundEffect (AudioCategory.error_button.ToString (), false, false, true);
			yield return new WaitForSeconds (1f);
			uiMgr.sceneChange.ChangeSceneOnServer (SceneChange.LoadScene.MainMenu);
		}

		/// <summary>
		/// The parameter hides the field of the same name. With the default false, the hero list is
		/// cleared and only a stub is written. Nothing is written while a profile is loading or
		/// outside PVE, and online multiplayer always gets the stub.
		/// </summary>
		public void SaveProfile (bool isCanLoadProfile = false)
		{
			if (GameSettingMgr.singleton.isLoadProfile) {
				return;
			}
			if (GameSettingMgr.singleton.gameMode != GameMode.PVE) {
				return;
			}
			if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer) {
				isCanLoadProfile = false;
			}
			if (profileHolder == null) {
				profileHolder = new ProfileHolder ();
			}

			string curSceneName = SceneManager.GetActiveScene ().name;
			try {
				if (isCanLoadProfile) {
					// Menus, lobbies, test, chapter, start, PVP and challenge scenes return
					// without writing anything; level6_boss writes the stub.
					if (curSceneName.Contains ("test")
					    || curSceneName.Contains ("chapter")
					    || curSceneName.Contains ("StartStage")
					    || curSceneName.Contains ("LoadData")
					    || curSceneName.Contains ("OffLineScene")
					    || curSceneName.Contains ("GameLobby")
					    || curSceneName.Contains ("MainMenu")
					    || curSceneName.Contains ("ReconnectScene")
					    || curSceneName.Contains ("pvp")
					    || curSceneName.Contains ("PVP")
					    || curSceneName.Equals ("LocalPVPMenu")
					    || curSceneName.Equals ("ChallengeStage")) {
						return;
					} else if (curSceneName.Equals ("level6_boss")) {
						isCanLoadProfile = false;
					}
				} else {
					this.ClearProfileHero ();
				}
				// With no heroes, only the stub is written.
				if (this.ddSystem.heros.Count == 0) {
					isCanLoadProfile = false;
				}

				// All heroes count as dead only when each is born, dead and allowed to end the
				// game; then only the stub is written.
				bool isAllHeroDead = true;
				foreach (Hero hero in this.ddSystem.heros) {
					if (!hero.isBorn || !hero.IsDie || !hero.isCanGameOver) {
						isAllHeroDead = false;
						break;
					}
				}
				if (isAllHeroDead) {
					isCanLoadProfile = false;
				}

				this.isCanLoadProfile = isCanLoadProfile;
				if (this.isCanLoadProfile) {
					profileHolder.type_list = GameSettingMgr.singleton.type_list;
					if (DailyTaskMgr.Instance != null) {
						profileHolder.isStartChallenge = DailyTaskMgr.Instance.IsAgree;
					}
					// Heroes fill hero_list by position, growing it as needed, in the same way as
					// the IsKillMonster setter.
					for (int i = 0; i < this.ddSystem.heros.Count; i++) {
						ProfileHolder.HeroData heroData = new ProfileHolder.HeroData ();
						if (i < profileHolder.hero_list.Count) {
							heroData = profileHolder.hero_list [i];
							if (heroData == null) {
								heroData = new ProfileHolder.HeroData ();
								profileHolder.hero_list.Add (heroData);
							}
						} else {
							profileHolder.hero_list.Add (heroData);
						}
						Hero h = this.ddSystem.heros [i];
						heroData.properties.maxHp = h.propertiesInspector.maxHp;
						heroData.properties.CurrentHp = h.propertiesInspector.CurrentHp;
						heroData.properties.WhiteHp = h.propertiesInspector.WhiteHp;

						heroData.properties.attack = h.Attribute.Attack;
						heroData.properties.defence = h.Attribute.Defence;
						heroData.properties.critical = h.Attribute.Critical;

						heroData.base_hp = h.Attribute.HP;

						heroData.unique_id = h.UserUniqueID;

						heroData.isFreeToBuy = h.IsFreeToBuy;
						heroData.sync_seed = h.GetComponent<HumanAppearance> ().DNA;
						heroData.cd = h.CD_Reduction;
						// Weapon charge comes from the hero's skill and armor is saved with charge
						// 0. Without a weapon or armor the entry already in heroData is kept.
						if (h.Weapon != null) {
							float cur_cd = 0;
							if (h.Skill != null) {
								cur_cd = h.Skill.CurChargeValue;
							}
							heroData.weapon = new ProfileHolder.EquipmentData (h.Weapon.itemName, h.Weapon.Sync_Seed,
								h.Weapon.EnchantAttributeIndex, cur_cd);
						}
						if (h.Armor != null) {
							heroData.armor = new ProfileHolder.EquipmentData (h.Armor.itemName, h.Armor.Sync_Seed, 
								h.Armor.EnchantAttributeIndex, 0);
						}
						BagSystem bag = ddSystem.bagMgr.GetBagSystem (h.NetId);
						heroData.money = bag.GetMoney ();
						heroData.item_dict = bag.GetAllItemList ();

						// The record index is taken from the record manager at the same position
						// as the hero.
						heroData.recordIndex = ddSystem.gameDataMgr.recordMgr_list [i].record_index;
						// While the stage is not cleared, the bag goes back by the souls gained
						// since the last save, so souls count only once the stage is cleared. With
						// 12 in the bag and 10 saved, AddSoul gets -2.
						if (!this.IsKillMonster) {
							int cur_soul = bag.GetSoul ();
							int delta_soul = heroData.soulNum - cur_soul;
							bag.AddSoul (delta_soul);
						} else {
							heroData.soulNum = bag.GetSoul ();
						}
						UnityEngine.Debug.LogWarning (heroData.unique_id + " " + heroData.soulNum);
					}
					// Room state, stage items and drunk potions are added before the holder is
					// turned into an object, serialized with MiniJSON and stored.
					profileHolder.isInRoom = ddSystem.stageCtrl.IsInRoom ();
					SaveStageItem ();				
					profileHolder.usedPotionList = ddSystem.potionMgr.GetHadDrinkPotion ();
					object obj = profileHolder.GetProfile (this.isCanLoadProfile);
					string serialized_profile = Json.Serialize (obj);
					GameDataPersistance.SetProfile (serialized_profile);
				} else {
					// The stub holds only the flag and the local time formatted as yyyy/MM/dd
					// HH:mm under "profile".
					Dictionary<string, object> obj = new Dictionary<string, object> ();
					Dictionary<string, object> profile = new Dictionary<string, object> ();
					profile ["isCanLoadProfile"] = isCanLoadProfile;
					profile ["time"] = System.DateTime.Now.ToString ("yyyy/MM/dd HH:mm");
					obj ["profile"] = profile;
					string serialized_profile = Json.Serialize (obj);
					GameDataPersistance.SetProfile (serialized_profile);
				}
			} catch (System.Exception e) {
				// Exceptions are only logged; changes already made to profileHolder and to bag
				// souls stay.
				UnityEngine.Debug.LogError ("save profile exception : " + e);
			}
		}

		/// <summary>
		/// Empties hero_list, creating it if it is null.
		/// </summary>
		public void ClearProfileHero ()
		{
			if (profileHolder.hero_list == null) {
				profileHolder.hero_list = new List<ProfileHolder.HeroData> ();
			} else {
				profileHolder.hero_list.Clear ();
			}
		}

		/// <summary>
		/// Throws when the stored text does not parse, which the loading coroutine turns into a
		/// return to the main menu.
		/// </summary>
		void GetProfile ()
		{
			string serialized_profile = GameDataPersistance.GetProfile ();
			object obj = Json.Deserialize (serialized_profile);
			if (obj == null) {
				throw new System.Exception ();
			}
			profileHolder.SetProfile (obj);
		}

		/// <summary>
		/// Runs on NewStageChanged and drops all per-stage chest, npc, branch and item state.
		/// </summary>
		public void ClearStageChestState ()
		{
			profileHolder.stage_chest_state.Clear ();
			profileHolder.stage_npc_state.Clear ();
			profileHolder.stage_subBranch_state.Clear ();
			profileHolder.stage_item_list.Clear ();
		}

		#region Observer implementation

		/// <summary>
		/// BeforeStageChange stores the current stage's items unless a profile is loading;
		/// NewStageChanged clears all per-stage state. Other event types are ignored.
		/// </summary>
		public void onNotify (ObEvent obEvent)
		{
			switch (obEvent.type) {
			case ObEventType.BeforeStageChange:
				{
					if (GameSettingMgr.singleton.isLoadProfile) {
						return;
					} else {
						SaveStageItem ();
					}
				
				}
				break;
			case ObEventType.NewStageChanged:
				{
					this.ClearStageChestState ();
				}
				break;
			}
		}

		/// <summary>
		/// Snapshots the current stage under its name, replacing any earlier list. Items anywhere
		/// under the item layer are saved with their name and local position, equipment adds seed,
		/// enchant index and charge; direct children of the other layer are saved only when they
		/// are scene items marked IsNeedSave with local x below 100. Nothing happens without a
		/// current stage.
		/// </summary>
		void SaveStageItem ()
		{
			if (ddSystem.stageCtrl.cur_stage != null) {
		
				string stage_name = ddSystem.stageCtrl.cur_stage.stageName;
				Item[] item_list = ddSystem.stageCtrl.cur_stage.item_layer.GetComponentsInChildren<Item> ();
				List<ProfileHolder.ItemInfo> itemInfo_list = new List<ProfileHolder.ItemInfo> ();
				foreach (Item item in item_list) {
					if (item != null) {
						ProfileHolder.ItemInfo item_info = new ProfileHolder.ItemInfo (item.itemName, item.transform.localPosition, 0, 0, -1);
						if (item is Equipment) {
							Equipment e = (Equipment)item;
							item_info.seed = e.Sync_Seed;
							item_info.enchant_attr_index = e.EnchantAttributeIndex;
							ActionInfo info = e.GetComponent<ActionInfo> ();
							if (info != null) {
								item_info.cur_cd = info.CurChargeValue;
							}
						}
						itemInfo_list.Add (item_info);
					}
				}
				foreach (Transform child in ddSystem.stageCtrl.cur_stage.other_layer) {
					SceneItem s_item = child.GetComponent<SceneItem> ();
					if (s_item != null) {

						if (s_item.transform.localPosition.x < 100f && s_item.IsNeedSave) {
							ProfileHolder.ItemInfo item_info = new ProfileHolder.ItemInfo (s_item.name, s_item.transform.localPosition, s_item.random_seed, 0, -1);
							itemInfo_list.Add (item_info);
						}
					}
				}
				if (profileHolder.stage_item_list == null) {
					profileHolder.stage_item_list = new Dictionary<string, List<ProfileHolder.ItemInfo>> ();
				}
				if (profileHolder.stage_item_list.ContainsKey (stage_name)) {
					profileHolder.stage_item_list [stage_name] = itemInfo_list;
				} else {
					profileHolder.stage_item_list.Add (stage_name, itemInfo_list);
				}
			}
		}

		#endregion

		/// <summary>
		/// Unsubscribes from both stage-change subjects that Start subscribed to.
		/// </summary>
		public void ClearSelfFromSub ()
		{
			NewStageChangeSub.GetInstance ().removeObserver (this);
			BeforeStageChangeSub.getInstance ().removeObserver (this);
		}

		void OnDestroy ()
		{
			ClearSelfFromSub ();
		}
	}
}
