/*
 * Networked test helper that, on the server side, sends scene, game-round and stage-level choices
 * to every client as ClientRpc calls. Each client then applies them to the DDSystem found on the
 * "system" object. The component stays across scene loads only when isTestScene is set and
 * destroys itself otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Solvenex;

public class TestSceneInNet : NetworkBehaviour {
    public bool isTestScene;
    public string test_scene;
    public int testSceneSelect = 0;
    public StageLevel gameLevel;
    public StageType gameType;
    public int stageIndex;
    public int game_round = 1;

    public bool isFIlter = false;
    public bool isBoss;
    public StageLevel filter_level;
    public StageType filter_type;

    void Start () {
        // Without this flag the helper removes itself at once, so its public calls only work in a
        // test setup.
        if (isTestScene) {
            Object.DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }
    void Update () {}
    public void TurnToScene() {
        if (Application.isPlaying) {
            StartCoroutine(turnToSceneDelay());
        }
    }

    private IEnumerator turnToSceneDelay() {
        yield return new WaitForSeconds(0.1f);
        // Sends after a 0.1 second wait; the values are read at send time, not when TurnToScene
        // was called.
        RpcTurnToScene(test_scene, gameLevel, gameType, stageIndex);
    }
    [ClientRpc]
    private void RpcTurnToScene(string t_s, StageLevel gl, StageType type, int si) {
        DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        ddSystem.stageCtrl.setTestScene(t_s, gl, type, si);
        // Expects cur_stage to have an exit_ways entry at index 0, and falls back to the entry way
        // only when that slot is null.
        if (ddSystem.stageCtrl.cur_stage.exit_ways [0] != null) {
            ddSystem.stageCtrl.StageWayActive(ddSystem.stageCtrl.cur_stage.exit_ways [0]);
        }
        else {
            ddSystem.stageCtrl.StageWayActive(ddSystem.stageCtrl.cur_stage.entry_way);

        }


    }
    //-----------SetGameRound--------------
    public void SetGameRound() {
        // Sends the current game_round field, so it must be set beforehand.
        RpcSetGameRound(game_round);
    }

    [ClientRpc]
    private void RpcSetGameRound(int g_r) {
        DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        ddSystem.gameDataMgr.TestSetGameRound(g_r);
    }
    //------------SetStageLevel-------------
    public void SetStageLevel() {
        RpcSetStageLevel(gameLevel, gameType);
    }

    [ClientRpc]
    private void RpcSetStageLevel(StageLevel gl, StageType type) {
        DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        ddSystem.stageCtrl.level = gl;
        ddSystem.stageCtrl.type = type;
    }

}
