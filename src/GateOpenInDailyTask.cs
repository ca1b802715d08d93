/*
 * Closes the gate on start. After a three-second delay it opens the gate once every
 * PedestalForDailyTask in the current stage's other layer reports b_get_item, or opens it at once
 * if that layer has none.
 */
using UnityEngine;

namespace Solvenex
{
public class GateOpenInDailyTask : MonoBehaviour
{
    private Gate _gate;
    private DDSystem _ddSystem;

    private PedestalForDailyTask[] pedestal_list;

    private bool _stopCheck;

    private float _delayCheckTimer = 3f;
    // Use this for initialization
    void Start () {
	    _gate = GetComponent<Gate>();
        _ddSystem = DDSystem.Instance;
	    _gate.CloseGate();
    }
	
	// Update is called once per frame
	void Update () {
	    if (_delayCheckTimer > 0)
	    {
	        _delayCheckTimer -= Time.deltaTime;
	        return;
	    }

	    if (_stopCheck)
	        return;
        if (pedestal_list == null) {
            // Collected once, on the first check after the delay; pedestals added to the stage
            // later are not included.
            pedestal_list = _ddSystem.stageCtrl.cur_stage.other_layer.GetComponentsInChildren<PedestalForDailyTask>();
        }

	    if (pedestal_list == null || pedestal_list.Length == 0) {
	        if (!_gate.isOpen)
	            _gate.OpenGate();
	        _stopCheck = true;
	        return;
	    }
	    if (pedestal_list.Length > 0)
	    {
	        bool allGetItem = true;
	        for (int i = 0; i < pedestal_list.Length; i++)
	        {
	            if (!pedestal_list[i].b_get_item)
	            {
	                allGetItem = false;
	            }
            }

	        if (allGetItem)
	        {
	            // Checking stops once all pedestals are done, so this component opens the gate at
	            // most once.
	            _stopCheck = true;
	            if (!_gate.isOpen)
	                _gate.OpenGate();
	        }
	    }

    }
}
}
