/*
 * Runs the end-of-match screen for PVP. GameOver stops the camera and starts ShowUITimer, which
 * drops the winner title, builds an inert UI copy of each hero with winner badges, grows the
 * badges and slides the button bar up; only then does it subscribe to input. Presses and pointer
 * events move m_index across two items. Continue sends an RPC to every client so each runs
 * ContiunesCallBack once, and Back covers the screen for the main menu. Both end in
 * DelayChangeScene, which mutes audio, keeps the stage object across loading and asks for the
 * scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using InControl;

namespace Solvenex
{
    public class UI_PVPGameOver : MonoBehaviour, Observer
    {
        #region Field

        /// <summary>
        /// Path sent in the Continue RPC so that clients can find this menu; its last part must
        /// equal the name Start gives the object.
        /// </summary>
        private const string obj_path = "UI_Root/Menu_Canvas/PVPGameOverMenu";

        // 菜单
        public List<GameObject> menuList;
        private int menu_count;
        private int m_index;
        /// <summary>
        /// Set by the first ContiunesCallBack so that later calls do nothing.
        /// </summary>
        private bool isHadContiunes;

        // 系统访问器
        private DDSystem ddSystem;

        // 胜利动画
        public Transform winner_text;
        public Transform player_parent;
        public Transform Winner_list;
        public Transform bottom;
        public Material material;

        public List<Image> winner_player_image_list;
        public List<Sprite> index_image_list;
        public GameObject ui_player_prefab;

        private Vector3 tar_pos = new Vector3();
        private Vector3 far_pos = new Vector3();

        // 是否可输入
        private bool isCanInput = true;

        #endregion Field

        #region UnityMessage
        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            menu_count = menuList.Count;
            // ResetMenu selects item 0 and writes the localized labels.
            ResetMenu();
            // 把名字还给自己
            transform.name = "PVPGameOverMenu";
        }

        #endregion UnityMessage

        #region PublicMethod
        #region InputObserver
        public void HandleInput(InputController.KeyType input)
        {
            // Contiunes and BackToMenu clear isCanInput, so presses after a choice are dropped
            // here.
            if (!isCanInput)
            {
                return;
            }

            switch (input)
            {
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    // Left wraps backward: with two items, index 0 goes to 1.
                    if (m_index == 0)
                    {
                        m_index = (menu_count - 1);
                    }
                    else
                    {
                        m_index = (m_index - 1) % menu_count;
                    }
                    ShowSelectItem();
                    break;

                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    // Right wraps forward: with two items, index 1 goes to 0.
                    m_index = (m_index + 1) % menu_count;
                    ShowSelectItem();
                    break;

                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ComfirmItem();
                    break;
            }
        }
        #endregion InputObserver

        #region MenuMethod
        void ResetMenu()
        {
            m_index = 0;
            ShowSelectItem();
            ChangeLanguage();
        }

        void ChangeLanguage()
        {
            TextMeshProUGUI text;
            #region continues
            // Each label sits on a parent of its item and is found through GetComponentInParent;
            // item 0 is Continue and item 1 is Back.
            text = menuList[0].GetComponentInParent<TextMeshProUGUI>();
            text.text = UITextCtrl.Instance.continues_str[GameSettingMgr.singleton.language];
            #endregion continues
            #region back_str
            text = menuList[1].GetComponentInParent<TextMeshProUGUI>();
            text.text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
            #endregion back_str
        }

        void ShowSelectItem()
        {
            for (int i = 0; i < menu_count; i++)
            {
                if (i == m_index)
                {
                    menuList[i].SetActive(true);
                }
                else
                {
                    menuList[i].SetActive(false);
                }
            }
        }

        void ComfirmItem()
        {
            // The input layer goes to IGNORE before either choice runs; in this class only
            // ShowUITimer sets it back to Listener.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            switch (m_index)
            {
                case 0:
                    Contiunes();
                    break;

                case 1:
                    BackToMenu();
                    break;
            }
        }

        // 继续游戏
        void Contiunes()
        {
            // 给继续按钮加一个锁，
            isCanInput = false;
            // 加一个rpc
            // 发送UI 界面路径， 要调用的是哪个方法
            // 这样其他客户端接收到RPC 以后就能根据界面路径去找到这个对象，然后调用指定方法
            UICallMethodEventMessage uiCallMenthodMsg = new UICallMethodEventMessage();
            uiCallMenthodMsg.receiver_name = obj_path;
            uiCallMenthodMsg.method_name = "ContiunesCallBack";
            // PhotonTargets.All includes the sending client, so this client also runs
            // ContiunesCallBack through the RPC rather than by a direct call.
            UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, uiCallMenthodMsg);
        }

        // 继续游戏的回调方法
        void ContiunesCallBack()
        {
            // Guards against running twice, for example when several clients press Continue and
            // each RPC reaches every client.
            if (isHadContiunes)
            {
                return;
            }
            isHadContiunes = true;
            // Covers the screen and mutes effects, then starts the delayed change toward the next
            // PVP match.
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
            ddSystem.audioMgr.SetAllSoundEffectIsMute(true);
            StartCoroutine(DelayChangeScene(SceneChange.LoadScene.StartPVPMode));
        }

        // 延迟改变场景
        IEnumerator DelayChangeScene(SceneChange.LoadScene scene)
        {
            // Both the global listener volume and the effects are off during teardown, and both
            // are restored after the half-second wait.
            AudioListener.volume = 0;
            ddSystem.audioMgr.SetAllSoundEffectIsMute(true);

            // 苟住所有的动物实体, 不然在游戏加载场景的时候，可能会被flashing 摧毁组件
            DontDestroyOnLoad(GameObject.Find("stage"));

            // Stage list objects are destroyed while the screen is covered.
            ddSystem.stageCtrl.DestroyStageListObj();
            yield return new WaitForSeconds(0.5f);
            AudioListener.volume = 1;
            ddSystem.audioMgr.SetAllSoundEffectIsMute(false);
            // Only the master client asks for the next match; other clients wait to be moved with
            // it. Going back to the menu is each client's own.
            if (PhotonNetwork.isMasterClient || scene == SceneChange.LoadScene.MainMenu)
            {
                UIMgr.Instance.sceneChange.ChangeSceneOnServer(scene);
            }
        }

        // 返回菜单
        void BackToMenu()
        {
            isCanInput = false;
            // Covers and mutes like Continue but passes MainMenu, which DelayChangeScene requests
            // even on a client that is not the master.
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
            ddSystem.audioMgr.SetAllSoundEffectIsMute(true);
            StartCoroutine(DelayChangeScene(SceneChange.LoadScene.MainMenu));
        }
        #endregion MenuMethod

        #region InputObserver
        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData data = (InputListeningData)obEvent.obj;
                    HandleInput(data.input_key);
                    break;

                default:
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        /// <summary>
        /// Unsubscribing on destroy leaves the input subject with no reference to a destroyed menu.
        /// </summary>
        void OnDestroy()
        {
            ClearSelfFromSub();
        }
        #endregion InputObserver

        public void GameOver()
        {
            // Camera follow stops before the result animation starts.
            ddSystem.camCtrl.StopCamFollow();
            StartCoroutine(ShowUITimer());
        }

        /// <summary>
        /// 显示结算界面的动画，并且会显示获胜的玩家
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowUITimer()
        {
            // After a 0.5 s pause the game UI hides, and winner_text moves down at 400 units per
            // second until its y is at or below 360; the last frame can overshoot below 360.
            yield return new WaitForSeconds(0.5f);
            UIMgr.Instance.gameUI.Hide();
            Vector3 currentPos = winner_text.localPosition;
            float speed = 400f;
            while (true)
            {
                currentPos = winner_text.localPosition;
                currentPos.y -= speed * Time.deltaTime;
                winner_text.localPosition = currentPos;
                if (currentPos.y <= 360f)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            List<int> winner_index_list = new List<int>();
            Creature.TeamType winner_team = ddSystem.pvpMgr.GetWinnerTeam();
            // Winners' PlayerIndex values are collected in hero order, and a UI copy is built for
            // every hero, winner or not.
            foreach (var h in ddSystem.heros)
            {
                if (h.MyTeamType == winner_team)
                {
                    winner_index_list.Add(h.PlayerIndex);
                }

                // 拷贝玩家造型
                h.BroadcastMessage("RecoverAllSpriteRendererColor");
                // Two frames pass after the colour-reset broadcast before the copy is made.
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                GameObject player_copy = Instantiate(ui_player_prefab);
                // Network animator sync is removed from the copy before its appearance is rebuilt
                // from the hero's DNA.
                Destroy(player_copy.GetComponent<PhotonAnimatorView>());
                HumanAppearance player_copy_appearance = player_copy.GetComponent<HumanAppearance>();
                Animator player_copy_animator = player_copy.GetComponent<Animator>();
                player_copy_appearance.ResetAppearent(h.GetComponent<HumanAppearance>().DNA);
                player_copy.transform.SetParent(player_parent);
                player_copy.transform.localScale = new Vector3(100f, 100f, 1);
                player_copy_animator.CrossFade("idle", 0.1f);
                // Copies line up by player index 250 units apart under player_parent: index 2 sits
                // at x 500.
                player_copy.transform.localPosition = new Vector3(h.PlayerIndex * 250, 0, 0);

                // 给每个玩家添加光照材质
                GameObjectProcessor.ChangeObjectLayer(player_copy, "UI", "UI", material, 9);

                // 把所有逻辑代码全部删掉
                DeleteAllMono(player_copy.transform);
            }


            // 显示获胜玩家的时候，显示获胜玩家，而不显示所有玩家
            int winner_count = winner_index_list.Count;
            // i carries over into the second loop. With two winners, players 1 and 3, badge 0 gets
            // sprite 1, badge 1 gets sprite 3, and badges from 2 on are hidden.
            int i = 0;
            for (i = 0; i < winner_count; i++)
            {
                winner_player_image_list[i].sprite = index_image_list[winner_index_list[i]];
            }
            for (; i < winner_player_image_list.Count; i++)
            {
                winner_player_image_list[i].gameObject.SetActive(false);
            }

            // 如果只有一个获胜玩家，就显示到中间
            if (winner_count == 1)
            {
                // A lone winner badge is centred at x 0 and keeps its y.
                Vector3 local_pos = winner_player_image_list[0].transform.localPosition;
                local_pos.x = 0;
                winner_player_image_list[0].transform.localPosition = local_pos;
            }

            // 像第一个动画一样，排列从左到右去获胜者的位置去
            yield return new WaitForEndOfFrame();
            // Player copies shift left to x -370 and the badge row moves to its parent's origin
            // before the growth starts.
            player_parent.transform.localPosition = new Vector3(-370, 0, 0);
            Winner_list.transform.localPosition = Vector3.zero;
            foreach (var a in winner_player_image_list)
            {
                a.transform.localScale = new Vector3(0.5f, 0.5f);
            }

            // 设置玩家大小动画
            Vector3 currentScale = new Vector3(0.5f, 0.5f);
            // Every badge, hidden ones included, grows 5 units per second from 0.5; the loop stops
            // when the last badge in the list reaches 3, about half a second later.
            float scale_speed = 5f;
            while (true)
            {
                foreach (var a in winner_player_image_list)
                {
                    currentScale = a.transform.localScale;
                    currentScale.x += scale_speed * Time.deltaTime;
                    currentScale.y += scale_speed * Time.deltaTime;
                    a.transform.localScale = currentScale;
                }
                if (currentScale.x >= 3f)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            // 显示按钮界面
            currentPos = bottom.localPosition;
            // The button bar slides up at 400 units per second until its y reaches 0 or a little
            // above.
            speed = 400f;
            while (true)
            {
                currentPos = bottom.localPosition;
                currentPos.y += speed * Time.deltaTime;
                bottom.localPosition = currentPos;
                if (currentPos.y >= 0f)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            // 设置菜单和输入监听
            ddSystem.menuInputCtrl.SetMenuButtom();
            // Input opens only once every animation has ended: menu buttons are set, the layer
            // goes to Listener, and then this screen subscribes.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            InputListeningSub.GetInstance().addObserver(this);
        }

        /// <summary>
        /// Removes every MonoBehaviour on the object and, recursively, on all its children. Destroy
        /// takes effect at the end of the frame, and Animator is not a MonoBehaviour, so the copy
        /// keeps its idle animation with no game logic.
        /// </summary>
        void DeleteAllMono(Transform obj)
        {
            Component[] com_list = obj.GetComponents<MonoBehaviour>();
            foreach (var item in com_list)
            {
                Destroy(item);
            }
            foreach (Transform item in obj)
            {
                DeleteAllMono(item); // 递归删除
            }
        }

        #endregion PublicMethod

        #region EventCallBack
        /// <summary>
        /// Pointer hover selects without confirming.
        /// </summary>
        public void MenuOver(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            m_index = index;
            ShowSelectItem();
        }

        /// <summary>
        /// Pointer click selects and confirms in one step.
        /// </summary>
        public void MenuClick(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            m_index = index;
            ShowSelectItem();
            ComfirmItem();
        }
        #endregion EventCallBack
    }
}
