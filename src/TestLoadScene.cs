/*
 * Coordinates a test scene load over Photon: each client reports to the master client when this
 * object starts, and the master, after every player has reported in an online game or on the first
 * report otherwise, tells all clients what to load. In PvE they load the test record and then the
 * scene stored in PlayerPrefs under Test_SceneName; in other modes they start the record load and
 * go straight to LoadPVPScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class TestLoadScene : Photon.MonoBehaviour
    {
        private int loadSceneNum;
        private DDSystem ddSystem;

        void Start()
        {
            // 发送场景加载完成
            photonView.RPC("LoadSceneOver", PhotonTargets.MasterClient);
        }

        [PunRPC]
        void LoadSceneOver()
        {
            // Only the master client receives these reports, so the counter lives there; with 3
            // online players the third report triggers the next step, and any report past
            // player_num triggers it again.
            loadSceneNum++;
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                if (loadSceneNum >= GameSettingMgr.singleton.player_num)
                {
                    if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                    {
                        photonView.RPC("LoadRecord", PhotonTargets.All);
                    }
                    else
                    {
                        photonView.RPC("LoadScene", PhotonTargets.All, "LoadPVPScene");
                    }
                }
            }
            else
            {
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    photonView.RPC("LoadRecord", PhotonTargets.All);
                }
                else
                {
                    photonView.RPC("LoadScene", PhotonTargets.All, "LoadPVPScene");
                }
            }
        }

        [PunRPC]
        void LoadRecord()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // StartTest begins the record load, and CheckLoadData polls IsLoadRecordOver once per
            // frame until it finishes.
            ddSystem.gameDataMgr.StartTest();

            StartCoroutine(CheckLoadData());
        }

        IEnumerator CheckLoadData()
        {
            while (!ddSystem.gameDataMgr.IsLoadRecordOver)
            {
                yield return new WaitForEndOfFrame();
            }

            // Every client waits for its own load, but only the master sends LoadScene, so the
            // scene change starts once the master's record is ready.
            string scene_name = PlayerPrefs.GetString("Test_SceneName");
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("LoadScene", PhotonTargets.All, scene_name);
            }
        }

        [PunRPC]
        void LoadScene(string scene_name)
        {
            // Outside PvE the record load has not run yet, so it starts here just before the level
            // loads.
            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.gameDataMgr.StartTest();
            }

            PhotonNetwork.LoadLevel(scene_name);
        }
    }
}
