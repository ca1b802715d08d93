/*
 * Sets up the statistics scene. It instantiates the statistics UI prefab for the current language,
 * stops the music and resets the per-client load flags. Local games then mark every client loaded
 * after half a second, while online games report only this client and wait for the others.
 * ShowStatisticsUI shows the panel and polls every 0.1 seconds until all clients are loaded. It
 * then sends the statistics data, moves the heroes to (-100, -100) and uncovers the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class StatisticsCtrl : MonoBehaviour
    {
        private UIMgr uiMgr;
        private DDSystem ddSystem;
        public List<GameObject> ui_statistics_list;

        // Start is called before the first frame update
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // The prefab list is indexed by the language enum's integer value and needs one prefab
            // for each language.
            GameObject ob= (GameObject)Instantiate(ui_statistics_list[(int)GameSettingMgr.singleton.language]);
            uiMgr = ob.GetComponent<UIMgr>();
            uiMgr.sceneChange.Default();
            ddSystem.audioMgr.StopBkgMusic();

            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();

            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                StartCoroutine(DelayLoadSceneOverOnLocalPlay());
            }
            else
            {
                ddSystem.stageCtrl.OneClientLoadSceneOver();
            }

            StartCoroutine(ShowStatisticsUI());
        }

        IEnumerator DelayLoadSceneOverOnLocalPlay()
        {
            yield return new WaitForSeconds(0.5f);
            ddSystem.stageCtrl.EveryClientsLoadSceneOver();
        }

        IEnumerator ShowStatisticsUI()
        {
            // Input is ignored for the whole wait, until control moves to the shown statistics
            // panel.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            ddSystem.menuInputCtrl.SetMenuButtom();
            uiMgr.statisticsUI.Show();

            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.1f);
            uiMgr.statisticsUI.SendStaticsData();
            yield return new WaitForSeconds(0.5f);
            // Destroyed heroes are skipped, so null entries in the list are harmless.
            foreach (var hero in ddSystem.heros)
            {
                if (hero != null)
                {
                    hero.transform.localPosition = new Vector3(-100, -100, 0);
                }
            }
            uiMgr.sceneChange.UnCover();
        }
    }
}
