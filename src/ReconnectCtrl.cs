/*
 * Restores a networked game session from saved offline data after a reconnect, coordinating every
 * client through Photon RPCs. Start tells the master this client's scene is ready. Once every room
 * player has reported, the master either starts ReconnectProcess itself (offline single-player) or
 * broadcasts the offline data, and each client answers with its own saved record. When all records
 * have arrived, ReconnectProcess either sends everyone to a scene or rebuilds heroes in place: the
 * master grants items, base attributes, equipment and properties in stages, and each stage waits
 * for an RPC counter to reach the player count before the next begins. Any timeout or bad record
 * goes to ReconnectFail, which leaves the lobby and returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

namespace Solvenex
{
	public class ReconnectCtrl : Photon.MonoBehaviour
	{
		private DDSystem ddSystem;
		/// <summary>
		/// Seconds allowed for most waiting phases. The polling loops add 0.1 per 0.1 s wait, so 10
		/// gives about 100 polls before failing.
		/// </summary>
		private float reconnect_time_out=10;

		/// <summary>
		/// Set on the first pass through ReconnectProcess so that a second start of the coroutine
		/// exits early.
		/// </summary>
		private bool isStartReconnect = false;
		/// <summary>
		/// Makes ReconnectFail act only once, however many timeouts or checks call it.
		/// </summary>
		private bool isHadFail = false;

		/// <summary>
		/// Counted only on the master, because RpcLoadReconnectSceneOver is sent to MasterClient
		/// only.
		/// </summary>
		private int m_loadReconnectSceneOver_num = 0;

		/// <summary>
		/// Counts RpcGetOfflineDataOver calls received by this client, one per sending player.
		/// </summary>
		private int getDataOverNum = 0;
		/// <summary>
		/// Maps each player's unique id to the JSON of that player's saved record. LoadRecord reads
		/// from it, so it must be filled before ReconnectProcess runs.
		/// </summary>
		private Dictionary<string, string> gameRecordDataDict;
   
		/// <summary>
		/// Counts RpcReconnectLoadDataOver calls on this client. It is reset to 0 when it reaches
		/// player_num.
		/// </summary>
		private int reconnectLoadDataOver = 0;
		/// <summary>
		/// This counter and the next two are raised only on the master. ReconnectProcess compares
		/// each against player_num before moving to the next restore stage.
		/// </summary>
		private int heroSpawnOverNum = 0;
		private int baseAttributeSetupOverNum = 0;
		private int propertiesSetupOverNum = 0;


		private void Start()
		{
            UITextCtrl.Instance.GetComponent<UIChangeLanguageCtrl>().SpawnUIInGameObj();

            UIMgr.Instance.sceneChange.Default();
			UIMgr.Instance.gameUI.Hide();
			UIMgr.Instance.tipBoxMgr.Hide();
            

			// Both objects must exist in the loaded scene; if Find returns null, the GetComponent
			// call throws here.
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			GameStage stage = GameObject.Find("stage").GetComponent<GameStage>();
			ddSystem.stageCtrl.setCurrentStage(stage);

			// Keeps this controller alive across PhotonNetwork.LoadLevel, so its coroutines and
			// RPC handlers keep running after the scene changes.
			DontDestroyOnLoad(gameObject);
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			ddSystem.inputCtrl.IgnoreInput(true);

			GameSettingMgr.singleton.isTest = false;

			gameRecordDataDict = new Dictionary<string, string>();

			// Reports to the master that this client has loaded the reconnect scene; this starts
			// the handshake.
			LoadReconnectSceneOver();

		}

		private IEnumerator ReconnectProcess()
		{
            Debug.LogWarning("ReconnectProcess");
			// Waits a frame before checking the flag, so a duplicate start stops here instead of
			// running the restore twice.
			yield return new WaitForEndOfFrame();
			if (isStartReconnect)
				yield break;
			isStartReconnect = true;

			// Started by name so that StopCoroutine with the same string can end this 100-second
			// overall watchdog.
			StartCoroutine("ReconnectProcessTimeOutCheck");

			ddSystem.stageCtrl.EveryClientsLoadSceneOver ();

			ProfileHolder offlineData = OffLineDataMgr.singleton.offlineDataHolder;
			GameSettingMgr.singleton.type_list = offlineData.type_list;

			string scene_name = OffLineDataMgr.singleton.cur_stage_name;
			// These scenes are not restored in place. Records are reloaded and every client is
			// asked to load a scene. For example, if the save was in "GeniusUI" and recordMgr_list
			// holds at least player_num records, all clients load "GeniusUI"; with fewer records
			// they load "LoadData".
			if (scene_name.Equals ("GeniusUI") || scene_name.Equals ("chapter0_scene1_dukeSecretRoom") 
				|| scene_name.Equals ("chapter2_scene1_tutor") || scene_name.Equals ("LoadData")) {
				yield return StartCoroutine (LoadRecord ());
				yield return new WaitForSeconds (0.3f);

				if (ddSystem.gameDataMgr.recordMgr_list.Count >= GameSettingMgr.singleton.player_num) {
					photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All,new object[]{ scene_name });
				}
				else {
					photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All,new object[]{ "LoadData" });
				}
				yield break;
			} else if (scene_name.Equals ("chapter1_scene1_bgIntro")) {
				yield return StartCoroutine (LoadRecord ());
				yield return new WaitForSeconds (0.3f);

				photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All,new object[]{"chapter0_scene1_dukeSecretRoom"});
				yield break;
			} else if (scene_name.Contains ("chapterFinal") || scene_name.Equals ("chapter3_scene1_imperialWar") || scene_name.Equals ("StartStage")
				|| scene_name.Equals ("StatisticUI") || scene_name.Contains("test")) {
				yield return StartCoroutine (LoadRecord ());
				yield return new WaitForSeconds (0.3f);

				if (ddSystem.gameDataMgr.recordMgr_list.Count >= GameSettingMgr.singleton.player_num) {
					photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All,new object[]{ "GeniusUI" });
				}
				else {
					photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All,new object[]{ "LoadData" });
				}
				yield break;
			}

			// Collects the ids of the players now in the room from the TagObject that
			// RpcGetOfflineDataOver assigned.
			List<string> lobby_member_id_list = new List<string>();
			int player_num =  GameSettingMgr.singleton.player_num;
			foreach(PhotonPlayer p in PhotonNetwork.playerList)
			{
				GameRecordData data = (GameRecordData)p.TagObject;
				string id = data.user_unique_id;
				lobby_member_id_list.Add(id);
			}
			// Stays true unless some hero owned by a present player has HP above 0. It is also
			// true when hero_list is empty, and then everyone goes back to "GeniusUI".
			bool isAllDie = true;
			for (int i = 0; i < offlineData.hero_list.Count; i++) {
				ProfileHolder.HeroData hero_data = offlineData.hero_list [i];
				if (lobby_member_id_list.Contains (hero_data.unique_id)) {
					if (hero_data.properties.CurrentHp > 0) {
						isAllDie = false;
						break;
					}
				}
			}
			if (isAllDie) {
				yield return StartCoroutine (LoadRecord ());
				yield return new WaitForSeconds (0.3f);

				photonView.RPC ("RpcReconnectLoadDataOver", PhotonTargets.All, new object[]{ "GeniusUI" });
				yield break;
			}

			// Audio is muted while the restore runs. LoadOfflineSceneOver or ReconnectFail sets
			// the volume back to 1.
			AudioListener.volume = 0;

			ddSystem.inputCtrl.ClearBind(true);

			// isLoadProfile stays true until LoadOfflineSceneOver clears it, or until the
			// exception branch in RpcLoadStage does.
			GameSettingMgr.singleton.isLoadProfile = true;
			ddSystem.SetSyncOnLoadProfile(offlineData.stageSeed);
			ddSystem.profileMgr.SyncSeed = offlineData.stageSeed;

			ddSystem.stageCtrl.LoadBGM(false);

			yield return StartCoroutine(LoadRecord());

			ddSystem.SetDifficultyModeBeforeGame();
																																			
			string owner_account_id = NetworkMgr.gameLobbyCtrl.UniqueId;
			Debug.LogWarning (offlineData.hero_list.Count);
			// Each client spawns only the hero whose unique_id matches its own lobby id, passing
			// that hero's saved sync_seed as instantiation data; the other heroes come from their
			// own clients.
			for (int i = 0; i < offlineData.hero_list.Count; i++) {

				ProfileHolder.HeroData hero_data = offlineData.hero_list [i];
				
				if (hero_data.unique_id == owner_account_id) {
					
					HeroToken hero_token =new HeroToken();
					hero_token.unique_id = owner_account_id;
					hero_token.sync_seed = hero_data.sync_seed;
					PhotonNetwork.Instantiate (ddSystem.prefabsInNet.character_prefab_name, Vector3.zero, Quaternion.identity, 0, hero_token.data);
					break;
				}
			}
		
			// Polls every frame until ddSystem.heros holds player_num heroes and each has armor, a
			// weapon and a bag. isDataSeed marks any hero still missing one. This wait adds
			// Time.deltaTime, so reconnect_time_out here is real seconds.
			float waitingTimer = 0;
			while (true) {
				waitingTimer += Time.deltaTime;

				Debug.LogWarning (ddSystem.heros.Count + " " + player_num);
				if (ddSystem.heros.Count >= player_num) {
					bool isDataSeed = false;
					for (int i = 0; i < ddSystem.heros.Count; i++) {
						Hero hero = ddSystem.heros [i];

						if(hero.Armor==null||hero.Weapon==null||!ddSystem.bagMgr.IsHadBag(hero.NetId)){
							isDataSeed = true;
						}
					}
					if (!isDataSeed) {
						for (int i = 0; i < ddSystem.heros.Count; i++) {
							Hero hero = ddSystem.heros [i];
							// Heroes are parented under the system object, which is marked
							// DontDestroyOnLoad in Start.
							hero.transform.parent = ddSystem.transform;
						}
						photonView.RPC ("RpcHeroSpawnOver", PhotonTargets.MasterClient);
						break;
					}
				}

				if (waitingTimer >= reconnect_time_out) {
					ReconnectFail ();
					yield break;
				}

				yield return new WaitForEndOfFrame ();
			}

			waitingTimer = 0;

			Debug.LogWarning ("OnEventHeroSpawnOver");

			// Only the master grants items and equipment. The other clients skip to the input
			// setup further down and apply stats when the master's RPCs arrive.
			if (PhotonNetwork.isMasterClient) {
				
				while (heroSpawnOverNum < player_num) {
					waitingTimer += 0.1f;
					if (waitingTimer >= reconnect_time_out) {
						ReconnectFail();
						yield break;
					}
					yield return new WaitForSeconds (0.1f);
				}
				waitingTimer = 0;

				// If no saved entry matches the hero's id, hero_data stays a new empty HeroData.
				for (int i = 0; i < ddSystem.heros.Count; i++) {
					Hero hero = ddSystem.heros [i];
					ProfileHolder.HeroData hero_data = new ProfileHolder.HeroData ();
					foreach (ProfileHolder.HeroData data in offlineData.hero_list) {
						if (data.unique_id == hero.UserUniqueID) {
							hero_data = data;
							break;
						}
					}

					// Souls are only topped up, never lowered. For example, saved 30 and current
					// 25 gives AddSoul(5); saved 20 and current 25 changes nothing.
					int cur_soul = ddSystem.gameDataMgr.GetRecordMgr(hero_data.unique_id).geniusMgr.SoulNum;
					BagSystem bag = ddSystem.bagMgr.GetBagSystem(hero.NetId);
					if (hero_data.soulNum > cur_soul) {
						int diff = hero_data.soulNum-cur_soul;
						bag.AddSoul (diff);
					}

					hero.GetComponent<HumanAppearance>().ResetAppearent(hero_data.sync_seed);
					hero.IsFreeToBuy = hero_data.isFreeToBuy;

					// item_dict maps an item name to a count. One sample is fetched first to
					// decide how the item is granted.
					foreach (string name in hero_data.item_dict.Keys) {
						int count = hero_data.item_dict [name];
						List<Item> item_list = ddSystem.itemDropSys.GetItemByName (name, 1);
						if (item_list.Count == 0) {
							Debug.LogError ("wrong item name " + name);
							continue;
						}

						// A BigEgg treasure is granted once, its curValue is set to the count, and
						// the count is then fed to this hero's dinosaur summon (only summons below
						// y 500 are checked).
						if (item_list [0] is Props) {
							Props props = (Props)item_list [0];
							if (props.props_type == Props.PropsType.Passive) {
								if (props.passive_type == Props.PassiveType.Treasure) {
									if (props.treasure_category == Props.TreasureCategory.BigEgg) {
										yield return null;
										yield return null;
										props.GetWithoutPickOnServer (hero.NetId);
										while (!props.IsReadyForEachClients_AlwaysTrueOnOthers) {
											yield return null; 
										}
										yield return null;
										yield  return  null;
										props.curValue = count;

										// Allows up to two growth steps. With eatMeat_2_grow at 5
										// and count 7: j=0 grows the summon and leaves 2, then j=1
										// finds 2 < 5, calls SetEatedMeatNum(2) and sets j=3 to
										// end the loop.
										for (int j = 0; j < 2; j++) {
											AI_CharacterSummon_DinosaurA[] dinosaur_list =  ddSystem.stageCtrl.cur_stage.hero_layer.GetComponentsInChildren<AI_CharacterSummon_DinosaurA>();
											foreach (AI_CharacterSummon_DinosaurA dina in dinosaur_list) {
												if (dina.transform.position.y < 500 && dina.master == hero) {
													if (count >= dina.eatMeat_2_grow) {
														dina.BroadcastMessage("EvtGrowUp");
														count-=dina.eatMeat_2_grow;
														yield return null;
														yield return null;
														yield return null;
														yield return null;
													}else{
														j=3;
														dina.SetEatedMeatNum(count);
													}
													break;
												}
											}
										}
										continue;
									}
								}
							}
							// Props that carry a current value are granted once and given the
							// count as their level, not granted as separate copies.
							if (props.isHadCurValue) {
								yield return null;
								yield return null;
								props.GetWithoutPickOnServer (hero.NetId);
								while (!props.IsReadyForEachClients_AlwaysTrueOnOthers) {
									yield return null; 
								}
								yield  return  null;
								yield  return  null;
								props.SetLevel (count);
								continue;
							}
						}

						// Other items are granted one copy at a time: the sample first, then
						// count-1 more fetched by name. Each copy waits until
						// IsReadyForEachClients_AlwaysTrueOnOthers is true before it is granted.
						if (count > 1) {
							yield return null;
							yield return null;
							item_list [0].GetWithoutPickOnServer (hero.NetId);
							item_list = ddSystem.itemDropSys.GetItemByName (name, count - 1);
							foreach (Item item in item_list) {
								while (!item.IsReadyForEachClients_AlwaysTrueOnOthers) {
									yield return null;
								}
								yield return null;
								yield return null;
								item.GetWithoutPickOnServer (hero.NetId);
							}

						}else {
							yield return null;
							yield return null;
							item_list [0].GetWithoutPickOnServer (hero.NetId);
						}

					}
				}
					

				// Polls every 0.1 s until every Item in the scene reports ready, then waits 0.5 s
				// and tells all clients to apply base attributes. Each client answers with
				// RpcBaseAttributeSetupOver.
				while (true) {
					
					yield return new WaitForSeconds (0.1f);

					Item[] item_list = FindObjectsOfType<Item> ();

					bool isAllAttached = true; 
					foreach (Item item in item_list) {
						if (!item.IsReadyForEachClients_AlwaysTrueOnOthers) {
							isAllAttached = false;
							break;
						}
					}

					if (isAllAttached) {
						yield return new WaitForSeconds (0.5f);
						photonView.RPC ("RpcBagPickUpOver", PhotonTargets.All);
						break;
					}
					waitingTimer += 0.1f;
					if (waitingTimer >= reconnect_time_out) {
						ReconnectFail();
						yield break;
					}
				}
				waitingTimer = 0;

				Debug.LogWarning ("bag");
				// Waits until every player has confirmed base attributes through
				// RpcBaseAttributeSetupOver.
				while (baseAttributeSetupOverNum < player_num) {
					yield return new WaitForSeconds (0.1f);
					waitingTimer += 0.1f;
					if (waitingTimer >= reconnect_time_out) {
						ReconnectFail();
						yield break;
					}
				}
				Debug.LogWarning ("baseAttributeSetupOverNum");
				waitingTimer = 0;

				// Weapon and armor are rebuilt from the saved name and seed. ReInitAttribute runs
				// after the seed is set and before the enchant index is applied. Each piece is
				// granted after four frames and kept in equip_list for the readiness poll.
				List<Equipment> equip_list = new List<Equipment> ();
				for (int i = 0; i < ddSystem.heros.Count; i++) {
					Hero hero = ddSystem.heros [i];

					ProfileHolder.HeroData hero_data = new ProfileHolder.HeroData ();
					foreach (ProfileHolder.HeroData data in offlineData.hero_list) {
						if (data.unique_id == hero.UserUniqueID) {
							hero_data = data;
							break;
						}
					}
					Equipment weapong= ddSystem.equipMgr.getEquipmentCloneAndInit(hero_data.weapon.name);
					weapong.Sync_Seed = hero_data.weapon.seed;
                    weapong.ReInitAttribute();
                    weapong.EnchantAttributeIndex = hero_data.weapon.enchant_attr_index;
                    yield return null;
					yield return null;
					yield return null;
					yield return null;
					weapong.GetWithoutPickOnServer(hero.NetId);

					Equipment armor= ddSystem.equipMgr.getEquipmentCloneAndInit(hero_data.armor.name);
					armor.Sync_Seed = hero_data.armor.seed;
                    armor.ReInitAttribute();
                    armor.EnchantAttributeIndex = hero_data.armor.enchant_attr_index;
                    yield return null;
					yield return null;
					yield return null;
					yield return null;
					armor.GetWithoutPickOnServer(hero.NetId);

					equip_list.Add (weapong);
					equip_list.Add (armor);
				}

				while (true) {

					yield return new WaitForSeconds (0.1f);

					bool isAllAttached = true; 
					foreach (Item item in equip_list) {
						if (!item.IsReadyForEachClients_AlwaysTrueOnOthers) {
							isAllAttached = false;
							break;
						}
					}
						
					if (isAllAttached) {
						yield return new WaitForSeconds (0.5f);
						photonView.RPC ("RpcEquipPickUpOver", PhotonTargets.All);
						break;
					}
					waitingTimer += 0.1f;
					// This wait fails after a fixed 5 seconds rather than reconnect_time_out.
					if (waitingTimer >= 5) {
						ReconnectFail();
						yield break;
					}

				}
				waitingTimer = 0;
				Debug.LogWarning ("equip");
				// Waits until every player has applied HP, cooldown and money through
				// RpcEquipPickUpOver.
				while (propertiesSetupOverNum < player_num) {
					yield return new WaitForSeconds (0.1f);
					waitingTimer += 0.1f;
					if (waitingTimer >= reconnect_time_out) {
						ReconnectFail();
						yield break;
					}
				}
				waitingTimer = 0;
				Debug.LogWarning ("propertiesSetupOverNum");
				// The RPC receives one less than the saved stageIndex. When the save was made in a
				// room, lastStage is loaded and the index drops once more; for example, saved
				// index 3 in a room sends lastStage with 1. room_index is sent separately.
				string stage_name = offlineData.curStage;
				int stageLevel = (int)offlineData.stageLevel;
				int stageType = (int)offlineData.stageType;
				int stageIndex =offlineData.stageIndex-1;
				int room_index = offlineData.roomIndex;
				ddSystem.profileMgr.IsKillMonster = false;
				if (offlineData.curStage.Contains ("room")) {
					stage_name = offlineData.lastStage;
					stageIndex--;
				}
				photonView.RPC ("RpcLoadStage", PhotonTargets.All,new object[]{ stage_name,stageLevel, stageType, stageIndex,room_index });
				Debug.LogWarning ("Load stage over");
			}

			// Runs on every client, the master after its restore stages and others right after
			// spawning their hero.
			ddSystem.potionMgr.SetHadDrinkPotion (offlineData.usedPotionList);
			GameSettingMgr.singleton.type_list = offlineData.type_list;
            
			List<ControllerType> type_list = GameSettingMgr.singleton.type_list;

			ddSystem.inputCtrl.ClearBind(true);
			// With a single controller type, SetInputDevice gets true; with several types, every
			// one gets false.
			for (int i = 0; i < type_list.Count; i++) {
				if (type_list.Count > 1) {
					ddSystem.inputCtrl.SetInputDevice (type_list [i], false);
				} else {
					ddSystem.inputCtrl.SetInputDevice (type_list [i], true);
				}
			}

			ddSystem.stageCtrl.PlaySceneBGM ();

            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                ddSystem.heros[i].FocusItemOnGround = null;
            }

            // The final stage goes on in LoadOfflineSceneOver after RpcLoadStage, which this
            // watchdog no longer covers.
            StopCoroutine("ReconnectProcessTimeOutCheck");
        }

		/// <summary>
		/// An overall limit of 100 seconds. It stops ReconnectProcess by name and then fails the
		/// reconnect.
		/// </summary>
		private IEnumerator ReconnectProcessTimeOutCheck(){
			yield return new WaitForSeconds (100);
			StopCoroutine ("ReconnectProcess");
			ReconnectFail ();
		}

		/// <summary>
		/// Loads the record of every room player from gameRecordDataDict into gameDataMgr. It fails
		/// the reconnect when a player has no TagObject or their record JSON deserializes to null.
		/// </summary>
		private IEnumerator LoadRecord()
		{
			foreach (PhotonPlayer player in PhotonNetwork.playerList) {
				
				GameRecordData record = (GameRecordData)player.TagObject;
				if (record == null) {
					ReconnectFail();
					yield break;
				}
				object recordData = Json.Deserialize (gameRecordDataDict [record.user_unique_id]);
				if (recordData == null) {
					ReconnectFail();
					yield break;
				}
				ddSystem.gameDataMgr.LoadRecordReconnect (recordData, record.record_index,record.user_unique_id);
			}
		}

		/// <summary>
		/// Runs only once. It stops every coroutine on this component, including all pending waits
		/// and the watchdog, restores the volume, plays an error sound, blocks input and shows the
		/// reconnect error text in red.
		/// </summary>
		public void ReconnectFail()
		{
			if (isHadFail)
				return;
			Debug.LogError ("ReconnectFail");
			StopAllCoroutines ();
			isHadFail = true;
			AudioListener.volume = 1;
			ddSystem.audioMgr.playSoundEffect (AudioCategory.error_button.ToString(),false,false,true);
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
			UIMgr.Instance.sceneChange.SetTipsStr (UITextCtrl.Instance.reconnecting_error_str[GameSettingMgr.singleton.language],Color.red);
			StartCoroutine (ReconnectFailTimer());
		}

		/// <summary>
		/// Leaves the lobby first, then loads the main menu half a second later.
		/// </summary>
		private IEnumerator ReconnectFailTimer(){
			NetworkMgr.gameLobbyCtrl.LeaveLobby ();
			yield return new WaitForSeconds (0.5f);
			UIMgr.Instance.sceneChange.LoadMainMenu ();
		}

		private void LoadReconnectSceneOver()
		{
			photonView.RPC ("RpcLoadReconnectSceneOver", PhotonTargets.MasterClient);
		}
		/// <summary>
		/// Master only. When the count reaches room.PlayerCount, an offline single-player game
		/// starts the restore directly; otherwise the master broadcasts its offline data string to
		/// all clients.
		/// </summary>
		[PunRPC]
		protected void RpcLoadReconnectSceneOver()
		{
			m_loadReconnectSceneOver_num++;

			Debug.LogWarning ("RpcLoadReconnectSceneOver " + m_loadReconnectSceneOver_num);

			if (m_loadReconnectSceneOver_num >= PhotonNetwork.room.PlayerCount) {
				if (GameSettingMgr.singleton.gameType == GameType.OfflineSinglePlayer) {
					StartCoroutine ("ReconnectProcess");	
				} else {
					string data = OffLineDataMgr.singleton.ToDataString ();
					photonView.RPC ("RpcSendDataToAll", PhotonTargets.All, new object[]{ data });
				}
			}
		}
		/// <summary>
		/// Non-master clients replace their offline data with the master's string; the master
		/// already holds it. Each client then sends its own saved record to everyone.
		/// </summary>
		[PunRPC]
		protected void RpcSendDataToAll(string data)
		{
			if (!PhotonNetwork.isMasterClient) {
				OffLineDataMgr.singleton.GetDataFromString (data);
			}

			StartCoroutine ("CheckOtherIsReceiveDataTimeOut");

			// Looks for this client's entry by lobby unique id, falling back to the TagObject on
			// the local Photon player.
			GameRecordData my_record_data = null;
			Debug.LogWarning ("RpcSendDataToAll "+OffLineDataMgr.singleton.gameRecordDataList.Count);
			foreach (GameRecordData record_data in OffLineDataMgr.singleton.gameRecordDataList) {
              
				Debug.LogWarning (record_data.user_unique_id);
				if (record_data.user_unique_id == NetworkMgr.gameLobbyCtrl.UniqueId) {
					my_record_data = record_data;
					break;
				}
			}
			if (my_record_data == null) {
				my_record_data = (GameRecordData)PhotonNetwork.player.TagObject;
			}

			// Reads the locally persisted save JSON and takes the entry at this player's
			// record_index (or index 0), re-serialized for sending.
			string record_data_str = GameDataPersistance.GetRecordData ();
			Dictionary<string, object> record_data_dict = Json.Deserialize (record_data_str) as Dictionary<string, object>;
			List<object> record_list = (List<object>)record_data_dict ["record"];

			object self_record_data = string.Empty;
			if (my_record_data != null) {
				self_record_data = record_list [my_record_data.record_index];
			} else {
				self_record_data = record_list [0];
			}
			Debug.LogWarning ("RpcSendDataToAll  self_record : " + my_record_data);
			string record_data_to_send = Json.Serialize (self_record_data);
           
			photonView.RPC ("RpcGetOfflineDataOver", PhotonTargets.All,new object[]{PhotonNetwork.player,
				NetworkMgr.gameLobbyCtrl.UniqueId,
				my_record_data.record_index, 
				my_record_data.record_level, 
				my_record_data.gameRound,
				record_data_to_send});
		}

		/// <summary>
		/// Fails if fewer than player_num records have arrived after 20 seconds.
		/// RpcGetOfflineDataOver stops it by name once all players have reported.
		/// </summary>
		private IEnumerator CheckOtherIsReceiveDataTimeOut()
		{
			yield return new WaitForSeconds (20);
			if (getDataOverNum < GameSettingMgr.singleton.player_num) {
				ReconnectFail();
			}
		}
				
		/// <summary>
		/// Every client stores each sender's record JSON by unique id (a repeated id overwrites the
		/// earlier one) and sets a GameRecordData on the sender's TagObject. LoadRecord and
		/// ReconnectProcess later read both.
		/// </summary>
		[PunRPC]
		protected void RpcGetOfflineDataOver(PhotonPlayer player,string unique_id,int record_index, int record_level, int gameRound,string record_data)
		{
			getDataOverNum++;
            Debug.LogWarning("getDataOverNum " + getDataOverNum);
			// The counter was already raised, so an empty record fails the reconnect even though
			// it was counted.
			if (record_data == string.Empty) {
				ReconnectFail();
				return;
			}
			GameRecordData game_record = new GameRecordData ();
			game_record.user_unique_id = unique_id;
			game_record.record_index = record_index;
			game_record.record_level = record_level;
			game_record.gameRound = gameRound;
			if (gameRecordDataDict.ContainsKey (unique_id)) {
				gameRecordDataDict [unique_id] = record_data;
			} else {
				gameRecordDataDict.Add (unique_id, record_data);
			}
			player.TagObject = game_record;
			Debug.LogWarning ("RpcGetOfflineDataOver get record , unique_id : " + unique_id + " record_index : " +game_record.record_index); 
			// When records from all room players are in, the receive timeout is stopped and this
			// client starts its own ReconnectProcess.
			if  (getDataOverNum >= PhotonNetwork.room.PlayerCount) {
				try{
					StopCoroutine("CheckOtherIsReceiveDataTimeOut");
					StartCoroutine ("ReconnectProcess");	
				}catch(System.Exception e){
					Debug.LogError (e);
					ReconnectFail();
				}
			}
		}

		/// <summary>
		/// Each client counts these calls itself. When player_num have arrived it resets the count,
		/// stops the watchdog and loads the chosen scene.
		/// </summary>
		[PunRPC]
		protected void RpcReconnectLoadDataOver(string load_scene_name)
		{		
			reconnectLoadDataOver ++;

			if (reconnectLoadDataOver >= GameSettingMgr.singleton.player_num) {
				reconnectLoadDataOver = 0;
				StopCoroutine ("ReconnectProcessTimeOutCheck");
				PhotonNetwork.LoadLevel (load_scene_name);
			}
		}
	
		[PunRPC]
		protected void RpcHeroSpawnOver()
		{
			if (!PhotonNetwork.isMasterClient)
				return;
		
			heroSpawnOverNum ++;
		}
		/// <summary>
		/// Runs on every client. It applies the saved attack, defence, critical and base HP to each
		/// hero, matched by unique id, then reports to the master.
		/// </summary>
		[PunRPC]
		protected void RpcBagPickUpOver()
		{
			ProfileHolder offlineData = OffLineDataMgr.singleton.offlineDataHolder;
			for (int i = 0; i < ddSystem.heros.Count; i++) {
				Hero hero = ddSystem.heros [i];
				ProfileHolder.HeroData hero_data = new ProfileHolder.HeroData ();
				foreach (ProfileHolder.HeroData data in offlineData.hero_list) {
					if (data.unique_id == hero.UserUniqueID) {
						hero_data = data;
						break;
					}
				}
				hero.Attribute.Attack = hero_data.properties.attack;
				hero.Attribute.Defence = hero_data.properties.defence;
                hero.Attribute.Critical = hero_data.properties.critical;
               
                hero.Attribute.HP = hero_data.base_hp;
			}

			photonView.RPC ("RpcBaseAttributeSetupOver", PhotonTargets.MasterClient);
		}
		[PunRPC]
		protected void RpcBaseAttributeSetupOver()
		{
			if (!PhotonNetwork.isMasterClient)
				return;

			baseAttributeSetupOverNum ++;
		}
		/// <summary>
		/// Runs on every client. It restores max, current and white HP, cooldown reduction and
		/// money. Heroes saved with HP at or below 0 are killed, then the client reports to the
		/// master.
		/// </summary>
		[PunRPC]
		protected void RpcEquipPickUpOver()
		{
			ProfileHolder offlineData = OffLineDataMgr.singleton.offlineDataHolder;
			for (int i = 0; i < ddSystem.heros.Count; i++) {
				Hero hero = ddSystem.heros [i];

				ProfileHolder.HeroData hero_data = new ProfileHolder.HeroData ();
				foreach (ProfileHolder.HeroData data in offlineData.hero_list) {
					if (data.unique_id == hero.UserUniqueID) {
						hero_data = data;
						break;
					}
				}
				hero.propertiesInspector.maxHp = hero_data.properties.maxHp;
				hero.propertiesInspector.CurrentHp = hero_data.properties.CurrentHp;
				hero.propertiesInspector.WhiteHp = hero_data.properties.WhiteHp;

				hero.CD_Reduction = hero_data.cd;
				BagSystem bag = ddSystem.bagMgr.GetBagSystem(hero.NetId);
				bag.AddMoneyOnServer (hero_data.money,true);
				if (hero.propertiesInspector.CurrentHp <= 0) {
					hero.die ();
				}
			}

			photonView.RPC ("RpcPropertiesSetupOver", PhotonTargets.MasterClient);
		}
		[PunRPC]
		protected void RpcPropertiesSetupOver()
		{
			if (!PhotonNetwork.isMasterClient)
				return;

			propertiesSetupOverNum ++;
		}

		/// <summary>
		/// Sets the room index and the profile scene on every client. Skill charge is copied from
		/// hero_list by position i, not by unique id as in the other handlers.
		/// </summary>
		[PunRPC]
		protected void RpcLoadStage(string stage_name,int stage_level, int stage_type, int stage_index,int room_index)
		{
			Debug.LogWarning (stage_name);
			ddSystem.profileMgr.RoomIndex = room_index;
			ddSystem.stageCtrl.SetProfileScene (stage_name, (StageLevel)stage_level, (StageType)stage_type, stage_index, 0);

			ProfileHolder offlineData = OffLineDataMgr.singleton.offlineDataHolder;
			for (int i = 0; i < ddSystem.heros.Count; i++) {

				Hero hero = ddSystem.heros [i];
				ProfileHolder.HeroData hero_data = offlineData.hero_list [i];
				if (hero.Skill != null) {
					hero.Skill.CurChargeValue = hero_data.weapon.cur_cd;
				}
			}

			try{

				StartCoroutine(LoadOfflineSceneOver());
			}catch(System.Exception e){
				Debug.LogError (e);
				GameSettingMgr.singleton.isLoadProfile = false;
			}
		}

		/// <summary>
		/// Waits up to 5 seconds for every client to load the stage, kills heroes with HP at or
		/// below 0, then restores audio, shows the game UI unless the scene is StartStage, uncovers
		/// the screen and re-enables game input.
		/// </summary>
		private IEnumerator LoadOfflineSceneOver(){
			float waitingTimer = 0;
			while (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				yield return new WaitForSeconds (0.1f);
				waitingTimer+=0.1f;
				if(waitingTimer>=5){
					ReconnectFail();
					yield break;
				}
			}
			waitingTimer = 0;
			for (int i = 0; i < ddSystem.heros.Count; i++) {
				Hero hero = ddSystem.heros [i];
				if (hero != null && hero.propertiesInspector != null && hero.propertiesInspector.CurrentHp <= 0) {
					hero.die ();
				}
			}
			yield return new WaitForSeconds (1.0f);


			try{
				AudioListener.volume = 1;
				string cur_stage_name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
				if(!cur_stage_name.Equals("StartStage")){
					UIMgr.Instance.gameUI.Show();
					UIMgr.Instance.tipBoxMgr.Show();
				}
			}catch(System.Exception e){
				Debug.LogError (e.Message);
			}

            yield return new WaitForSeconds(0.5f);

			UIMgr.Instance.sceneChange.UnCover();
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			GameSettingMgr.singleton.isLoadProfile = false;
			ddSystem.profileMgr.StageName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // Only the owning client destroys this networked object, 10 seconds later.
            if (photonView.isMine)
            {
                StartCoroutine(DelayDeleteSelf());
            }
        }


        private IEnumerator DelayDeleteSelf()
        {
            yield return new WaitForSeconds(10);
            if (photonView.isMine)
            {
                PhotonNetwork.Destroy(photonView);
            }
        }

	}
}
