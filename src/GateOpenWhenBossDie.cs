/*
 * Opens the attached gate after the boss dies. If a loaded profile already records the kill, the
 * gate opens straight away after delay_open_time. Otherwise Update starts watching one second
 * later and opens the gate when the boss is no longer alive.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
public class GateOpenWhenBossDie: MonoBehaviour {
    public Monster boss;
    public float delay_open_time = 2f;
    private Gate gate;
	private DDSystem ddSystem;
	private GameStageCtrl stageCtrl;
	private bool isOpened;
	private bool isRealOpened;
	private bool beginCheck;

	// Use this for initialization
	void Start () {
		this.gate = this.GetComponent<Gate> ();
		this.ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();

        if (GameSettingMgr.singleton.isLoadProfile && ddSystem.profileMgr.IsKillMonster) {
            StartCoroutine(DelayOpenGate());
        } else {
            StartCoroutine (BeginCheckDelay ());
        }
    }

	IEnumerator BeginCheckDelay()
	{
		yield return new WaitForSeconds (1.0f);
		this.beginCheck = true;
	}

	// Update is called once per frame
	void Update () {
	    // A missing or destroyed boss counts as defeated and opens the gate once, after four
	    // seconds instead of delay_open_time.
	    if (boss == null)
	    {
	        if (!isOpened)
	        {
	            isOpened = true;
	            delay_open_time = 4f;
	            StartCoroutine(DelayOpenGate());
	        }
	        return;
	    }
        if (isOpened)
            return;

		if (!beginCheck) {
			return;
		}
        if (!boss.photonView.isActived)
            return;

	    if (!boss.IsAlive) {
            isOpened = true;
			StartCoroutine (DelayOpenGate());
	    }
	}
    IEnumerator DelayOpenGate()
    {
        // The DLC check runs before the wait, so a refused gate never starts the delay.
        if (!gate.IsCanOpen())
            yield break;
        isRealOpened = true;
        yield return new WaitForSeconds (delay_open_time);
        gate.OpenGate ();
    }



}
}
