/*
 * Sets up this scene by instantiating the genius UI prefab for the current language, clearing the
 * shared all-clients-loaded flag and reporting this client as loaded. In local play every client
 * is marked loaded after 0.5 seconds; online, only this client reports and the others are awaited.
 * A polling coroutine checks the flag every 0.1 seconds. Once the flag is set, it either records
 * the first death and plays its animation or shows the genius UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class GeniusSceneCtrl : MonoBehaviour
    {
        private DDSystem ddSystem;
        public List<GameObject> ui_genius_list;
        private FirstDeathAnimCtrl firstDeathCtrl;
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            firstDeathCtrl = GameObject.Find("firstDeathAnim").GetComponent<FirstDeathAnimCtrl>();

            // The prefab list is indexed by the language enum's integer value, so its order must
            // match that enum.
            Instantiate(ui_genius_list[(int)GameSettingMgr.singleton.language]);
            
            // The flag is cleared before any loaded report is made, so the polling below waits for
            // the reports made here.
            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();
            if(GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                StartCoroutine(DelayLoadSceneOverOnLocalPlay());
            }
            else
            {
                ddSystem.stageCtrl.OneClientLoadSceneOver();
            }
            
            StartCoroutine(CheckLoadSceneOver());
        }

        private IEnumerator DelayLoadSceneOverOnLocalPlay()
        {
            yield return new WaitForSeconds(0.5f);
            ddSystem.stageCtrl.EveryClientsLoadSceneOver();
        }

        private IEnumerator CheckLoadSceneOver()
        {
            while(true)
            {
                if(ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (ddSystem.gameDataMgr.IsFirstDeath())
            {
                ddSystem.gameDataMgr.SetFirstDeath();
                ShowFirstDeath();
                
            }
            else
            {
                ShowGenius();
            }
        }

        private void ShowGenius()
        {
            firstDeathCtrl.gameObject.SetActive(false);
            // Input is ignored from here until 0.8 seconds after the UI appears, when
            // DelaySetGeniusUI hands it to the GeniusUI layer.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            ddSystem.menuInputCtrl.SetMenuButtom();
            StartCoroutine(DelaySetGeniusUI());
        }

        private IEnumerator DelaySetGeniusUI()
        {
            // The UI is shown and uncovered only after three end-of-frame waits.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.geniusUI.Show();
            UIMgr.Instance.sceneChange.UnCover();
            yield return new WaitForSeconds(0.8f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GeniusUI;
        }

        private void ShowFirstDeath()
        {
            firstDeathCtrl.gameObject.SetActive(true);
            firstDeathCtrl.PlayAnim();
        }
    }
}
