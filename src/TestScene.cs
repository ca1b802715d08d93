/*
 * Keeps a debug helper across scene loads when isTestScene is set and destroys it otherwise.
 * Pressing F8 waits 0.1 seconds and then asks every client over Photon to switch to test_scene at
 * the chosen level, type and stage index, entering through a room exit when the name contains
 * "room" and a normal exit otherwise. Other public methods set the game round, stage level or
 * difficulty, kill monsters or heroes, pause Photon's message queue, and list or reset PhotonView
 * ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solvenex;

public class TestScene : Photon.MonoBehaviour {
	public bool isTestScene;
	public string test_scene;
	public int testSceneSelect;
	public StageLevel gameLevel;
	public StageType gameType;
	public int stageIndex;

    public GameDifficultyMode.DifficultyMode difficultyMode;

    public bool isFIlter;
	public bool isBoss;
	public bool isFinal;
    public StageLevel filter_level;
    public StageType filter_type;

	private bool isTestOver;
	/// <summary>
	/// Id searched for by GetGameObjectByViewId.
	/// </summary>
	public int view_id;
	/// <summary>
	/// Round sent by the parameterless SetGameRound.
	/// </summary>
	public int game_round = 1;

	protected virtual void Start() {

		if (isTestScene) {
			// Keeping the object across loads lets F8 work in every later scene.
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (this.gameObject);
		}
	}
  
	void Update () {
		// GetKeyDown fires only on the frame the key is pressed, so each F8 press starts one delayed
		// stage change.
		if (Input.GetKeyDown (KeyCode.F8)) {
			TurnToScene ();
		}

	}

	public void TurnToScene(){
		// Outside play mode the call does nothing.
		if (Application.isPlaying) {
			StartCoroutine (turnToSceneDelay());
		}
	}

	public void CleanScene() {
		if (Application.isPlaying) {
	        GameObject system_obj = GameObject.Find ("system");
	        if (system_obj) {
				DDSystem ddSystem = system_obj.GetComponent<DDSystem> ();
		        if (ddSystem) {
					// Only monsters under the current stage's monster layer are found, and null
					// entries are skipped.
					Monster[] monsters = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<Monster> ();
					for (int i = 0; i < monsters.Length; i++) {
						if (monsters [i]) {
							monsters [i].die ();
						}
					}
		        }
	        }
		}
	}

	public void StopMessageQueue(){
		// Stops Photon from dispatching incoming messages and marks the level as loading;
		// StartMessageQueue clears both flags.
		PhotonNetwork.isMessageQueueRunning = false;
		PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = true;
	}

	public void StartMessageQueue() {
		PhotonNetwork.isMessageQueueRunning = true;
		PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = false;
	}

	public void TestRpc() {
		photonView.RPC ("RpcTest", PhotonTargets.All);
	}

	[PunRPC]
	public void RpcTest() {
		Debug.LogWarning ("RpcTest");

	}

	private IEnumerator turnToSceneDelay() {

        yield return new WaitForSeconds (0.1f);
        photonView.RPC ("OnEventTurnToScene", PhotonTargets.All, this.test_scene ,gameLevel, gameType, stageIndex);
	}

	[PunRPC]
	protected void OnEventTurnToScene(string t_s, StageLevel gl, StageType type, int si) {
		// Runs on every client: after setTestScene, the first exit way whose isRoomWay matches
		// whether the name contains "room" is activated and the method returns; the match is
		// case-sensitive, so "Room1" takes a normal exit. With no match it logs an error and falls
		// back to exit_ways[0], or the entry way when that slot is null.
		DDSystem ddSys = GameObject.Find ("system").GetComponent<DDSystem> ();
        ddSys.stageCtrl.setTestScene(t_s,gl,type, si);
		foreach (var way in ddSys.stageCtrl.cur_stage.exit_ways) {
            if (t_s.Contains("room"))
            {
                if (way.isRoomWay)
                {
                    ddSys.stageCtrl.StageWayActive(way);
			        return;
                }
            }
            else
            {
                if (!way.isRoomWay)
                {
                    ddSys.stageCtrl.StageWayActive(way);
                    return;
                }
            }
		}

        Debug.LogError("error change stage");
        if (ddSys.stageCtrl.cur_stage.exit_ways[0] != null)
            ddSys.stageCtrl.StageWayActive(ddSys.stageCtrl.cur_stage.exit_ways[0]);
        else
            ddSys.stageCtrl.StageWayActive(ddSys.stageCtrl.cur_stage.entry_way);
	}

	public void SetGameRound() {
		photonView.RPC ("OnEventSetGameRound", PhotonTargets.All, game_round);
	}

	/// <summary>
	/// Same RPC as the parameterless version, but with the round given by the caller.
	/// </summary>
	public void SetGameRound(int game_round) {
		photonView.RPC ("OnEventSetGameRound", PhotonTargets.All, game_round);
	}

	public void SetDifficulty()
	{
		DDSystem ddSys = GameObject.Find("system").GetComponent<DDSystem>();

		// Called on the local player directly rather than sent as an RPC like the round and level
		// setters.
		ddSys.GetLocalPlayer().ChangeDifficultyModeInGame(difficultyMode);
    }

    [PunRPC]
    protected void OnEventSetGameRound(int g_r) {
        DDSystem ddSys = GameObject.Find("system").GetComponent<DDSystem>();
        ddSys.gameDataMgr.TestSetGameRound(g_r);
        // Logs the round read back after setting it.
        Debug.Log(ddSys.gameDataMgr.GetGameRound());

    }

    public void SetStageLevel()
    {
        photonView.RPC("OnEventSetStageLevel", PhotonTargets.All, gameLevel,gameType);
    }

    [PunRPC]
    protected void OnEventSetStageLevel(StageLevel gl, StageType type)
    {
        DDSystem ddSys = GameObject.Find("system").GetComponent<DDSystem>();
        // Only level and type change; no scene switch happens here.
        ddSys.stageCtrl.level = gl;
        ddSys.stageCtrl.type = type;
    }

    public void GetPhotonViewNum() {
		// FindObjectsOfType returns only objects on active GameObjects, so views on inactive
		// objects are neither counted nor listed.
		PhotonView [] p_s = FindObjectsOfType<PhotonView> ();
		Debug.LogWarning ("All photon view num : " + p_s.Length);
		foreach (var view in p_s) {
			Debug.LogWarning (view.viewID);
		}
	}

	public void GetGameObjectByViewId() {
		PhotonView [] p_s = FindObjectsOfType<PhotonView> ();
        foreach (var view in p_s) {
			if (view.viewID == view_id) {
				Debug.LogWarning ("find gameObject by view_id " + view_id + " , name : " + view.name);
				return;
			}
        }
		Debug.LogWarning ("can't find gameObject by view_id " + view_id);
	}

	/// <summary>
	/// Sets every found view's id to -1; views on inactive objects are not found and keep their
	/// ids.
	/// </summary>
	public void ResetPhotonViewObj() {
		PhotonView [] p_s = FindObjectsOfType<PhotonView> ();
		foreach (var view in p_s) {
			view.viewID = -1;
		}
	}

	public void KillPlayer(bool isLocal = true) {
		// Sets hit points to 0 on the local hero only, or on every hero in heros when isLocal is
		// false.
		if (isLocal) {
			DDSystem.Instance.GetLocalPlayer ().propertiesInspector.CurrentHp = 0;
		} else {
			foreach (Hero player in DDSystem.Instance.heros) {
				player.propertiesInspector.CurrentHp = 0;
			}
		}
	}


	public void RevertGameOver() {
		
	}

}
