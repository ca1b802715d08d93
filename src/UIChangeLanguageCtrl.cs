/*
 * Reacts to language changes by instantiating a UI prefab for the newly selected language and
 * restoring the menu state the player was in. It registers with GameLanguageChangeSub in Start and
 * unregisters in OnDestroy, and onNotify acts only on GameLanguageChange events. In the main menu
 * it reopens settings over a fresh main menu. In any other scene except Loading, it rebuilds the
 * pause and settings screens and then, over several frames, repopulates hero status, portraits and
 * bags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Solvenex{
    public class UIChangeLanguageCtrl : MonoBehaviour,Observer
    {
        /// <summary>
        /// Both lists are indexed by the language enum value, so each needs one prefab per
        /// language, in enum order.
        /// </summary>
        public List<GameObject> ui_mainMenu_list;//主菜单UI预制体列表
        public List<GameObject> ui_inGame_list;//游戏中UI预制体列表

        void Start () {
            GameLanguageChangeSub.GetInstance().addObserver(this);
        }
        /// <summary>
        /// 生成游戏中的UI.
        /// </summary>
        public void SpawnUIInGameObj(){
            GameObject obj = Instantiate(ui_inGame_list[(int)GameSettingMgr.singleton.language]);
            UIMgr.Instance.sceneChange.Empty();
        }

        /// <summary>
        /// 生成主菜单中的UI.
        /// </summary>
        public void SpawnUIMainMenuObj(){
            GameObject obj = Instantiate(ui_mainMenu_list[(int)GameSettingMgr.singleton.language]);
            UIMgr.Instance.sceneChange.Empty();
        }

        /// <summary>
        /// 切换语言.
        /// </summary>
        private void ChangeLanguage(){
            string nowScene = SceneManager.GetActiveScene().name;

            // Scene names are compared exactly, so a scene named Loading matches neither branch
            // and nothing is rebuilt.
            if (nowScene.Equals("MainMenu")) {

                GameObject obj = Instantiate(ui_mainMenu_list[(int)GameSettingMgr.singleton.language]);
                UIMgr uiMgr = obj.GetComponent<UIMgr>();
                uiMgr.sceneChange.Empty();
                uiMgr.mainMenu.ReInit();
                // Settings is shown with the main menu recorded as the layer to return to, and
                // input is then switched to the settings layer.
                uiMgr.settingUI.lastInputLayer = InputController.InputLayer.MainMenu;
                uiMgr.settingUI.Show();
                DDSystem ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
                //重新设置输入层为设置层
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Setting;
                GameSettingUI settingUI = uiMgr.settingUI.transform.Find("gameSetting").GetComponent<GameSettingUI>();
                settingUI.ReShow();
            }else if (!nowScene.Equals("Loading")){
                // The old time scale is read from the current pause menu before the new UI is
                // instantiated, and is then handed to the new pause menu.
                float oldTimeScale = UIMgr.Instance.pauseMenu.OldTimeScale;

                GameObject obj = Instantiate(ui_inGame_list[(int)GameSettingMgr.singleton.language]);
                UIMgr uiMgr = obj.GetComponent<UIMgr>();
                uiMgr.pauseMenu.ReShow(oldTimeScale);
                uiMgr.sceneChange.Empty();
                uiMgr.settingUI.lastInputLayer = InputController.InputLayer.PauseMenu;
                uiMgr.settingUI.Show();
                // Any scene whose name contains lowercase "boss" also redraws the boss status, if
                // a BossStageCtrl object exists.
                if(nowScene.Contains("boss")){
                     GameObject bossStageCtrl = GameObject.Find("BossStageCtrl");
                     if (bossStageCtrl != null) {
                         bossStageCtrl.GetComponent<BossStageUI>().ReShowBossStatus();
                     }
                }
                DDSystem ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
                //重新设置输入层为设置层
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Setting;
                GameSettingUI settingUI = uiMgr.settingUI.transform.Find("gameSetting").GetComponent<GameSettingUI>();
                settingUI.ReShow();
                StartCoroutine(DelaySetUI());
            }
        }
        
        /// <summary>
        /// Waits two frames before re-adding the hero status panels and three more before
        /// refreshing portraits and bag contents, then re-enables the pause menu. Each hero's
        /// GameObject receives ChangeheadPortrait through SendMessage, which under Unity's default
        /// options logs an error if no component there defines that method.
        /// </summary>
        IEnumerator DelaySetUI(){
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            DDSystem ddSystem = GameObject.Find ("system").GetComponent<DDSystem>();
            foreach (Hero h in ddSystem.heros) {
                UIMgr.Instance.gameUI.AddCharacterStatus(h);
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
             foreach (Hero h in ddSystem.heros) {
                 h.SendMessage("ChangeheadPortrait");
                 ddSystem.bagMgr.GetBagSystem(h.NetId).UpdateBagUI();
             }
            UIMgr.Instance.pauseMenu.gameObject.SetActive(true);
        }
        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        /// <summary>
        /// Can also be called directly to stop receiving language events before the object is
        /// destroyed.
        /// </summary>
        public void ClearSelfFromSub(){
            GameLanguageChangeSub.GetInstance().removeObserver(this);
        }
        
        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch(type)
            {
                case ObEventType.GameLanguageChange:
                    ChangeLanguage();
                    break;
                default:
                    break;
            }
        }
    }
}
