/*
 * Shows the end-of-level results screen and turns its actions into scene changes on every client.
 * Show fills up to four PersonalStatisticsUI panels from StatisticsData and lays them out by
 * player count. After one second it subscribes to InputListeningSub, so the PickUp key or a mouse
 * click can restart. Restart, return to main menu and round-over actions go out as
 * RpcUICallMethodEvent messages naming obj_path and a method. Each client's matching private
 * callback then calls sceneChange.Cover. SendStaticsData has the master client send every player's
 * figures the same way to GetStaticsData.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{

	// 关卡结算界面
	public class StatisticsUI : MonoBehaviour, Observer {
		private DDSystem ddSystem;
		private UIMgr uiMgr;

		private Vector3 tar_pos = Vector3.zero;
		private Vector3 far_pos = new Vector3(10000, 10000, 0);

		public System.Collections.Generic.List<PersonalStatisticsUI> personal_data_list;

		public Transform continues_btn;

		// Set once the delayed restart input has opened; cleared when a restart is sent.
		private bool input_opened = false;

		/// <summary>
		/// Receiver name placed in every UI RPC message this class sends.
		/// </summary>
		const string obj_path = "UI_Root/StatisticsUI";

		void Start() {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
		}

		// 显示
		public void Show()  {
			// Show may run before Start, so the lookups are repeated here when still missing.
			if (null == ddSystem) ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			if (null == uiMgr) uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();

			transform.localPosition = tar_pos;

			bool isHellGameMode = GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare;

			int total_count = StatisticsData.Instance.DataCount;
			int current_count = 0;
			// 设置统计数据
			foreach (StatisticsData.PersonalStatisticsData data in StatisticsData.Instance.statisticsData_dict.Values) {
				personal_data_list[current_count++].SetPersonalData(data);
			}
			// 设置UI
			if (total_count == 1) {
				// Layouts are centred on x = 0 at height 50. Two players sit at ±300, three at
				// -500, 0 and 500, and four at ±240 and ±720.
				personal_data_list[0].Show(new Vector3(0, 50, 0), isHellGameMode);
			}
			else if (total_count == 2) {
				personal_data_list[0].Show(new Vector3(-300, 50, 0), isHellGameMode);
				personal_data_list[1].Show(new Vector3(300, 50, 0), isHellGameMode);
			}
			else if (total_count == 3) {
				personal_data_list[0].Show(new Vector3(-500, 50, 0), isHellGameMode);
				personal_data_list[1].Show(new Vector3(0, 50, 0), isHellGameMode);
				personal_data_list[2].Show(new Vector3(500, 50, 0), isHellGameMode);
			}
			else if (total_count >= 4) {
				personal_data_list[0].Show(new Vector3(-720, 50, 0), isHellGameMode);
				personal_data_list[1].Show(new Vector3(-240, 50, 0), isHellGameMode);
				personal_data_list[2].Show(new Vector3(240, 50, 0), isHellGameMode);
				personal_data_list[3].Show(new Vector3(720, 50, 0), isHellGameMode);
			}
			// Unused panels up to the fourth are hidden; with no data, all four are hidden.
			for (int i = total_count; i < 4; ++i) {
				personal_data_list[i].Hide();
			}

			// 设置按键提示
			if (GameSettingMgr.singleton.isUseJoystick) {
				// The continue hint shows the PickUp binding for the device chosen in the
				// settings.
				continues_btn.GetComponentInChildren<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetMenuJoystickInfo(InputController.KeyType.PickUp));
			}
			else {
				continues_btn.GetComponentInChildren<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetMenuKeyInfo(InputController.KeyType.PickUp));
			}

			// Input only opens a second later, so presses during the first second never reach
			// HandleInput.
			StartCoroutine(DelaySetControll());
		}
		IEnumerator DelaySetControll() {
			yield return new WaitForSeconds(1.0f);
			// 设置操作
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
			InputListeningSub.GetInstance().addObserver(this);
			input_opened = true;
		}

		// 隐藏
		public void Hide()  {
			transform.localPosition = far_pos;
		}

        // 发送统计数据
        public void SendStaticsData() {
            // Only the master client sends. Each player's entry becomes one RPC carrying its index
            // and all of its figures as a single string.
            if (!PhotonNetwork.isMasterClient) return;

            foreach (StatisticsData.PersonalStatisticsData data in StatisticsData.Instance.statisticsData_dict.Values) {
                UICallMethodEventMessage mes = new UICallMethodEventMessage();
                mes.receiver_name = obj_path;
                mes.method_name = "GetStaticsData";
                mes.int_para = data.index;
                mes.string_para = data.GetAllDataAsString();
                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, mes);
            }
        }
        private void GetStaticsData(UICallMethodEventMessage evnt) {
            int index = evnt.int_para;
            // Indexes beyond the panel list are dropped.
            if (index < personal_data_list.Count) {
                personal_data_list[index].SetData(evnt.string_para);
            }
        }

		// UI的input处理
		public void onNotify(ObEvent obEvent) {
			ObEventType type = obEvent.type;
			// Only button-press events are handled; others are ignored.
			if (type == ObEventType.ButtomWasPressed) {
				InputListeningData data = obEvent.obj as InputListeningData;
				HandleInput(data.input_key);
			}
		}
		void OnDestroy() {
			// The observer is removed here as well as after a restart.
			ClearSelfFromSub();
		}
		public void ClearSelfFromSub() {
			InputListeningSub.GetInstance().removeObserver(this);
		}
		private void HandleInput(InputController.KeyType input) {
			switch (input)	{
			case InputController.KeyType.PickUp:  
				// Input is blocked and the flag cleared before the restart RPC goes out, and the
				// observer is removed after it. A repeat press or click therefore does not send a
				// second restart.
				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
				input_opened = false;
				ReStartGame();
				InputListeningSub.GetInstance().removeObserver(this);
				
				break;
			default:
				break;
			}
		}
		// 鼠标点击
		public void MouseClick() {
			Debug.Log("MouseClick");
			// A click is ignored before the delayed input opens, and once a restart is in progress,
			// because HandleInput set the layer to IGNORE.
			if (input_opened && ddSystem.inputCtrl.inputLayer != InputController.InputLayer.IGNORE) {
				HandleInput(InputController.KeyType.PickUp);
			}
		}

		private void ReStartGame() {
			Debug.Log("ReStartGame");
			// The RPC reaches every client, including the sender, and each runs
			// ReStartGameCallBack.
			UICallMethodEventMessage mes = new UICallMethodEventMessage();
			mes.method_name = "ReStartGameCallBack";
			mes.receiver_name = obj_path;
			UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, mes);
		}
		private void ReStartGameCallBack() {
			uiMgr.sceneChange.Cover(SceneChange.LoadScene.GeniusUI);
		}

		public void BackToMainMenu() {
			Debug.Log("BackToMainMenu");
			
			// 回主界面
			uiMgr.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
			
			// The sender covers to the main menu right away and again when its own RPC arrives,
			// since PhotonTargets.All includes it.
			UICallMethodEventMessage mes = new UICallMethodEventMessage();
			mes.method_name = "BackToMainMenuCallBack";
			mes.receiver_name = obj_path;
			UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, mes);
			
			Hide();
		}
		private void BackToMainMenuCallBack() {
			// 回主界面
			uiMgr.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
			Hide();
		}

		public void ToFirstRoundOver() {
			Debug.Log("ToFirstRoundOver");
			
			// 提前加载关卡1的游戏场景，在进行切换场景
			uiMgr.sceneChange.Cover(SceneChange.LoadScene.Null);
			
			UICallMethodEventMessage mes = new UICallMethodEventMessage();
			mes.method_name = "ToFirstRoundOverCallBack";
			mes.receiver_name = obj_path;
			UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, mes);
			
			Hide();
		}
		private void ToFirstRoundOverCallBack() {
			// Only the master client loads the FirstRoundOver scene; every other client covers
			// with the Null target.
			if (PhotonNetwork.isMasterClient) {
				uiMgr.sceneChange.Cover(SceneChange.LoadScene.FirstRoundOver);
			}
			else {
				uiMgr.sceneChange.Cover(SceneChange.LoadScene.Null);
			}
			Hide();
		}
	}
	
} // Solvenex
