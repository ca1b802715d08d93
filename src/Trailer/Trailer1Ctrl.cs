/*
 * At Start, disables the UI camera, finds DDSystem and launches two timed coroutines. One starts
 * the main camera's Trailer1Camera zoom, and the other tells every child of the current stage's
 * monster layer to start its clash. Every frame, middle_monster_target is moved to the heroes'
 * mean position.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Trailer {
    public class Trailer1Ctrl : MonoBehaviour {
        public float delay_start_cam_time;
        public float delay_monster_clash_time;
        public Transform middle_monster_target;

        private Solvenex.DDSystem ddSystem;

        void Start() {
            Solvenex.UIMgr uiMgr = GameObject.Find("UI_Root").GetComponent<Solvenex.UIMgr>();
            uiMgr.uiCamera.enabled = false;

            ddSystem = GameObject.Find("system").GetComponent<Solvenex.DDSystem>();

            StartCoroutine(delayStartCam());
            StartCoroutine(delayMonsterClash());
        }

        IEnumerator delayStartCam() {
            yield return new WaitForSeconds(delay_start_cam_time);
            Camera.main.GetComponent<Trailer.Trailer1Camera>().StartCam();
        }
        IEnumerator delayMonsterClash() {
            yield return new WaitForSeconds(delay_monster_clash_time);
            // Each monster child must carry a Trailer1Monster whose Start has already run.
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++) {
                ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<Trailer.Trailer1Monster>().StartClash();
            }
        }

        void Update() {
            Vector2 sum_pos = Vector2.zero;
            if (ddSystem.stageCtrl.cur_stage.hero_layer.childCount > 0) {
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++) {
                    sum_pos.x += ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).position.x;
                    sum_pos.y += ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).position.y;
                }
                // Heroes at (2, 4) and (6, 0) average to (4, 2), and the Vector2 becomes a
                // position with z set to 0. With no heroes, the target stays where it was.
                sum_pos.x = sum_pos.x / ddSystem.stageCtrl.cur_stage.hero_layer.childCount;
                sum_pos.y = sum_pos.y / ddSystem.stageCtrl.cur_stage.hero_layer.childCount;
                middle_monster_target.transform.position = sum_pos;
            }
        }
    }
}
