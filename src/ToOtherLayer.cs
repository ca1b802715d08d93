/*
 * Moves this object under the current stage's other_layer after 2 seconds and again after 10
 * seconds. When a PhotonView is present, both timers run only while it is active, so the wait
 * counts only time spent in that state.
 */
using UnityEngine;

namespace Solvenex {
    public class ToOtherLayer : MonoBehaviour {

        bool isHasPun;
        PhotonView pt_ent;
        /// <summary>
        /// Seconds left before the first reparent; reaching zero or below stops this countdown for
        /// good.
        /// </summary>
        float timer = 2;
        /// <summary>
        /// Seconds left before a second reparent that repeats the first and is skipped in the same
        /// way.
        /// </summary>
        float timer_confirm = 10;
        // Use this for initialization
        void Start () {

            pt_ent = GetComponent<PhotonView>();
            if(pt_ent != null)
            {
                isHasPun = true;
            }
        }

        // Update is called once per frame
        void Update () {

            if(isHasPun && !pt_ent.isActived)
            {
                return;
            }

            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    var ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                    // If there is no current stage when a timer expires, that attempt is lost,
                    // because the timer is not reset.
                    if (ddSystem.stageCtrl.cur_stage != null)
                    {
                        transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
                    }
                }
            }

            if (timer_confirm > 0)
            {
                timer_confirm -= Time.deltaTime;
                if (timer_confirm <= 0)
                {
                    var ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                    if (ddSystem.stageCtrl.cur_stage != null)
                    {
                        transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
                    }
                }
            }
        }
    }
}
