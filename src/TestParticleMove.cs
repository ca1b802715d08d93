/*
 * Moves the object at a constant local velocity while isMove is set, in play mode and in the
 * editor, and snaps it back to where it started once isMove is cleared.
 */
using UnityEngine;

#pragma warning disable
[ExecuteInEditMode]
public class TestParticleMove : MonoBehaviour {
    public Vector3 veloci;
    public bool isMove;

   private Vector3 origin_pos;
    private bool lastFrame_isMove;
    private float realTimeSinceStartup;
	// Use this for initialization
	void Start () {


    }

    // Update is called once per frame
    void Update () {
        // The first call only records a time, since there is no earlier frame to measure from.
        if(realTimeSinceStartup == 0)
        {
            realTimeSinceStartup = Time.realtimeSinceStartup;
            return;
        }

        if(isMove && !lastFrame_isMove)
        {
            // The start position is stored on the frame isMove turns on, and restored on the frame
            // it turns off.
            origin_pos = transform.localPosition;
        }

        if(!isMove && lastFrame_isMove)
        {
            transform.localPosition = origin_pos;
        }

        if(isMove)
        {
            Vector3 wanted_pos = transform.localPosition;
            // With veloci (1, 0, 0) and 0.02 seconds of real time since the last call, the object
            // moves 0.02 units along x.
            wanted_pos += veloci * (Time.realtimeSinceStartup - realTimeSinceStartup);
            transform.localPosition = wanted_pos;
        }

        lastFrame_isMove = isMove;
        realTimeSinceStartup = Time.realtimeSinceStartup;
    }
}
