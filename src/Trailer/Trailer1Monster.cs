/*
 * When Trailer1Ctrl calls StartClash, picks an attack target for this monster and hands it to
 * MonsterAI. A focus_target_pos of 0 takes the controller's shared middle target, and other values
 * search the current stage's heroes.
 */
using UnityEngine;

namespace Trailer {
    public class Trailer1Monster : MonoBehaviour {
        public int focus_target_pos = 0; // 0 focus middle, 1 focus up, -1 focus down

        private Solvenex.DDSystem ddSystem;
        private Trailer1Ctrl trailer_ctrl;

        void Start() {
            ddSystem = GameObject.Find("system").GetComponent<Solvenex.DDSystem>();
            trailer_ctrl = GameObject.Find("Trailer1Ctrl").GetComponent<Trailer1Ctrl>();
        }

        public void StartClash() {
            Transform ta = null;
            if (focus_target_pos == 0) {
                ta = trailer_ctrl.middle_monster_target;
            } else {
                // A value of 1 keeps the hero with the highest y and -1 keeps the lowest. Any
                // other nonzero value keeps the first child, and with no heroes null is passed on.
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++) {
                    Transform temp_ta = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                    if (ta == null) {
                        ta = temp_ta;
                    } else if (focus_target_pos == 1) {
                        if (temp_ta.position.y > ta.position.y) {
                            ta = temp_ta;
                        }
                    } else if (focus_target_pos == -1) {
                        if (temp_ta.position.y < ta.position.y) {
                            ta = temp_ta;
                        }
                    }
                }
            }
            GetComponent<Solvenex.MonsterAI>().setAttackTarget(ta);
        }
    }
}
