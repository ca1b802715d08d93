using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Statistics after the local arena ("PVPStatisticsCtrl" in LocalPVPStatisticUI): spawns the
    /// statistics UI of the language, reports this client's load to the master (RpcPVPStatistic),
    /// and shows the statistics once every client has loaded (RpcShowStatisticsUI).
    /// </summary>
    public class PVPStatisticCtrl : MonoBehaviour
    {
        public List<GameObject> ui_statistics_list;

        private UIMgr uiMgr;
        private DDSystem ddSystem;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            if (ui_statistics_list != null && ui_statistics_list.Count > (int)GameSettingMgr.singleton.language)
            {
                GameObject ob = (GameObject)Instantiate(ui_statistics_list[(int)GameSettingMgr.singleton.language]);
                uiMgr = ob.GetComponent<UIMgr>();
            }
            else
            {
                uiMgr = UIMgr.Instance;
            }
            uiMgr.sceneChange.Default();
            ddSystem.audioMgr.StopBkgMusic();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            ddSystem.photonView.RPC("RpcPVPStatistic", PhotonTargets.MasterClient);
        }

        public void RpcShowStatisticsUI()
        {
            StartCoroutine(ShowStatisticsUI());
        }

        IEnumerator ShowStatisticsUI()
        {
            ddSystem.menuInputCtrl.SetMenuButtom();
            uiMgr.statisticsUI.Show();
            yield return new WaitForSeconds(0.1f);
            uiMgr.statisticsUI.SendStaticsData();
            yield return new WaitForSeconds(0.5f);
            foreach (var hero in ddSystem.heros)
            {
                if (hero != null)
                {
                    // The heroes stay out of view behind the statistics.
                    hero.transform.localPosition = new Vector3(-100, -100, 0);
                }
            }
            uiMgr.sceneChange.UnCover();
        }
    }
}
