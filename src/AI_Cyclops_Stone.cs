/*
 * Cyclops that throws one of four projectile kinds, chosen once after spawn and kept the same on
 * every client. Start waits 0.2 s. The master client then draws a random seed and sends it to all
 * clients by RPC, and each client seeds Unity's Random with it so all draw the same kind.
 * RpcPickAtkType shows the matching held prop and sets the Extra_DamageObject prefab. Outside a
 * fixed month and day window the kind is one of the three regular ones, and inside it the
 * ChristmasPresent kind is used. Movement keeps a middle distance, and attack0 fires when level
 * with the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
    public class AI_Cyclops_Stone : AI_Cyclops_Basic {
        private enum Atk_Type { Crystal_Blue, Crystal_Purple, Rock, ChristmasPresent }

        public Transform rock;
        public Transform crystal_purple;
        public Transform crystal_blue;
        public Transform christmasPresent;

        public GameObject bullet_rock_prefab;
        public GameObject bullet_crystalP_prefab;
        public GameObject bullet_crystalB_prefab;
        public GameObject bullet_christmasPresent_prefab;

        private Extra_DamageObject m_extraObj;

        protected override void Start() {
            base.Start();
            this.m_extraObj = GetComponent<Extra_DamageObject>();
            StartCoroutine(PickRandomAtkTypeDelay());
        }

        [PunRPC]
        protected void OnEventPickRandomAtkType(int seed) {
            if (!IsChristmas()) {
                // With the shared seed, Range(0, 3) yields the same 0, 1 or 2 everywhere. Each
                // value maps to one regular kind. The seed also sets the global generator for
                // later Random calls.
                Random.InitState(seed);
                int r = Random.Range(0, 3);
                if (r == 0) {
                    RpcPickAtkType(Atk_Type.Crystal_Blue);
                }
                else if (r == 1) {
                    RpcPickAtkType(Atk_Type.Crystal_Purple);
                }
                else {
                    RpcPickAtkType(Atk_Type.Rock);
                }
            }
            else {
                RpcPickAtkType(Atk_Type.ChristmasPresent);
            }
        }

        /// <summary>
        /// Starts true, then clears for a month outside the start-to-end range, a day before
        /// start_day in the start month, or a day after end_day in the end month. The start_month
        /// &gt; end_month branch serves windows that wrap over the year end, excluding only the
        /// months strictly between end and start. The current date comes from the local clock.
        /// </summary>
        bool IsChristmas() {
            var start_month = 12;
            var start_day = 22;
            var end_month = 12;
            var end_day = 30;

            var isChristmasEvent = true;
            int day = System.DateTime.Now.Day;
            int month = System.DateTime.Now.Month;

            if (start_month > end_month) {
                if (month > end_month && month < start_month) {
                    isChristmasEvent = false;
                }
            }
            else {
                if (month < start_month || month > end_month) {
                    isChristmasEvent = false;
                }
            }

            if (month == start_month && day < start_day) {
                isChristmasEvent = false;
            }

            if (month == end_month && day > end_day) {
                isChristmasEvent = false;
            }

            return isChristmasEvent;
        }

        IEnumerator PickRandomAtkTypeDelay() {
            yield return new WaitForSeconds(0.2f);
            EvtPickRandomAtkType();
        }

        protected override void resetTarget() {
            base.resetTarget();
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else {
                // A non-null random discovered hero within 5 replaces the target, and null keeps
                // it.
                Transform temp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5);
                if (null != temp) {
                    attack_target = temp;
                }
            }
        }

        protected override void discoverTarget() {
            base.discoverTarget();
            reset_target_time = 2f;
        }

        protected override void move() {
            base.move();

            switch (m_moveType) {
                case MonsterMoveType.None: {
                    // 10% rest. Otherwise it approaches beyond 6 units, backs off under 3, and
                    // circles in between, which tends to hold a 3 to 6 unit gap.
                    int tmp_rand = Random.Range(0, 10);
                    if (tmp_rand == 0) {
                        beginRest(Random.Range(0.3f, 1.2f));
                    }
                    else if (dist_2_target > 6f) {
                        beginMoveToTargetYPrefered(2f, 5, 4f);
                    }
                    else if (dist_2_target < 3f) {
                        beginMoveAwayTargetXAwayYNear(Random.Range(1f, 2f));
                    }
                    else {
                        beginMoveAroundForTargetOneSideAnotherWay(2f, 5, 0.12f);
                    }
                    break;
                }

            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove(2);
            }
        }

        protected override void attack() {
            base.attack();

            // Fires when the y gap is under 0.2 and the x gap over 1.5, and 40% of shots are
            // followed by a rest.
            if (doAttack
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.2f
                && diff_x_abs > 1.5f
                && monsterAnim.isCanAtk()) {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();
                if (Random.Range(0, 10) < 4) {
                    beginRest(Random.Range(0.3f, 1f));
                }
            }
        }

        [DoNotRename]
        void EvtPickRandomAtkType() {
            // Only the master draws. The RPC targets All, so the master picks through the same
            // OnEventPickRandomAtkType path as everyone else.
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            // The int overload of Range excludes its maximum, so seeds fall from int.MinValue + 1
            // to int.MaxValue - 2.
            photonView.RPC("OnEventPickRandomAtkType", PhotonTargets.All,
                Random.Range(int.MinValue + 1, int.MaxValue - 1));
        }

        void RpcPickAtkType(Atk_Type t) {
            // Each case leaves exactly one of the four props active, with extra_damageObject set
            // to the matching bullet prefab.
            switch (t) {
                case Atk_Type.Crystal_Blue: {
                    crystal_blue.gameObject.SetActive(true);
                    crystal_purple.gameObject.SetActive(false);
                    rock.gameObject.SetActive(false);
                    christmasPresent.gameObject.SetActive(false);
                    m_extraObj.extra_damageObject = bullet_crystalB_prefab;
                    break;
                }
                case Atk_Type.Crystal_Purple: {
                    crystal_blue.gameObject.SetActive(false);
                    crystal_purple.gameObject.SetActive(true);
                    rock.gameObject.SetActive(false);
                    christmasPresent.gameObject.SetActive(false);
                    m_extraObj.extra_damageObject = bullet_crystalP_prefab;
                    break;
                }
                case Atk_Type.Rock: {
                    crystal_blue.gameObject.SetActive(false);
                    crystal_purple.gameObject.SetActive(false);
                    rock.gameObject.SetActive(true);
                    christmasPresent.gameObject.SetActive(false);
                    m_extraObj.extra_damageObject = bullet_rock_prefab;
                    break;
                }
                case Atk_Type.ChristmasPresent: {
                    crystal_blue.gameObject.SetActive(false);
                    crystal_purple.gameObject.SetActive(false);
                    rock.gameObject.SetActive(false);
                    christmasPresent.gameObject.SetActive(true);
                    m_extraObj.extra_damageObject = bullet_christmasPresent_prefab;
                    break;
                }
            }
        }
    }
}
