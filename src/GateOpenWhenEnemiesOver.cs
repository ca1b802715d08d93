/*
 * Opens the attached gate once the current stage reports all monsters killed, after a one-second
 * start-up delay, and only when any PossibleChoiceObject in the stage is complete. Opening records
 * the kill in the profile. OpenGate then waits, opens the gate, and after three more seconds calls
 * HasOpened to enable the passage.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
public class GateOpenWhenEnemiesOver : MonoBehaviour {
	private Gate gate;
	private DDSystem ddSystem;
	private GameStageCtrl stageCtrl;
	private bool isOpened;
	private bool isRealOpened;
	private bool beginCheck;
    private float all_die_timer;
    private NormalSceneBornChest normalSceneBornChest;

    private PossibleChoiceObject _possibleObj;

    // Use this for initialization
    void Start () {
		this.gate = this.GetComponent<Gate> ();
		this.ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
        _possibleObj =
            ddSystem.stageCtrl.cur_stage
                .GetComponentInChildren<PossibleChoiceObject>();
        GameObject normalSceneBornChest_go = GameObject.Find("NormalSceneBornChest");
        if (normalSceneBornChest_go != null) {
            normalSceneBornChest = normalSceneBornChest_go.GetComponent<NormalSceneBornChest>();
        }

        StartCoroutine (BeginCheckDelay ());
	}

	IEnumerator BeginCheckDelay()
	{
		yield return new WaitForSeconds (1.0f);
		this.beginCheck = true;
	}
	
	// Update is called once per frame
	void Update () {	
		if (!beginCheck) {
			return;
		}	
        if (_possibleObj != null && !_possibleObj.IsComplete)
            return;
		if (!isOpened && ddSystem.stageCtrl.cur_stage.isAllMonserKill) {
            // The kill flag has to hold for half a second of frames before opening; the timer only
            // grows while the flag is true and is never reset.
            if (all_die_timer < 0.5f) {
                all_die_timer += Time.deltaTime;
            } else {
                isOpened = true;
                StartCoroutine (OpenGate ());
                ddSystem.profileMgr.IsKillMonster = true;
            }
		}
	}
	IEnumerator OpenGate()
	{
        // A fresh run waits before opening: three seconds when a NormalSceneBornChest object was
        // found, and two otherwise. A loaded profile opens without that wait.
        if (!GameSettingMgr.singleton.isLoadProfile) {
            if (normalSceneBornChest != null) {
                yield return new WaitForSeconds (3.0f);
            } else {
                yield return new WaitForSeconds(2.0f);
            }
            if (!gate.IsCanOpen())
                yield break;
            isRealOpened = true;
            gate.OpenGate();
            yield return new WaitForSeconds(3.0f);
            gate.HasOpened ();
        } else {
            if (!gate.IsCanOpen())
                yield break;
            isRealOpened = true;
            gate.OpenGate();
            yield return new WaitForSeconds(3.0f);
            gate.HasOpened ();
        }

	}

}
}
