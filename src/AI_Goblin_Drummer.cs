/*
 * Runs a drummer goblin that cycles between a drumming phase and a moving phase. Each attack
 * animation it starts while drumming buffs every other goblin under the stage's monster layer,
 * raising move speed by 1.3 and animation speed by 1.25. It also tells every client to attach the
 * inspire effect to that goblin's head. The inspired_goblins list keeps a goblin from being buffed
 * twice. When the drummer is destroyed, recoverNormal finds those effects by name, removes them
 * and divides the buffs back out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Goblin_Drummer : MonsterAI
    {
        private enum GoblinDrummerState
        {
            Drum,
            Move,
        }

        /// <summary>
        /// Prefab attached to each inspired goblin's head. recoverNormal also uses its name to find
        /// those copies again.
        /// </summary>
        public GameObject inspire_effect_prefab = null;

        private GoblinDrummerState m_goblinDrummerState;
        private float move_timer;
        /// <summary>
        /// Starts at 4, so the first drumming phase lasts 4 seconds. Later phases draw 2 to 5
        /// seconds.
        /// </summary>
        private float drumming_timer = 4;

        /// <summary>
        /// Monsters already buffed by this drummer. It is checked before buffing, so drumming again
        /// never stacks the 1.3 and 1.25 multipliers.
        /// </summary>
        private List<Monster> inspired_goblins;
        protected override void Start()
        {
            base.Start();
            inspired_goblins = new List<Monster>();
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // With no target yet, only heroes within 10 are picked up. Once a target exists, the
            // nearest hero is chosen with no radius argument.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform);
            }
        }

        protected override void move()
        {
            base.move();

            if (MonsterMoveType.Stand == m_moveType)
            {
                // Random.Range with int arguments excludes the maximum, so the second argument is
                // 3 to 8.
                beginMoveAroundForTargetOneSideAnotherWay(2, UnityEngine.Random.Range(3, 9), 0.2f);
            }
        }

        protected override void attack()
        {
            base.attack();

            if (GoblinDrummerState.Drum == m_goblinDrummerState)
            {
                // This branch does not test doAttack. Whenever the animator allows an attack
                // during the drum phase, the drummer plays attack0 and runs another inspire pass.
                if (monsterAnim.isCanAtk())
                {
                    doAttack = false;
                    monsterAnim.attack0();

                    inspireGoblins();
                }

                // Each drum-phase frame counts the timer down, whether or not an attack played.
                // Example: after 4 s the phase switches to Move for 0.5 to 2 s.
                drumming_timer -= Time.deltaTime;
                if (drumming_timer < 0)
                {
                    move_timer = UnityEngine.Random.Range(0.5f, 2);
                    m_goblinDrummerState = GoblinDrummerState.Move;
                }
            }
            else
            {
                move_timer -= Time.deltaTime;
                if (move_timer < 0)
                {
                    // Back in Drum, the next phase length is drawn from 2 to 5 s.
                    drumming_timer = UnityEngine.Random.Range(2f, 5);
                    m_goblinDrummerState = GoblinDrummerState.Drum;
                }
            }
        }

        [DoNotRenameAttribute]
        void showPon(int dir)
        {
            // Places the SE_Pon effect 0.1 below the drummer and lifts each of its children to a
            // local y of 0.4.
            GameObject obj = ddSystem.effectsMgr.getEffectByName("SE_Pon");
            Vector3 pos = transform.localPosition;
            pos.y -= 0.1f;
            obj.transform.localPosition = pos;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform ochild = obj.transform.GetChild(i);

                Vector3 opos = ochild.localPosition;
                opos.y = 0.4f;

                ochild.localPosition = opos;
            }

            // The requested dir is multiplied by the monster's facing. Example: dir -1 while
            // facing -1 gives 1, the unmirrored branch. Any other product takes the mirrored
            // branch, with z scale -1 and a 180° turn about y.
            dir *= monster.getDir();
            if (dir == 1)
            {
                Vector3 scale = obj.transform.localScale;
                scale.z = 1;
                obj.transform.localScale = scale;
                Quaternion q = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                obj.transform.localRotation = q;
                obj.GetComponent<Entity>().changeDir(1);
            }
            else
            {
                Vector3 scale = obj.transform.localScale;
                scale.z = -1;
                obj.transform.localScale = scale;
                Quaternion q = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                obj.transform.localRotation = q;
                obj.GetComponent<Entity>().changeDir(-1);
            }
        }

        void OnDestroy()
        {
            // Reverses the buffs when the drummer object goes away.
            recoverNormal();
        }

        private void inspireGoblins()
        {
            Transform monster_root = ddSystem.stageCtrl.cur_stage.monster_layer;
            for (int i = 0; i < monster_root.childCount; i++)
            {
                Transform ochild = monster_root.GetChild(i);
                // string.Contains is case-sensitive, and the drummer's own transform is skipped.
                if (ochild.name.Contains("goblin") && ochild != transform)
                {
                    Monster m = ochild.GetComponent<Monster>();
                    if (!inspired_goblins.Contains(m))
                    {
                        m.moveSpeed_factor *= 1.3f;
                        inspired_goblins.Add(m);
                        m.multiplyAnimSpeedFactor(1.25f);
                        // The RPC goes out on the drummer's view to all clients, including this
                        // one. It carries the buffed monster's view ID so each client can find
                        // that monster.
                        photonView.RPC("OnEventSetInspireEffect", PhotonTargets.All, m.photonView.viewID);
                    }
                }
            }
        }
        [PunRPC]
        protected void OnEventSetInspireEffect(int netId)
        {
            PhotonView photonView = PhotonView.Find(netId);
            if (photonView != null)
            {
                var effect_obj = UnityEngine.Object.Instantiate(inspire_effect_prefab);
                // Keeps the prefab's name instead of the instantiated "(Clone)" name.
                // recoverNormal looks the effect up by exactly this name.
                effect_obj.transform.name = inspire_effect_prefab.transform.name;
                // Setting parent directly keeps the world transform. That is why local position,
                // scale and rotation are set again from the prefab's values afterwards.
                effect_obj.transform.parent = photonView.transform.Find("noumenon/body/head");
                effect_obj.transform.localPosition = new Vector3(0.2f, 0.75f, -0.25f);
                effect_obj.transform.localScale = inspire_effect_prefab.transform.localScale;
                effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
            }
        }

        private void recoverNormal()
        {
            // During teardown the system, stage controller or current stage may already be gone.
            // In that case nothing is looked up or reversed.
            if (ddSystem == null)
            {
                return;
            }

            if (ddSystem.stageCtrl == null)
            {
                return;
            }

            if (ddSystem.stageCtrl.cur_stage == null)
            {
                return;
            }

            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                var monster_trans = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i);
                if (monster_trans != null)
                {
                    // Goblins are matched through the effect child under noumenon/body/head, not
                    // through inspired_goblins. Any goblin carrying an effect of that name is
                    // affected.
                    Transform effect = monster_trans.Find("noumenon/body/head/" + inspire_effect_prefab.transform.name);
                    if (effect != null)
                    {
                        UnityEngine.Object.Destroy(effect.gameObject);
                        Monster monster = monster_trans.GetComponent<Monster>();
                        // The effect is destroyed in every case, but speeds are restored only when
                        // the monster's view is active. Multiplying by 0.8 undoes the 1.25 buff,
                        // since 1.25 × 0.8 = 1.
                        if (monster.photonView.isActived)
                        {
                            monster.multiplyAnimSpeedFactor(0.8f);
                            monster.moveSpeed_factor /= 1.3f;
                        }
                    }
                }
            }
        }
    }
}
