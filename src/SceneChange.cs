/*
 * Drives a full-screen transition overlay. Cover stores a LoadScene target. If the Animator is
 * already in "Base Layer.default", Cover calls LoadStage at once; otherwise it plays "cover".
 * LoadStage switches on the target to load a level through PhotonNetwork or SceneManager, often
 * after ending the game, destroying GameStage objects or restarting DDSystem. UnCover, Empty and
 * Default play the other animation states and reset the loading icon and the tip text kept in
 * tipsStr. A connected restart runs two coroutines side by side: one broadcasts a ready RPC once
 * no GameStage is left, which bumps a shared counter, and the other polls that counter against the
 * room's player count before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	[DoNotRenameAttribute]
	public class SceneChange : MonoBehaviour
	{		
		
		/// <summary>
		/// Each value picks one case in LoadStage. Null, the default argument of Cover, matches no
		/// case, so only the final CheckIsPlayingGame call runs for it.
		/// </summary>
		public enum LoadScene
		{
			StartStage,
			LoadDataOnLocal,
			LoadDataOnline,
			LoadProfile,
			MainMenu,
			GeniusUI,
			Tutor,
			Story_1,
			FirstRoundOver,
			StatisticsUI,
			GameLobby,
			InvitedGameRoom,            
			CG_End,
			OffLine,
			ReconnectScene,
			StartPVPMode,
			LoadPVPScene,
			LocalPVPStaticsUI,
			Null,
		}
		
		[NonSerialized]
		public string startStageName = "StartStage";
		[NonSerialized]
		public string mainMenuSceneName = "MainMenu";
		
		/// <summary>
		/// Sent as receiver_name of the ready RPC in CheckIsReadyStartStage, naming the object that
		/// OnEventReadyStartStageOneClient is addressed to.
		/// </summary>
		private string obj_path = "UI_Root/Forward_Canvas/SceneChangeAnim";
		
		/// <summary>
		/// Last text pushed to the tip label. OnCover re-applies it; UnCover and Empty clear it.
		/// </summary>
		[NonSerialized]
		public string tipsStr = string.Empty;

		#region 各种语言翻译
		#region private
		/// <summary>
		/// Localized tables copied once from UITextCtrl in InitTextStr. LoadStage indexes them by
		/// GameSettingMgr.singleton.language.
		/// </summary>
		private DictionaryOfGameLanguageAndString loadDataStr;
		private DictionaryOfGameLanguageAndString loadProfileStr;
		private DictionaryOfGameLanguageAndString firstRoundOverStr;
		private DictionaryOfGameLanguageAndString loadProfileErrorStr;
		#endregion
		#endregion

		TMPro.TextMeshProUGUI loadingTipsText;
		Animator animator;
		LoadScene loadScene;

		/// <summary>
		/// Set on the first InitTextStr call, so later calls return before copying the tables
		/// again.
		/// </summary>
		bool isInitTextStr;

		// Use this for initialization
		void Start()
		{
			animator = GetComponent<Animator>();
			if (loadingTipsText == null)
			{
				// The label is only fetched if nothing assigned it yet. Several public methods
				// repeat this lookup so they work even when called before Start.
				loadingTipsText = transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>();
			}
			// 初始化文本组件
			InitTextStr();
		}

		void InitTextStr()
		{
			if (isInitTextStr == true){
				return;
			}
			isInitTextStr = true;

			loadDataStr = UITextCtrl.Instance.record_load_str;
			loadProfileStr = UITextCtrl.Instance.profile_load_str;
			firstRoundOverStr = UITextCtrl.Instance.first_round_over_str;
			loadProfileErrorStr = UITextCtrl.Instance.load_profile_error_str;

		}


		IEnumerator Delay()
		{
			yield return new WaitForSeconds(1);
			UnCover();

		}

		/// <summary>
		/// The animator is fetched lazily here too, because other objects may call Cover before
		/// this component's Start has run.
		/// </summary>
		public void Cover(LoadScene load_scene = LoadScene.Null)
		{			
			if (animator == null){
				animator = GetComponent<Animator>();
			}
			Debug.LogWarning("SceneCover " + load_scene);	
			loadScene = load_scene;				
			// Moves the overlay to its parent's origin so it is on screen.
			// StoryMainMenuAnim.RpcChangeScene also does this before calling Cover.
			transform.localPosition = Vector3.zero;
			//什么时候会一进来场景就转场, 所以强制判断一下动画现在是什么状态
			if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.default"))
			{
				LoadStage();
			}
			else
			{
				// The loading icon stays on through the "cover" animation. LoadStage then runs
				// from that animation's end event.
				UIMgr.Instance.SetLoadingIcon(true);
				animator.Play("cover");
			}
		}

		/// <summary>
		/// Restarts "default" on layer 0 at normalized time 0, the state Cover checks for. A Cover
		/// that follows while the animator is still there calls LoadStage directly instead of
		/// animating again.
		/// </summary>
		public void Default()
		{
			if (animator == null){
				animator = GetComponent<Animator>();
			}
			UIMgr.Instance.SetLoadingIcon(true);
			animator.Play("default", 0, 0);
		}

		/// <summary>
		/// Resets to the "empty" state: icon off, tip text cleared, no scene target touched.
		/// </summary>
		public void Empty()
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			if (loadingTipsText == null)
			{
				loadingTipsText = transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>();
			}
			UIMgr.Instance.SetLoadingIcon(false);
			tipsStr = string.Empty;
			loadingTipsText.text = tipsStr;
			animator.Play("empty");
		}

		/// <summary>
		/// Pushes the stored tipsStr onto the label, so text assigned to tipsStr while covering
		/// becomes visible.
		/// </summary>
		[DoNotRenameAttribute]
		void OnCover()
		{
			if (loadingTipsText == null)
			{
				loadingTipsText = transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>();
			}
			loadingTipsText.text = tipsStr;
		}

		/// <summary>
		/// Colour goes back to white because SetTipsStr and the LoadStage cases may have tinted the
		/// label yellow.
		/// </summary>
		public void UnCover()
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			if (loadingTipsText == null)
			{
				loadingTipsText = transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>();
			}
			UIMgr.Instance.SetLoadingIcon(false);
			tipsStr = string.Empty;
			loadingTipsText.text = tipsStr;
			loadingTipsText.color = Color.white;
			animator.Play("change");
		}

		public void SetTipsStr(string str, Color c)
		{
			if (loadingTipsText == null) //保险写入
			{
				loadingTipsText = transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>();
			}
			// An empty string or a single space hides the label's GameObject, but the value is
			// still stored and assigned below. Any other text re-activates the label.
			if (str.Equals(string.Empty) || str.Equals(" ")){
				loadingTipsText.gameObject.SetActive(false);
			}
			else{
				loadingTipsText.gameObject.SetActive(true);
			}
			tipsStr = str;
			loadingTipsText.color = c;
			loadingTipsText.text = tipsStr;			
		}

		public void SetTipsStrAndDisappear(string str, Color c, float disAppearTime)
		{
			Debug.Log("SetTipsStrAndDisappear " + str);
			SetTipsStr(str, c);
			// Stopping by name cancels a still-pending DelayDisappear, so only the newest timer
			// clears the text. Starting by string is what lets the string-based StopCoroutine
			// match it.
			this.StopCoroutine("DelayDisappear");
			this.StartCoroutine("DelayDisappear", disAppearTime);
		}

		IEnumerator DelayDisappear(float disAppearTime)
		{
			// Realtime wait, so the delay is not stretched or frozen by Time.timeScale.
			yield return new WaitForSecondsRealtime(disAppearTime);
			SetTipsStr(string.Empty, Color.white);
		}
		// will be invoked on animation End
		[DoNotRenameAttribute]
		void LoadStage()
		{
			switch (loadScene)
			{
				// The game is ended and stages destroyed first. If Photon is connected or still
				// connecting, it is stopped and DalayBackToMainMenu waits for the disconnect
				// before loading. Otherwise the offline reset and the main menu load happen
				// immediately.
				case LoadScene.MainMenu:
					Debug.Log("MainMenu");
					MyTime.timeScale = 1;
					EndGameDeleteSystem();
					NetworkMgr.gameLobbyCtrl.LeaveLobby();
					Debug.LogWarning(PhotonNetwork.connected + " " + PhotonNetwork.connecting);
					Debug.LogWarning(PhotonNetwork.connectionState);
					if (PhotonNetwork.connected || PhotonNetwork.connecting == true)
					{						
						PunGameLobbyCtrl.StopPhoton();
						StartCoroutine(DalayBackToMainMenu());
					}
					else
					{
						NetworkMgr.gameLobbyCtrl.LeaveLobby();
						PunGameLobbyCtrl.OffLineReset();
						SceneManager.LoadScene(mainMenuSceneName);
					}
					UIMgr.Instance.SetLoadingIcon(true);
					break;
				case LoadScene.LoadDataOnLocal:
					Debug.Log("LoadData");
					tipsStr = loadDataStr[GameSettingMgr.singleton.language];
					loadingTipsText.text = tipsStr;					
					DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();					
					ddSystem.RestartGame(); //这里是重置了, 所以不一定要endgame
					// Actual loading waits for Photon to drop and an offline room to exist; see
					// DelayStartGameOnLocal.
					StartCoroutine(DelayStartGameOnLocal("LoadData"));
					UIMgr.Instance.SetLoadingIcon(true);
					break;
				case LoadScene.LoadDataOnline:
					tipsStr = loadDataStr[GameSettingMgr.singleton.language];
					loadingTipsText.text = tipsStr;
					DDSystem ddSystem2 = GameObject.Find("system").GetComponent<DDSystem>();
					ddSystem2.RestartGame(); //这里是重置了, 所以不一定要endgame
					// This case loads no level itself; it restarts the system and starts a data
					// sync.
					ddSystem2.gameDataMgr.SyncData();					
					UIMgr.Instance.SetLoadingIcon(true);
					break;
				case LoadScene.StartStage:
					SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
					// With Photon connected this goes through the multi-client ready handshake;
					// otherwise it loads directly.
					RestartGameDeleteSystem(startStageName);							
					break;
				case LoadScene.GeniusUI:
					PhotonNetwork.LoadLevel("GeniusUI");
					break;
				case LoadScene.Tutor:					
					PhotonNetwork.LoadLevel("chapter2_scene1_tutor");
					break;
				case LoadScene.Story_1:					
					PhotonNetwork.LoadLevel("chapter0_scene1_dukeSecretRoom");	
					break;
				case LoadScene.LoadProfile:
					tipsStr = loadProfileStr[GameSettingMgr.singleton.language];
					loadingTipsText.text = tipsStr;
					StartCoroutine(DelayStartGameOnLocal("LoadProfile"));
					break;
				case LoadScene.FirstRoundOver:					
					PhotonNetwork.LoadLevel("chapter3_scene1_imperialWar");	
					break;
				case LoadScene.StatisticsUI:					
					PhotonNetwork.LoadLevel("StatisticUI");
					break;
				case LoadScene.GameLobby:					
					SceneManager.LoadScene("GameLobby");
					break;
				case LoadScene.InvitedGameRoom:
					SceneManager.LoadScene("GameLobbyInvited");
					break;
				case LoadScene.CG_End:
					PhotonNetwork.LoadLevel("chapterFinal_thirdRound_cgEnd");
					break;
				case LoadScene.OffLine:
					StartCoroutine(DelayLoadOfflineScene());
					break;
				case LoadScene.ReconnectScene:
					tipsStr = UITextCtrl.Instance.reload_scene_str[GameSettingMgr.singleton.language];
					loadingTipsText.text = tipsStr;
					break;
				case LoadScene.StartPVPMode:
				SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
					DDSystem ddSystem3 = GameObject.Find("system").GetComponent<DDSystem>();
					ddSystem3.RestartGame(); //这里是重置了, 所以不一定要endgame
					// Same restart handshake as StartStage, but the scene loaded afterwards is
					// "LoadPVPScene".
					RestartGameDeleteSystem("LoadPVPScene");
					break;
				case LoadScene.LoadPVPScene:
				SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
					DDSystem ddSystem4 = GameObject.Find("system").GetComponent<DDSystem>();
					ddSystem4.RestartGame(); //这里是重置了, 所以不一定要endgame
					ddSystem4.pvpMgr.ChangeToNextMatchScene();
					break;
				case LoadScene.LocalPVPStaticsUI:
					// The current "stage" survives the level load, lifted 200 units up with its
					// sunlight off. Renaming it means later GameObject.Find("stage") lookups no
					// longer return it.
					GameObject stage = GameObject.Find("stage");
					if (stage != null){
						GameObject.DontDestroyOnLoad(stage);
						stage.transform.name = "stage_toDelete";
						stage.transform.position = new Vector3(0f, 200f, 0f);
						Transform sunLight = stage.transform.Find("sunlight");
						if (sunLight != null){
							sunLight.gameObject.SetActive(false);
						}
					}
					DDSystem ddSystem5 = GameObject.Find("system").GetComponent<DDSystem>();
					ddSystem5.stageCtrl.DestroyOldStageObj();
					PhotonNetwork.LoadLevel("LocalPVPStatisticUI");
					break;
			}

			// Runs after every case, including Null, with the target that was just handled.
			DDSystem.Instance.CheckIsPlayingGame(loadScene);
		}


		/// <summary>
		/// Stops Photon, then polls every 0.1 s until neither connected nor in a room. Only then
		/// does it enable offline mode and open a room named "LocalRoom" plus 0–9999, since
		/// Random.Range with ints excludes the upper bound. offlineMode is cleared first because in
		/// PUN offline mode reports itself as connected, which would keep the loop from ending.
		/// </summary>
		IEnumerator DelayStartGameOnLocal(string scene_name)
		{
			PunGameLobbyCtrl.StopPhoton();
			yield return new WaitForSeconds(0.1f);
			PhotonNetwork.offlineMode = false;
			while (PhotonNetwork.connected == true || PhotonNetwork.inRoom == true)
			{
				yield return new WaitForSeconds(0.1f);
			}
			PhotonNetwork.offlineMode = true;
			PhotonNetwork.CreateRoom("LocalRoom" + UnityEngine.Random.Range(0, 10000));
			PhotonNetwork.LoadLevel(scene_name);
		}

		public void LoadStartStage()
		{			
			PhotonNetwork.LoadLevel(startStageName);
		}

		/// <summary>
		/// Skips the cover animation and dispatches the given target immediately.
		/// </summary>
		public void ChangeSceneOnServer(LoadScene loadScene)
		{
			this.loadScene = loadScene;			
			LoadStage();
		}

		public void LoadMainMenu()
		{
			loadScene = LoadScene.MainMenu;
			LoadStage();
		}

		/// <summary>
		/// Shows the reconnecting tip and ends the game, then waits one second before the offline
		/// reset and the load of "OffLineScene".
		/// </summary>
		IEnumerator DelayLoadOfflineScene()
		{
			SetTipsStr(UITextCtrl.Instance.reconnecting_str[GameSettingMgr.singleton.language], Color.yellow);
			EndGameDeleteSystem();
			yield return new WaitForSeconds(1);
			PunGameLobbyCtrl.OffLineReset();
			SceneManager.LoadScene("OffLineScene");
		}

		/// <summary>
		/// After 0.1 s, the timer loses 0.1 per pass and the loop exits once it reaches 0 or Photon
		/// reports disconnected. That caps the wait at about five seconds. Stages are destroyed
		/// again here because some may have appeared during the wait.
		/// </summary>
		IEnumerator DalayBackToMainMenu()
		{
			yield return new WaitForSeconds(0.1f);
			float timer = 5;
			while (true)
			{
				timer -= 0.1f;
				if (timer <= 0)
				{
					break;
				}
				if (PhotonNetwork.connected == false)
				{
					break;
				}
				yield return new WaitForSeconds(0.1f);
			}

			GameStage[] temp_stage_list = GameObject.FindObjectsOfType<GameStage>();

			foreach (GameStage temp in temp_stage_list)
			{
				if (temp != null)
				{
					GameObject.Destroy(temp.gameObject);
				}
			}
			PunGameLobbyCtrl.OffLineReset();
			SceneManager.LoadScene(mainMenuSceneName);
			NetworkMgr.gameLobbyCtrl.LeaveLobby();
			
		}

		/// <summary>
		/// Needs an object named "system" carrying DDSystem. Ends the game and destroys every
		/// GameStage GameObject found.
		/// </summary>
		void EndGameDeleteSystem()
		{
			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			ddSystem.EndGame();
			GameStage[] temp_stage_list = GameObject.FindObjectsOfType<GameStage>();

			foreach (GameStage temp in temp_stage_list)
			{
				if (temp != null)
				{
					GameObject.Destroy(temp.gameObject);
				}
			}
		}

		/// <summary>
		/// When connected, both coroutines run concurrently: one announces readiness, the other
		/// waits for everyone's announcements. When not connected, local multiplayer first gets an
		/// offline room so PhotonNetwork.LoadLevel has one.
		/// </summary>
		void RestartGameDeleteSystem(string scene_name)
		{
			if (PhotonNetwork.connected)
			{
				StartCoroutine(CheckIsReadyStartStage());
				StartCoroutine(ChangeToStartStageProcess(scene_name));
			}
			else
			{
				if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
				{
					PhotonNetwork.offlineMode = true;
					PhotonNetwork.CreateRoom("LocalRoom" + UnityEngine.Random.Range(0, 10000));
				}
				PhotonNetwork.LoadLevel(scene_name);
			}
		}


		/// <summary>
		/// Polls every 0.1 s until no GameStage exists, waits one more tick, then tells all
		/// clients, itself included, that this client is ready. SendOutgoingCommands flushes the
		/// RPC right away rather than at the next send cycle.
		/// </summary>
		IEnumerator CheckIsReadyStartStage()
		{
			while (true)
			{
				GameStage temp_stage = GameObject.FindObjectOfType<GameStage>();
				if (temp_stage == null)
				{
					break;
				}
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(0.1f);
			//删除在线后，通知其他人需要删除时
			UICallMethodEventMessage msg = new UICallMethodEventMessage();
			msg.method_name = "OnEventReadyStartStageOneClient";
			msg.receiver_name = obj_path;
			UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, msg);
			PhotonNetwork.SendOutgoingCommands();
		}

		/// <summary>
		/// Exits the wait on any of three conditions: a local multiplayer game with one ready
		/// report, ready reports reaching the room's PlayerCount, or more than 10 s of waiting. For
		/// example, three players proceed as soon as the counter reaches 3.
		/// </summary>
		IEnumerator ChangeToStartStageProcess(string scene_name)
		{
			float insurance_timer = 0;
			while (true)
			{
				if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer && isReadyStartStage_clients_num == 1)
				{
					break;
				}
				if (isReadyStartStage_clients_num >= PhotonNetwork.room.PlayerCount)
				{
					break;					
				}
				yield return new WaitForSeconds(0.1f);
				insurance_timer += 0.1f;
				if (insurance_timer > 10){
					break;
				}
			}
			// Cleared before loading so the next restart counts from zero.
			isReadyStartStage_clients_num = 0;
			if (PhotonNetwork.isMasterClient == true)
			{
				// Only the master client destroys the networked objects before each client loads
				// the scene.
				PhotonNetwork.DestroyAll();
			}			
			PhotonNetwork.LoadLevel(scene_name);
		}

		int isReadyStartStage_clients_num = 0;

		/// <summary>
		/// Incremented once per ready RPC received, one per reporting client.
		/// </summary>
		void OnEventReadyStartStageOneClient()
		{
			isReadyStartStage_clients_num++;
			Debug.LogWarning("OnEventReadyStartStageOneClient " + isReadyStartStage_clients_num);
		}		

		[DoNotRenameAttribute]
		void DestorySelf()
		{
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Clears the observers registered on each listed subject singleton.
		/// </summary>
		private void cleanSubject()
		{
			BeforeStageChangeSub.getInstance().clearObserver();
			BossKilledSub.GetInstance().clearObserver();
			CharacterAttackSub.GetInstance().clearObserver();
			CharacterBeAttackedAfterSub.GetInstance().clearObserver();
			CharacterBeAttackedSub.GetInstance().clearObserver();
			CharacterDeadSub.GetInstance().clearObserver();
			CharacterDoActionEndSub.GetInstance().clearObserver();
			EffectiveStageChangeSub.GetInstance().clearObserver();
			EnemyKilledSub.getSingleton().clearObserver();
			GameRoundUpSub.GetInstance().clearObserver();
			InputListeningSub.GetInstance().clearObserver();
			PassivePropsTriggerSub.GetInstance().clearObserver();
			PickUpMoneySub.GetInstance().clearObserver();		
			StageChangedSub.getSingleton().clearObserver();
		}
	}
}
