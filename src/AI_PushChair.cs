/*
 * Makes a monster push a chair once a hero comes near, then returns control to its normal AI.
 * MonsterAI is disabled at start, and Update steps through a small state machine. The monster
 * waits for a hero within 8 units, plays the discover animation for 0.6 s while facing the hero,
 * then pushes the chair sideways for push_time seconds. At the end, or at once if the chair is
 * missing or inactive, MonsterAI is re-enabled and this component disables itself.
 */
using UnityEngine;

namespace Solvenex {
	public class AI_PushChair : MonoBehaviour {

		public Transform chair;
		private DDSystem ddSystem;
		private MonsterAI monster_ai;
		private Monster monster;
		private Transform attack_target;
		
		enum Push_State {
			NoTarget,
			Discover,
			Push,
			PushOver
		};
		private Animator animator;
		private Push_State state;
		private float discover_timer;
		public string push_stateName;
		
		public float push_time = 0.45f;
		private float push_speed = 1.0f;
		
		void Start () {
			monster = GetComponent<Monster>();
			monster_ai = GetComponent<MonsterAI>();
			monster_ai.enabled = false;
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			animator = GetComponent<Animator>();
		}
		
		void Update () {
			if (chair == null || !chair.gameObject.activeInHierarchy) {
				monster_ai.enabled = true;
				this.enabled = false;
				return;
			}
			if (state == Push_State.NoTarget) {
				attack_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8);
				if (attack_target != null) {
					animator.CrossFade("discover", 0.1f);
					discover_timer = 0.6f;
					state = Push_State.Discover;
					float dir_to_target = attack_target.localPosition.x - transform.localPosition.x;
					// A negative product means the hero is on the side opposite the monster's
					// facing, so the monster is flagged to turn.
					if (dir_to_target * monster.getDir() < 0) {
						monster.moveHandler.needTurn = true;
					}
				}
			} else if (state == Push_State.Discover) {
				discover_timer -= Time.deltaTime;
				if (discover_timer < 0) {
					animator.CrossFade(push_stateName, 0.1f);
					state = Push_State.Push;
					float dir_to_target = chair.localPosition.x - transform.localPosition.x;
					if (dir_to_target * monster.getDir() < 0) {
						monster.moveHandler.needTurn = true;
					}
				}
			} else if (state == Push_State.Push) {
				// direct points from the monster toward the chair. Both move by the same step, so
				// the gap between them stays constant; at push_speed 1 and the default 0.45 s they
				// travel about 0.45 units.
				int direct = 1;
				if (chair.localPosition.x < transform.localPosition.x) {
					direct = -1;
				}
				Vector3 pos = transform.localPosition;
				pos.x += push_speed * direct * Time.deltaTime;
				transform.localPosition = pos;
				pos = chair.localPosition;
				pos.x += push_speed * direct * Time.deltaTime;
				chair.localPosition = pos;
				// push_time is used up rather than reset, so the push happens once per component.
				push_time -= Time.deltaTime;
				if (push_time < 0) {
					animator.CrossFade("idle", 0.1f);
					// The AI resumes with the hero found during discovery as its target.
					state = Push_State.PushOver;
					monster_ai.enabled = true;
					monster_ai.setAttackTarget(attack_target);
					this.enabled = false;
				}
			}
		}
	}
}
