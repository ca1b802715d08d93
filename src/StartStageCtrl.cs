/*
 * Runs the opening of the first level. It registers the scene's stage with the shared DDSystem,
 * blocks input and reports that the scene has loaded, then runs a timed intro before players get
 * control. Awake and Start do the setup, and Start launches three coroutines. DelayRecoverInput
 * carries the main sequence: it places heroes at spawn points, reveals the scene, plays the
 * fall-down animation and opens the gates, and only then restores the GAME input layer. Update
 * places the camera once a local hero exists, and the public TranslateToHall moves heroes out
 * through a gate exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
	public class StartStageCtrl : MonoBehaviour
	{
		/// <summary>
		/// Awake runs before Start, so the stage is already registered with the stage controller
		/// when Start uses it. The setup timer is set up only in test mode or story play.
		/// </summary>
		private void Awake()
		{
			GameObject gameObject = GameObject.Find("system");
			ddSystem = gameObject.GetComponent<DDSystem>();
			GameStage component = GameObject.Find("stage").GetComponent<GameStage>();
			ddSystem.stageCtrl.setCurrentStage(component);
			if (GameSettingMgr.singleton.isTest || GameSettingMgr.singleton.gameType == GameType.STORY)
			{
				ddSystem.InitSetupTime();
			}
			UITextCtrl.Instance.GetComponent<UIChangeLanguageCtrl>().SpawnUIInGameObj();
			// Counts how many times this stage has been entered, kept across sessions in
			// PlayerPrefs; for example, a stored 3 becomes 4.
			int num = PlayerPrefs.GetInt("PlayUpdateGameTime", 0);
			num++;
			PlayerPrefs.SetInt("PlayUpdateGameTime", num);
		}

		private void Start()
		{
			// Replaces the reference that Awake found by object name with the one from the
			// singleton.
			ddSystem = DDSystem.Instance;
			UIMgr.Instance.sceneChange.Default();
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			// Input is cut off here and the layer is left at IGNORE; DelayRecoverInput sets it
			// back to GAME only near the end of the intro.
			ddSystem.inputCtrl.IgnoreInput(true);
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
			ddSystem.profileMgr.SaveProfile(false);
			ddSystem.profileMgr.StageName = SceneManager.GetActiveScene().name;
			ddSystem.stageCtrl.ConfirmNextStage();
			ddSystem.gameDataMgr.SetFirstTime();
			base.StartCoroutine(DelayRecoverInput());
			base.StartCoroutine(SyncLoadAuido());
			UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
			// Local games wait 0.5 s and then report that every client has loaded; online games
			// report only this client.
			if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
			{
				base.StartCoroutine(DelayLoadSceneOverOnLocalPlay());
			}
			else
			{
				ddSystem.stageCtrl.OneClientLoadSceneOver();
			}
			// Any game type other than story or local co-op, online included, gets the online
			// status text.
			if (GameSettingMgr.singleton.gameType == GameType.STORY)
			{
				DiscordController.Instance.UpdateDetails("Single Player | Level 1", "Playing");
			}
			else if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
			{
				DiscordController.Instance.UpdateDetails("Local Co-op | Level 1", "Playing");
			}
			else
			{
				DiscordController.Instance.UpdateDetails("Online Co-op | Level 1", "Playing");
			}
			ddSystem.CheckDLCContent(ContentUnlockCtrl.Instance.isCanPlayDLC);
		}

		private IEnumerator DelayLoadSceneOverOnLocalPlay()
		{
			yield return new WaitForSeconds(0.5f);
			ddSystem.stageCtrl.EveryClientsLoadSceneOver();
			yield break;
		}

		private IEnumerator SyncLoadAuido()
		{
			ResourceRequest rr = Resources.LoadAsync("Audio/AudioSyncLoad_level_1_Normal");
			while (!rr.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			Instantiate(rr.asset);
			yield break;
		}

		/// <summary>
		/// If there are at least as many heroes as room players, each is set up and placed at a
		/// spawn point. Otherwise the coroutine polls each frame until the count catches up and the
		/// photon view is active, then reloads game data instead of placing heroes. Both paths then
		/// share the timed reveal below.
		/// </summary>
		private IEnumerator DelayRecoverInput()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			if (ddSystem.heros.Count >= PhotonNetwork.room.PlayerCount)
			{
				Transform transform = GameObject.Find("PlayerSpawnPosition").transform;
				// Groups hero indexes by owning user, so that one user's heroes land on adjacent
				// spawn points.
				Dictionary<string, List<int>> list_dic = new Dictionary<string, List<int>>();
				Debug.LogError("heros number : " + ddSystem.heros.Count);
				for (int i = 0; i < ddSystem.heros.Count; i++)
				{
					Hero hero = ddSystem.heros[i];
					Debug.LogError("hero unique id : " + hero.UserUniqueID + "     ");
					UIMgr.Instance.gameUI.AddCharacterStatus(hero);
					hero.InstantiateDialogList();
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					hero.SendMessage("ChangeheadPortrait");
					hero.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
					hero.SetIsCanBeAttacked(true);
					if (list_dic.ContainsKey(hero.UserUniqueID))
					{
						list_dic[hero.UserUniqueID].Add(i);
					}
					else
					{
						List<int> list = new List<int>();
						list.Add(i);
						List<int> index_list = list;
						list_dic.Add(hero.UserUniqueID, index_list);
					}
				}
				Debug.LogError(string.Concat(new object[]
				{
					"room player number : ",
					PhotonNetwork.countOfPlayersInRooms,
					"    ",
					PhotonNetwork.playerList.Length
				}));
				// The spawn choice depends on the length of the photon player list, not on the
				// number of heroes.
				int count = PhotonNetwork.playerList.Length;
				foreach (string text in list_dic.Keys)
				{
					List<int> list2 = list_dic[text];
					int i = list2[0];
					int num = 0;
					// A user's first hero index picks the starting child of PlayerSpawnPosition,
					// and each further hero in the group takes the next child. For example, with 4
					// players a two-hero group whose first index is 1 goes to children 2 and 3;
					// with any other player count that group starts at child 4. A first index
					// above 3 keeps child 0.
					switch (i)
					{
					case 0:
						num = 0;
						break;
					case 1:
						if (count == 4)
						{
							num = 2;
						}
						else
						{
							num = 4;
						}
						break;
					case 2:
						num = 6;
						break;
					case 3:
						num = 7;
						break;
					}
					for (i = 0; i < list2.Count; i++)
					{
						ddSystem.heros[list2[i]].transform.position = transform.GetChild(num).position;
						num++;
					}
				}
				// Centres the camera on the local hero, using the same z of -30 as begin().
				Vector3 position = ddSystem.GetLocalPlayer().transform.position;
				position.z = -30f;
				Camera.main.transform.position = position;
			}
			else
			{
				while (true)
				{
					bool isLoadDataEnd = true;
					if (ddSystem.heros.Count < PhotonNetwork.room.PlayerCount)
					{
						isLoadDataEnd = false;
					}
					if (ddSystem.photonView.isActived && isLoadDataEnd)
					{
						Debug.LogWarning("ReloadData");
						ddSystem.gameDataMgr.ReloadData();
						break;
					}
					yield return new WaitForEndOfFrame();
				}
			}
			UIMgr.Instance.sceneChange.Default();
			ddSystem.SetDifficultyModeBeforeGame();
			OffLineDataMgr.singleton.SaveData();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.8f);
			ddSystem.bagMgr.ClearAllBag(false);
			UIMgr.Instance.gameUI.Show();
			UIMgr.Instance.bossUICtrl.HideBossStatus();
			yield return new WaitForSeconds(0.8f);
			// Makes sure RestartGame runs at most once for each instance of this component.
			if (!isHadReStartGame)
			{
				isHadReStartGame = true;
				ddSystem.gameDataMgr.RestartGame();
			}
			UIMgr.Instance.sceneChange.UnCover();
			if (GameSettingMgr.singleton.isTest)
			{
				UIMgr.Instance.sceneChange.SetTipsStr(string.Empty, Color.yellow);
			}
			// Heroes start the fall-down animation a quarter of the way in. One second later their
			// isDead parameter is set to 1, their shadow colliders are switched on and their
			// position-sync timer is reset.
			using (List<Hero>.Enumerator enumerator2 = ddSystem.heros.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					enumerator2.Current.GetComponent<Animator>().Play("fellDown", 0, 0.25f);
				}
			}
			yield return new WaitForSeconds(1f);
			using (List<Hero>.Enumerator enumerator2 = ddSystem.heros.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Hero hero2 = enumerator2.Current;
					hero2.ResetSyncPosTimer = 0.5f;
					hero2.GetComponent<HeroAnim>().SetIntParament("isDead", 1);
					hero2.ShadowCollider.enabled = true;
				}
			}
			yield return new WaitForSeconds(0.7f);
			// The local hero speaks the first start line in the current language.
			ddSystem.GetLocalPlayer().Talking(NpcDialogCtrl.Instance.start_player_dialog[0][GameSettingMgr.singleton.language], true, false, false);
			yield return new WaitForSeconds(0.6f);
			// Returns input to the GAME layer after the intro line begins, ending the block set in
			// Start.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
			OpenDoor();
			yield return new WaitForSeconds(0.5f);
			// Gate triggers are turned on half a second after the doors start opening; a missing
			// collider is skipped.
			if (gate_way_1 != null)
			{
				gate_way_1.enabled = true;
			}
			if (gate_way_2 != null)
			{
				gate_way_2.enabled = true;
			}
			// Cheat checking starts only if a CheatChecker instance exists.
			if (CheatChecker.Instance)
			{
				CheatChecker.Instance.StartCheatCheck();
			}
			yield break;
		}

		/// <summary>
		/// Calls begin() once, on the first frame a local hero exists; isBegin stops it from
		/// repeating.
		/// </summary>
		private void Update()
		{
			if (!isBegin && ddSystem.IsHadLocalHero())
			{
				isBegin = true;
				begin();
			}
		}

		/// <summary>
		/// Room 1 gates always open. Room 2 gates open in online play, or in story play when the
		/// first hero's PlayerIndex is 1 or more. Any animator left unassigned is skipped.
		/// </summary>
		private void OpenDoor()
		{
			if (room1_gate != null)
			{
				room1_gate.Play("open", 0, 0f);
			}
			if (room1_gate_exit != null)
			{
				room1_gate_exit.Play("open", 0, 0f);
			}
			bool flag = false;
			if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
			{
				flag = true;
			}
			if (GameSettingMgr.singleton.gameType == GameType.STORY && ddSystem.heros[0] != null && ddSystem.heros[0].PlayerIndex >= 1)
			{
				flag = true;
			}
			if (flag)
			{
				if (room2_gate != null)
				{
					room2_gate.Play("open", 0, 0f);
				}
				if (room2_gate_exit != null)
				{
					room2_gate_exit.Play("open", 0, 0f);
				}
			}
		}

		/// <summary>
		/// Snaps the camera to the local hero and sets its limits: a floor at y -24 and a
		/// horizontal range of ±1000.
		/// </summary>
		private void begin()
		{
			Vector3 position = ddSystem.GetLocalPlayer().transform.position;
			position.z = -30f;
			Camera.main.transform.position = position;
			CameraCtrl component = Camera.main.GetComponent<CameraCtrl>();
			cam_ctrl = component;
			cam_ctrl.cam_min_y = -24f;
			cam_ctrl.cam_min_x = -1000f;
			cam_ctrl.cam_max_x = 1000f;
		}

		private IEnumerator setHeroDown()
		{
			yield return new WaitForSeconds(0.5f);
			using (List<Hero>.Enumerator enumerator = ddSystem.heros.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.GetComponent<Animator>().Play("fellDown", 0, 0.25f);
				}
			}
			yield return new WaitForSeconds(1.5f);
			Debug.LogWarning("setHeroDown");
			using (List<Hero>.Enumerator enumerator = ddSystem.heros.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Hero hero = enumerator.Current;
					hero.GetComponent<HeroAnim>().SetIntParament("isDead", 1);
				}
			}
			yield break;
		}

		/// <summary>
		/// Moves heroes out through a gate. hero_id is matched against photon view ids and against
		/// the local hero's NetId.
		/// </summary>
		public void TranslateToHall(int room_index, int hero_id)
		{
			base.StartCoroutine(setupToHall(room_index, hero_id));
		}

		private IEnumerator setupToHall(int room_index, int hero_id)
		{
			// In story and local play every hero moves together, always through room 1's exit,
			// whatever room_index is. The camera pans up, and after half a second the heroes are
			// placed one unit below the exit. The camera is then dropped 15 units below the exit
			// and pans up again.
			if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
			{
				ddSystem.inputCtrl.IgnoreInput(true);
				Camera.main.GetComponent<CameraCtrl>().beginCamAct(DIR.UP, 100f, 0.5f);
				foreach (Hero hero in ddSystem.heros)
				{
					hero.ResetSyncPosUsingLerpTimer = 1f;
				}
				yield return new WaitForSeconds(0.5f);
				foreach (Hero hero in ddSystem.heros)
				{
					hero.toNextStage();
					hero.setToNextStageParam(1f, new Vector3(0f, 2f, 0f), true);
					Vector3 position = room1_gate_exit.transform.position;
					position.y -= 1f;
					hero.transform.position = position;
				}
				Vector3 position2 = Camera.main.transform.position;
				position2.x = room1_gate_exit.transform.position.x;
				position2.y = room1_gate_exit.transform.position.y - 15f;
				Camera.main.transform.position = position2;
				Camera.main.GetComponent<CameraCtrl>().beginCamAct(DIR.UP, 100f, 0.135f);
				yield return new WaitForSeconds(1f);
				UIMgr.Instance.stageName.UpdateStageName(UITextCtrl.Instance.prison_str[GameSettingMgr.singleton.language]);
			}
			else
			{
				// Online, every client marks the triggering hero for lerped position sync, but
				// only the client whose local hero has that id moves the hero and the camera.
				PhotonView photonView = PhotonView.Find(hero_id);
				if (photonView != null)
				{
					photonView.GetComponent<Hero>().ResetSyncPosUsingLerpTimer = 1f;
				}
				Hero hero2 = ddSystem.GetLocalPlayer();
				if (hero2.NetId == hero_id)
				{
					ddSystem.inputCtrl.IgnoreInput(true);
					Camera.main.GetComponent<CameraCtrl>().beginCamAct(DIR.UP, 100f, 0.5f);
					hero2.ResetSyncPosUsingLerpTimer = 1f;
					yield return new WaitForSeconds(0.5f);
					// A room_index of 1 or 2 picks the exit; any other value pans the camera
					// without moving the hero.
					if (room_index == 1)
					{
						hero2.toNextStage();
						hero2.setToNextStageParam(1f, new Vector3(0f, 2f, 0f), true);
						Vector3 position3 = room1_gate_exit.transform.position;
						position3.y -= 1f;
						hero2.transform.position = position3;
						Vector3 position4 = Camera.main.transform.position;
						position4.x = room1_gate_exit.transform.position.x;
						position4.y = room1_gate_exit.transform.position.y - 15f;
						Camera.main.transform.position = position4;
					}
					else if (room_index == 2)
					{
						hero2.toNextStage();
						hero2.setToNextStageParam(1f, new Vector3(0f, 2f, 0f), true);
						Vector3 position5 = room2_gate_exit.transform.position;
						position5.y -= 1f;
						hero2.transform.position = position5;
						Vector3 position6 = Camera.main.transform.position;
						position6.x = room2_gate_exit.transform.position.x;
						position6.y = room2_gate_exit.transform.position.y - 15f;
						Camera.main.transform.position = position6;
					}
					Camera.main.GetComponent<CameraCtrl>().beginCamAct(DIR.UP, 100f, 0.135f);
					yield return new WaitForSeconds(1f);
					UIMgr.Instance.stageName.UpdateStageName(UITextCtrl.Instance.prison_str[GameSettingMgr.singleton.language]);
				}
			}
			yield break;
		}

		/// <summary>
		/// When the master client destroys this stage, its buffered RPCs are removed from the room.
		/// </summary>
		private void OnDestroy()
		{
			if (PhotonNetwork.connected && PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.RemoveRPCs(PhotonNetwork.masterClient);
			}
		}

		/// <summary>
		/// Door animators played by OpenDoor; any of them may be left unassigned.
		/// </summary>
		public Animator room1_gate;

		public Animator room1_gate_exit;

		public Animator room2_gate;

		public Animator room2_gate_exit;

		/// <summary>
		/// Trigger colliders that DelayRecoverInput enables after the doors open.
		/// </summary>
		public BoxCollider2D gate_way_1;

		public BoxCollider2D gate_way_2;

		private DDSystem ddSystem;

		private bool isBegin;

		private bool isHadReStartGame;

		private CameraCtrl cam_ctrl;
	}
}
