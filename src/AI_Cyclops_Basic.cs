/*
 * Base for cyclops AIs that can wait unactivated until the monster layer thins out. With
 * isNeedBorn set, Update skips the base AI for delayCheck_timer seconds. After that, each frame it
 * compares the monster layer's child count with remaining_number_to_born, and once the count is at
 * or below it, it plays born and hands over to MonsterAI.Update.
 */
using UnityEngine;

namespace Solvenex {
    public class AI_Cyclops_Basic : MonsterAI {

        public bool isNeedBorn = false;
        public int remaining_number_to_born = 100;

        private bool isStartAi = true;
        public float delayCheck_timer = 3;

        protected override void Start() {
            base.Start();
            if (isNeedBorn) {
                isStartAi = false;
                monsterAnim.animator.Play("unactivated", 0, 0.1f);
            }
            else {
                isStartAi = true;
            }

            // When the spawn data carries sync_seed 1, born plays from its start and the animator
            // is stepped once so the state takes effect at once.
            if (photonView.instantiationData != null) {
                EntityToken et = new EntityToken(photonView.instantiationData);
                if (et.sync_seed == 1) {
                    Animator anim = this.GetComponent<Animator>();
                    anim.Play("born", 0, 0f);
                    anim.Update(Time.deltaTime);
                }
            }
        }

        protected override void Update() {
            if (!isStartAi) {
                if (delayCheck_timer > 0) {
                    delayCheck_timer -= Time.deltaTime;
                    return;
                }

                if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount <= remaining_number_to_born) {
                    isStartAi = true;
                    monsterAnim.born();
                }

                return;
            }
            base.Update();
        }

    }

}
