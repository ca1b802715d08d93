/*
 * Controls a monster that fires a line of bramble stings toward its target. attack() starts
 * attack0 and records the offset to the target. The animation event EvtAttackSting then, on the
 * master client only, runs a coroutine that spaces eight spawn points along that direction a tenth
 * of a second apart. Each point is broadcast to all clients by RPC, where OnEventBornBrambleString
 * places a pooled effect and gives it the monster's attack as damage. In scenes whose name lacks
 * "boss", max HP is raised by half shortly after start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {

    public class AI_BrambleAttacker : MonsterAI {

        public GameObject bramble_sting_prefab;

        private Vector2 atk_dir;

        protected override void Start() {
            base.Start();

            attack_rate = 5;

            if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("boss")) {
                StartCoroutine(ImproveHp());
            }
            else {
                monsterAnim.animator.Play("born");
            }
        }

        IEnumerator ImproveHp() {
            // After 0.2 s maxHp is scaled and current HP refilled to match. For example, 200
            // becomes 300, and the int cast truncates 101 × 1.5 to 151.
            yield return new WaitForSeconds(0.2f);
            this.monster.propertiesInspector.maxHp = (int)(this.monster.propertiesInspector.maxHp * 1.5f);
            this.monster.propertiesInspector.CurrentHp = this.monster.propertiesInspector.maxHp;
        }

        protected override void resetTarget() {
            base.resetTarget();
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8);
            }
            else {
                // With a target already held, only a non-null result from getNearesTransformLimitY
                // (ranges 8 and 1.5) replaces it, and null keeps the current target.
                Transform temp = MyAI.getNearesTransformLimitY(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8f, 1.5f);
                if (null != temp) {
                    attack_target = temp;
                }
            }
        }

        protected override void attack() {
            base.attack();
            if (doAttack && monsterAnim.isCanAtk()) {
                // Fires within 9 units only when the x gap exceeds the y gap, so steep angles get
                // no attack.
                if (dist_2_target < 9f
                    && diff_x_abs > diff_y_abs) {

                    this.doAttack = false;

                    monsterAnim.attack0();
                    turnToTarget();

                    // Stored unnormalized, and EvtAttackSting normalizes it. The line therefore
                    // follows where the target stood when the attack began.
                    atk_dir = attack_target.position - transform.position;
                }
            }
        }

        [DoNotRename]
        void EvtAttackSting() {
            if (PhotonNetwork.isMasterClient) {
                StartCoroutine(attackStingProcess(atk_dir.normalized));
            }
        }

        IEnumerator attackStingProcess(Vector2 attack_dir) {
            // Spacing grows with the horizontal share of the direction, from 0.4 for straight up
            // or down to 0.8 for flat. For example, (0.6, 0.8) gives 0.64, so the first sting sits
            // on the monster and the eighth (i = 7) sits 4.48 units out.
            float gradient = 0.4f + 0.4f * (Mathf.Abs(attack_dir.x) / 1f);
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < 8; ++i) {
                if (transform != null) {
                    Vector3 born_pos = this.transform.position;
                    born_pos.x += i * attack_dir.x * gradient;
                    born_pos.y += i * attack_dir.y * gradient;

                    // Points with y outside -6 to -1 are skipped but still use up their 0.1 s
                    // slot.
                    if (born_pos.y >= -6 && born_pos.y <= -1) {
                        photonView.RPC("OnEventBornBrambleString", PhotonTargets.All, born_pos);
                    }

                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        [PunRPC]
        protected void OnEventBornBrambleString(Vector3 born_pos) {
            GameObject another_one = ddSystem.effectsMgr.getEffectByName(bramble_sting_prefab.name);

            // Does nothing if the effect pool returns no object or the monster is gone.
            if (null == another_one) {
                return;
            }

            if (null == this.monster) {
                return;
            }

            another_one.transform.position = born_pos;
            DamageInfo script = another_one.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            script.tag = "eDamage_collider";
            script.damage = monster.propertiesInspector.attack;
        }
    }
}
