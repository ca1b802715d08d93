/*
 * Controls a guard skull that, on the master client, swaps itself for a warrior prefab once,
 * either at death or when accumulated hard-value hits reach a threshold. Start raises that
 * threshold by half when more than one hero is present. Each swap spawns the warrior through
 * Photon, places it at this monster's position with the same facing, and breaks this object. move
 * and attack pick approaches and swings from single random rolls.
 */
using UnityEngine;

namespace Solvenex
{
    using OPS.Obfuscator.Attribute;

    public class AI_Skull_BronzeGuard : AI_Skull_Basic
    {
        public GameObject BronzeWarrior_prefab;
        /// <summary>
        /// A latch that limits the swap to one per instance, whichever trigger comes first.
        /// </summary>
        private bool isCastWarrior;
        /// <summary>
        /// For example, 20 becomes 30 with two or more heroes; the result is truncated by the int
        /// cast.
        /// </summary>
        public int hardValue_forShield;
        /// <summary>
        /// A running total that only the hard-value handler raises and only a swap clears.
        /// </summary>
        private int hardValue_total;
        protected override void Start()
        {
            base.Start();
            if(ddSystem.heros.Count > 1)
            {
                hardValue_forShield = (int)(hardValue_forShield*1.5f);
            }

        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 8f);
            } else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 18f);
            }
        }
        protected override void Update()
        {
            // The death trigger is checked before base.Update, and the later threshold trigger
            // after it. Only the master client spawns the warrior because
            // PhotonNetwork.Instantiate creates it for every client.
            if (!isCastWarrior && PhotonNetwork.isMasterClient && !monster.IsAlive && monster.propertiesInspector.CurrentHp <= 0) {
                isCastWarrior = true;
                hardValue_total = 0;

                // The warrior is created at (50,50,0), then reparented under this object's parent
                // and moved onto this monster's position.
                GameObject msg = PhotonNetwork.Instantiate (BronzeWarrior_prefab.name, new Vector3(50,50,0), Quaternion.identity, 0);
                msg.transform.parent = transform.parent;
                msg.transform.position = transform.position;
                msg.GetComponent<Animator> ().CrossFade ("beAttackedA", 0.1f);
                msg.GetComponent<Monster> ().changeDir (monster.getDir());
                GetComponent<BreakableEntity> ().Break (monster.getDir (), 1);
            }
            base.Update();
            // The second trigger fires while the guard is alive, once the summed hard values reach
            // the (possibly scaled) threshold.
            if (!isCastWarrior && PhotonNetwork.isMasterClient && hardValue_total>=hardValue_forShield) {
                isCastWarrior = true;
                hardValue_total = 0;
                GameObject msg = PhotonNetwork.Instantiate (BronzeWarrior_prefab.name, new Vector3(50,50,0), Quaternion.identity, 0);
                msg.transform.parent = transform.parent;
                msg.transform.position = transform.position;
                msg.GetComponent<Animator> ().CrossFade ("beAttackedA", 0.1f);
                msg.GetComponent<Monster> ().changeDir (monster.getDir());
                GetComponent<BreakableEntity> ().Break (monster.getDir (), 1);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                // One roll of 0 to 9 picks the branch. A 0 rests. Beyond 2 units, 1 to 5 walk in
                // and 6 to 9 take the three-way approach. Within 2 units, 1 to 3 back away, 4 to 7
                // circle, and 8 to 9 rest.
                int rand = Random.Range (0, 10);
                if (rand == 0) {
                    beginRest (Random.Range(0.5f, 1.5f));
                } else if (dist_2_target > 2f) {
                    if (rand < 6) {
                        beginMoveToTargetYPrefered (4f, 5, 1.2f);
                    } else {
                        beginMoveToTargetThreeWay (6f, 2.5f);
                    }
                } else {
                    if (rand < 4) {
                        beginMoveAwayForTarget (Random.Range (1f, 2f), 4f, 0.2f);
                    } else if (rand < 8) {
                        beginMoveToAround (Random.Range (0.5f, 2f), 4f, 3f);
                    } else {
                        beginRest (Random.Range (0.5f, 1f));
                    }
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            if ((dist_2_target < monster.AttackDis && diff_y_abs < 0.3f) && doAttack && monsterAnim.isCanAtk()) {
                doAttack = false;
                turnToTarget();
                int rand = Random.Range (0, 10);
                if (rand < 5) {
                    monsterAnim.attack0 ();
                } else {
                    monsterAnim.attack1 ();
                }
                beginRest (Random.Range (0.2f, 1f));
            }
        }

        private void CreatureBeAttackedHardValue(int hard_value)
        {
            // Each hard value adds to the total with no cap.
            hardValue_total += hard_value;
        }
    }
}
