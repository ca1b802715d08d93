using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
    /// <summary>
    /// The arena scene's controller ("PVP_StageCtrl"). In LoadPVPScene it reports this client's
    /// load to the master (RpcLoadPVPSceneOver), which then starts the run of matches. In a match
    /// scene each client reports its load (RpcPVPCountPlayerNum); once all have, every client sets
    /// the match up (RpcPVPUnCover): the mode's room (modeTrans, with its PVP_InitPara_Ctrl) is
    /// configured, the heroes are placed at their born points, the clock counts down and the
    /// players take control as the match starts.
    /// </summary>
    public class PVPStageCtrl : MonoBehaviour
    {
        [System.NonSerialized]
        public Transform modeTrans;

        /// <summary>
        /// The heroes are set up for the match; rules may now change their equipment.
        /// </summary>
        [System.NonSerialized]
        public bool isCanResetParam;

        private DDSystem ddSystem;
        private int loadOverCount;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();
            GameObject stage = GameObject.Find("stage");
            if (stage != null)
            {
                ddSystem.stageCtrl.setCurrentStage(stage.GetComponent<GameStage>());
            }
            if (SceneManager.GetActiveScene().name == "LoadPVPScene")
            {
                ddSystem.photonView.RPC("RpcLoadPVPSceneOver", PhotonTargets.MasterClient);
                return;
            }
            ddSystem.photonView.RPC("RpcPVPCountPlayerNum", PhotonTargets.MasterClient);
        }

        /// <summary>
        /// On the master: one more client has loaded the match.
        /// </summary>
        public void RpcCountPlayerNum()
        {
            loadOverCount++;
            int player_count = GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer ? PhotonNetwork.room.PlayerCount : 1;
            if (loadOverCount >= player_count)
            {
                loadOverCount = 0;
                ddSystem.photonView.RPC("RpcPVPUnCover", PhotonTargets.All);
            }
        }

        public IEnumerator RpcUnCover()
        {
            ddSystem.stageCtrl.EveryClientsLoadSceneOver();
            // The heroes are spawned once every client has loaded (SpawnPlayer), a few frames on.
            while (ddSystem.pvpMgr.pvpMode == null || ddSystem.heros.Count < GameSettingMgr.singleton.player_num)
            {
                yield return new WaitForEndOfFrame();
            }
            PVP_InitPara_Ctrl initPara = null;
            foreach (PVP_InitPara_Ctrl ctrl in GameObject.FindObjectsOfType<PVP_InitPara_Ctrl>())
            {
                if (ctrl.gameObject.activeInHierarchy)
                {
                    initPara = ctrl;
                    break;
                }
            }
            PVP_PositionDataMgr positionDataMgr = GameObject.FindObjectOfType<PVP_PositionDataMgr>();
            if (initPara != null)
            {
                modeTrans = initPara.transform;
                PossibleChoiceObject choice = modeTrans.GetComponentInChildren<PossibleChoiceObject>();
                while (choice != null && !choice.IsComplete)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (positionDataMgr != null)
                {
                    initPara.InitPara(positionDataMgr);
                }
            }
            foreach (Hero hero in ddSystem.heros)
            {
                if (hero == null)
                {
                    continue;
                }
                hero.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
                // The weapon and armour the match's rules give (none in an empty-handed match).
                hero.PVPModeRebornChangeEquip();
                if (positionDataMgr != null)
                {
                    positionDataMgr.SetPlayerBornTransfrom(hero, hero.PlayerIndex);
                }
            }
            // Rules may change the heroes' equipment once the match's own has reached them (each
            // hero's RpcPVPGetWeaponOver, half a second after its equipment was sent).
            while (ddSystem.heros.Exists(hero => hero != null && !hero.IsPVPGetWeaponOver))
            {
                yield return null;
            }
            isCanResetParam = true;
            if (ddSystem.camCtrl != null)
            {
                ddSystem.camCtrl.StartPVPModeCameraMove(true);
            }
            UIMgr.Instance.sceneChange.UnCover();
            // The match clock counts down its four images (0.8 s each); the players take control
            // and the match starts with the last one.
            UI_PVPGameUI gameUI = GameObject.FindObjectOfType<UI_PVPGameUI>();
            if (gameUI != null)
            {
                gameUI.Show();
                yield return new WaitForSeconds(2.4f);
            }
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            ddSystem.pvpMgr.pvpMode.StartGameMode();
        }
    }
}
