/*
 * Drives a replacement animal that covers a creature for a limited time. setup must run first: it
 * records the creature, hides its "body" child and collects its sprite renderers, and only then
 * does Update start following the creature. Each frame Update keeps this object on the creature.
 * Where animal_ent.IsOwner holds, it also mirrors the creature's animator states onto this
 * object's animator and counts down the duration, while LateUpdate keeps every collected renderer
 * disabled. recoverCreature turns the originally visible renderers back on and broadcasts
 * AnimalOver, and OnDestroy calls it if it has not already run.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class BecomeAnimalCtrl : MonoBehaviour {
        public float duration;
        private float animal_timer;

        /// <summary>
        /// Average seconds between shouts; zero or less disables shouting entirely.
        /// </summary>
        public float shout_intercal;
        private float shout_timer;

        public float animal_move_speed;
        /// <summary>
        /// Set by setup; if it becomes null after setup, Update ends the transformation.
        /// </summary>
        [System.NonSerialized]
        public Creature origin_creature;

        private DDSystem ddSystem;
        private Entity animal_ent;
        private Animator origin_animator,animal_animator;

        /// <summary>
        /// sr_all_list holds every SpriteRenderer under the creature and is hidden each frame;
        /// sr_list holds only those enabled at setup and is what recoverCreature turns back on.
        /// </summary>
        private List<SpriteRenderer> sr_list,sr_all_list;
        /// <summary>
        /// isAnimalStart is set once by setup; isAnimalOver stops both the per-frame logic and the
        /// renderer hiding.
        /// </summary>
        private bool isAnimalStart, isAnimalOver;
        private bool isRecovered;

        private Vector3 lastFrame_pos;
        private Transform body;

        void Start() {
            animal_animator = GetComponent<Animator>();
            animal_ent = GetComponent<Entity>();

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
        }

        public void setup(Creature c) {
            this.origin_creature = c;
            this.origin_animator = c.GetComponent<Animator>();
            sr_list = new List<SpriteRenderer>();
            sr_all_list = new List<SpriteRenderer>();
            // Only a child named "body" of NoumenonTransform is deactivated; if there is none, the
            // creature is covered only by the renderer hiding in LateUpdate.
            this.body = c.NoumenonTransform.Find("body");
            if(this.body != null) {
                this.body.gameObject.SetActive(false);
            }
            // Inactive children are still walked, and a renderer's enabled flag does not depend on
            // its object being active, so renderers under the hidden body also land in sr_list.
            setup_sr_list(c.transform);

            isAnimalStart = true;
            transform.position = origin_creature.transform.position;

            if (c is HeroBase) {
                // Heroes stay transformed for half as long, e.g. a duration of 10 s becomes 5 s.
                duration *= 0.5f;
            }
        }

        void Update() {
            // The creature was destroyed while transformed: end once and tell this object's
            // components to remove themselves through the DestorySelf message.
            if (isAnimalStart && !isAnimalOver && origin_creature == null) {
                isAnimalOver = true;
                BroadcastMessage("DestorySelf");
                return;
            }

            // Nothing runs before setup or after the transformation has ended.
            if (origin_creature == null) {
                return;
            }
            if (isAnimalOver) {
                return;
            }
            if (isAnimalStart && origin_creature != null) {
                Vector3 pos = origin_creature.transform.position;
                // Sit 0.05 units below the creature and face the same way it does.
                pos.y -= 0.05f;
                transform.position = pos;
                animal_ent.changeDir(origin_creature.getDir());
            }

            // cur_state is read once at the top, so every later check in this block sees the
            // animal's state from the start of the frame, not the result of a Play issued earlier
            // in the block.
            if (!isAnimalOver && isAnimalStart && animal_ent.IsOwner) {
                AnimatorStateInfo creature_state = origin_animator.GetCurrentAnimatorStateInfo(0);
                AnimatorStateInfo cur_state = animal_animator.GetCurrentAnimatorStateInfo(0);
                // lastFrame_pos is saved at the end of this block; a changed position switches
                // idle to move, no change switches move back to idle, and other states are left
                // alone.
                if(lastFrame_pos != transform.position) {
                    if(cur_state.fullPathHash == Animator.StringToHash("Base Layer.idle")) {
                        animal_animator.Play("move");
                    }
                }
                else {
                    if(cur_state.fullPathHash == Animator.StringToHash("Base Layer.move")) {
                        animal_animator.Play("idle");
                    }
                }

                shout_timer -= Time.deltaTime;
                if(shout_timer < 0 && cur_state.fullPathHash == Animator.StringToHash("Base Layer.idle") && shout_intercal > 0) {
                    // The next shout comes after 80% to 120% of shout_intercal, e.g. 3 s gives 2.4
                    // to 3.6 s; a shout only starts from idle.
                    shout_timer = Random.Range(shout_intercal*0.8f, shout_intercal * 1.2f);
                    animal_animator.Play("shout");
                }

                // Mirror a dying creature unless the animal is already dying or knocked down;
                // either of the creature's two hit states maps to the animal's single beAttacked
                // state.
                if (creature_state.fullPathHash == Animator.StringToHash("Base Layer.die") && cur_state.fullPathHash != Animator.StringToHash("Base Layer.die")
                    && cur_state.fullPathHash != Animator.StringToHash("Base Layer.beKnockedDown")) {
                    animal_animator.Play("die");
                } else if (creature_state.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA") || creature_state.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB")) {
                    if (cur_state.fullPathHash != Animator.StringToHash("Base Layer.beAttacked")) {
                        animal_animator.Play("beAttacked");
                    }
                }

                if (cur_state.fullPathHash != Animator.StringToHash("Base Layer.die")
                    && origin_creature.IsFellDown && cur_state.fullPathHash != Animator.StringToHash("Base Layer.beKnockedDown")) {
                    animal_animator.Play("beKnockedDown");
                }

                // A dead creature forces the timer to the full duration, so the end check below
                // fires in this same frame.
                if (origin_creature != null && !origin_creature.IsAlive) {
                    animal_timer = duration;
                }
                animal_timer += Time.deltaTime;
                // Time up: end with a die animation, but not while die or beKnockedDown is
                // current; in that case the check repeats next frame.
                if (animal_timer >= duration && cur_state.fullPathHash != Animator.StringToHash("Base Layer.die")
                    && cur_state.fullPathHash != Animator.StringToHash("Base Layer.beKnockedDown")) {
                    isAnimalOver = true;
                    animal_animator.Play("die");
                }
                // A creature that got back up while the animal lies knocked down makes the animal
                // die rather than stand again.
                if (!origin_creature.IsFellDown && cur_state.fullPathHash == Animator.StringToHash("Base Layer.beKnockedDown")) {
                    animal_animator.Play("die");
                }

                lastFrame_pos = transform.position;
            }
        }

        private void LateUpdate() {
            if (!isAnimalOver && isAnimalStart) {
                // Runs after animation every frame, so any collected renderer switched on during
                // the frame is off again when drawn. Once isAnimalOver is set the hiding stops,
                // but the renderers stay off until recoverCreature enables them.
                for (int i = 0; i < sr_all_list.Count; ++i) {
                    var sr = sr_all_list[i];
                    if (sr != null) {
                        sr.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk of t and all its descendants, adding each SpriteRenderer to
        /// sr_all_list, and also to sr_list if it is enabled right now.
        /// </summary>
        private void setup_sr_list(Transform t) {
            SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
            if(sr != null) {
                sr_all_list.Add(sr);
                if (sr.enabled) {
                    sr_list.Add(sr);
                }
            }
            for(int i = 0; i < t.childCount; ++i) {
                Transform temp = t.GetChild(i);
                setup_sr_list(temp);
            }
        }

        public void SetAnimalOver() {
            // Does not end the transformation at once; Update's timer check ends it on the next
            // frame where animal_ent.IsOwner holds.
            animal_timer = duration;
        }

        //该函数供变身逻辑代码反射调用
        [DoNotRename]
        private void recoverCreature() {
            // Sets isAnimalOver first, so LateUpdate stops hiding renderers, and isRecovered, so
            // OnDestroy does not restore a second time.
            isAnimalOver = true;
            isRecovered = true;
            // Only renderers that were enabled at setup come back; any that were already off
            // before the transformation stay off.
            if(sr_list != null) {
                for (int i = 0; i < sr_list.Count; ++i) {
                    var sr = sr_list[i];
                    if (sr != null) {
                        sr.enabled = true;
                    }
                }
            }
            if(body != null) {
                body.gameObject.SetActive(true);
            }
            // BroadcastMessage reaches this object and its children, not the creature.
            BroadcastMessage("AnimalOver");
        }

        private void OnDestroy() {
            // Restore on destruction unless already restored; if the timer ended the
            // transformation and the creature is gone, nothing is restored.
            if (!isRecovered && (!isAnimalOver || origin_creature != null)) {
                recoverCreature();
            }
        }
    }

}
