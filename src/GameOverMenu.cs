/*
 * Detects the end of a PVE run and runs the game-over sequence. Each frame, Update adds elapsed
 * time to the statistics total. Once every hero has been born and is dead and allowed to end the
 * game, it sets isGameOver both locally and on GameSettingMgr and calls GameOver. GameOver saves
 * the profile, places the menu off screen, labels its entries with the current pickup key and
 * starts DelayOver, which blocks input, blurs the camera, hides the in-game UI and plays the
 * game-over animation. Confirming the entry sends an RPC to all clients, so each one covers the
 * screen and loads the statistics scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
	public class GameOverMenu : MonoBehaviour
	{
		/// <summary>
		/// Menu entries. Each needs an Image and a child KeySpriteUI, which GameOver resizes and
		/// relabels.
		/// </summary>
		public List<GameObject> menuList;

		[System.NonSerialized]
		public bool isGameOver;

		/// <summary>
		/// Selected entry. Only 0 has an action in ComfirmItem, and MouseClick overwrites it with
		/// the clicked index.
		/// </summary>
		private int m_index;
		/// <summary>
		/// Cached from menuList.Count in Start, so the show/hide loops skip entries added to the
		/// list later.
		/// </summary>
		private int menu_count;

		/// <summary>
		/// Resting position where the slide-in stops. farPos is the hidden position used by
		/// GameOver and Hide.
		/// </summary>
		private Vector3 tarPos = new Vector3 (0f, -100f, 0f);
		private Vector3 farPos = new Vector3 (0f, -744f, 0f);
		/// <summary>
		/// Slide speed in local units per second. The 644 units from farPos to tarPos take about
		/// 1.7 seconds.
		/// </summary>
		private float moveSpeed = 380;

		private DDSystem ddSystem;

		/// <summary>
		/// Hierarchy path sent as the RPC receiver name, so the message reaches this object on each
		/// client.
		/// </summary>
		private const string obj_path = "UI_Root/Menu_Canvas/GameOverMenu";

		void Start ()
		{
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();

			menu_count = menuList.Count;
			// Deactivates every entry, so nothing is visible until GameOver activates them.
			ResetMenu ();
			isGameOver = false;
			GameSettingMgr.singleton.isGameOver = false;
		}

		/// <summary>
		/// True when every hero in ddSystem.heros has been born. Also true for an empty list.
		/// </summary>
		bool IsAllHadBorn()
        {
			foreach (var hero in ddSystem.heros)
            {
				if (!hero.isBorn)
				{
					return false;
				}
            }
			return true;
		}

		/// <summary>
		/// Lets ShowStatisticsUICallBack start the scene change only once, even if it receives the
		/// RPC again.
		/// </summary>
		private bool isHadShowStatistics;
			
		private void Update()
        {
			if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
				// The frame is skipped until the hero list is non-empty and its count equals
				// player_num, so the timer and death check start only once every player has a
				// hero.
				if (ddSystem.heros.Count <= 0)
                {
					return;
				}
				if (ddSystem.heros.Count != GameSettingMgr.singleton.player_num) {
					return;
				}

				// After game over the timer stops and the check is not repeated.
				if (isGameOver) {
					return;
				}
				StatisticsData.Instance.total_time += Time.deltaTime;
				// Stays true only if each hero is born, dead and flagged isCanGameOver. The first
				// unborn, living or unflagged hero ends the scan.
				bool isAllDie = true;
				foreach (var hero in ddSystem.heros)
				{
					if (hero.isBorn)
					{
						if (!hero.IsDie || !hero.isCanGameOver)
						{
							isAllDie = false;
							break;
						}
					}
					else
					{
						isAllDie = false;
						break;
					}
				}
				if (isAllDie)
                {
					isGameOver = true;
					GameSettingMgr.singleton.isGameOver = true;
					GameOver();
				}
			}
        }

		public void GameOver ()
        {
			ddSystem.profileMgr.SaveProfile(false);
			ddSystem.gameDataMgr.ReadSoulFromBagSystem();

            // Starts hidden at farPos, so ShowMenuByAnim can slide the menu up to tarPos.
            this.transform.localPosition = farPos;

			ShowSelectItem ();

			// Sets each entry's prompt icon for the PickUp key, which HandleInput treats as
			// confirm. The joystick or keyboard glyph is chosen from the active input setting.
			for (int i = 0; i < menu_count; i++)
            {
				menuList[i].GetComponent<Image>().SetNativeSize();
				if (GameSettingMgr.singleton.isUseJoystick)
                {
					menuList[i].GetComponentInChildren<KeySpriteUI> ().SetInfo (ddSystem.inputMapping.GetMenuJoystickInfo (InputController.KeyType.PickUp));
				}
                else
                {
					menuList[i].GetComponentInChildren<KeySpriteUI> ().SetInfo (ddSystem.inputMapping.GetMenuKeyInfo (InputController.KeyType.PickUp));
				}
			}

            ddSystem.audioMgr.StopBkgMusic();

            // The rest runs on a coroutine, so GameOver returns at once.
            StartCoroutine(DelayOver());
        }

		IEnumerator DelayOver()
        {
            // Input stays ignored through the delay. ShowAnim switches it to OverMenu once the
            // menu arrives.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            yield return new WaitForSeconds(1.0f);
            // After one second, blurs the scene and hides every gameplay overlay. The game-over
            // animation follows two seconds later.
            Camera.main.BroadcastMessage("blurCamera", true);
            UIMgr.Instance.bossUICtrl.gameObject.SetActive(false);
            UIMgr.Instance.gameUI.Hide();

            UIMgr.Instance.bloodEdg.Hide();

            UIMgr.Instance.pauseMenu.HideMenu();

            UIMgr.Instance.tipBoxMgr.HideAll();

            yield return new WaitForSeconds(2.0f);

            UIMgr.Instance.gameOverAnim.gameObject.SetActive(true);
            UIMgr.Instance.gameOverAnim.Show();

            ddSystem.menuInputCtrl.SetMenuButtom();

            // Moves every hero under the system object's transform.
            foreach (var hero in ddSystem.heros)
            {
                hero.transform.parent = ddSystem.transform;
            }

            CheatChecker.Instance.StopCheatCheck();

        }

        /// <summary>
        /// Only PickUp has an effect: it plays the click sound and confirms the selected entry.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
			switch (input)
			{
				case InputController.KeyType.PickUp:
					ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());

					ComfirmItem();
					break;
			}

		}

		private void ResetMenu()
        {
			m_index = 0;
            HideAll();

        }

		private void ShowSelectItem()
        {
			for (int i = 0; i < menu_count; i++)
            {
				menuList[i].SetActive(true);
			}
        }

		private void HideAll()
        {
			for (int i=0; i<menu_count; i++)
            {
				menuList[i].SetActive(false);
			}
        }

		
        private void ComfirmItem()
        {
			// Setting IGNORE first makes MouseClick reject further clicks while the confirm is
			// handled.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
			int index = m_index;
			switch (index)
			{
				case 0:
					ShowStatisticsUI();
					break;
			}

		}

		public void ShowStatisticsUI()
        {
			// Sends an RPC to PhotonTargets.All instead of a direct call, so every client, this
			// one included, runs ShowStatisticsUICallBack on the object at obj_path.
			UICallMethodEventMessage message = new UICallMethodEventMessage();
			message.receiver_name = obj_path;
			message.method_name = "ShowStatisticsUICallBack";
			UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, new object[] { message });
		}

		private void ShowStatisticsUICallBack(UICallMethodEventMessage evet)
        {
			if (isHadShowStatistics)
            {
				return;
            }
			isHadShowStatistics = true;
			UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
			UIMgr.Instance.gameOverAnim.Hide();

			StartCoroutine(DelayChangeToStatisticsScene());
		}

		IEnumerator DelayChangeToStatisticsScene()
        {
			// Audio is muted for half a second while manual data is saved and the stage list
			// destroyed. The stage object is kept across the load. Volume is then restored and the
			// server-side change to StatisticsUI is requested.
			yield return new WaitForSeconds(0.5f);

			ddSystem.manualDataMgr.SaveData();

			AudioListener.volume = 0;
			ddSystem.audioMgr.SetAllSoundEffectIsMute(true);

			DontDestroyOnLoad(GameObject.Find("stage"));
			ddSystem.stageCtrl.DestroyStageListObj();

			yield return new WaitForSeconds(0.5f);
			AudioListener.volume = 1;
			ddSystem.audioMgr.SetAllSoundEffectIsMute(false);
			UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.StatisticsUI);

		}

		public void ShowMenuByAnim()
        {
            StartCoroutine(ShowAnim(tarPos, true));
        }

        public void MouseClick(int index)
        {
            // Mouse clicks count only while the menu owns input (OverMenu).
            if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.OverMenu)
            {
                m_index = index;
                ComfirmItem();
            }
        }
        
        public void Hide()
        {
            this.transform.localPosition = farPos;
        }

		/// <summary>
		/// Moves the menu along y at moveSpeed per second until it reaches or passes endPos.
		/// Direction comes from the start point: from -744 toward -100 the speed is +380. The last
		/// frame can overshoot because the position is not clamped.
		/// </summary>
		IEnumerator ShowAnim(Vector3 endPos,bool isShow)
		{
			Vector3 currentPos = this.transform.localPosition;

			float speed = moveSpeed;
			if (currentPos.y>endPos.y)
            {
				speed = -moveSpeed;
            }

			while (true)
			{
				currentPos = this.transform.localPosition;
				currentPos.y += speed * Time.deltaTime;
				this.transform.localPosition = currentPos;

				if (isShow)
				{
					if (currentPos.y >= endPos.y)
					{
						// When showing, arrival enables menu input and saves game data. A failed
						// save is logged instead of stopping the coroutine.
						ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;
						try
						{
							ddSystem.gameDataMgr.SaveData();
						}
						catch (System.Exception ex)
						{
							Debug.LogError(ex);
						}
						break;
					}
				}
				else
				{
					if (currentPos.y <= endPos.y)
					{
						break;
					}
				}

				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds(1);
			// One second after the loop ends, input still left at IGNORE is handed to the menu.
			if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.IGNORE)
			{

				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;
			}


		}
	}
}
