/*
 * Drives a stationary mushroom enemy that plays its attack animation on a repeating timer, which
 * runs faster when the nearest hero is close, and plays its death animation once its breakable
 * health runs out.
 */
using UnityEngine;

namespace Solvenex {
	public class AI_Mashroom : MonoBehaviour {

		public int damage;
		public float shoot_interval;

		private float shoot_timer;
		
		private Transform target;
		private float target_reset_timer;
		private Animator m_animator;
		private DDSystem ddSystem;
		private BreakableEntity breakableEntity;

		private bool isDied = false;

		void Start () {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			m_animator = GetComponent<Animator>();
			breakableEntity = GetComponent<BreakableEntity>();
			// Copies the inspector damage value onto the child damage object at start.
			transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
		}
	
		void Update () {
			if (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				return;
			}
			if (ddSystem.stageCtrl.cur_stage == null) {
				return;
			}
			// Once dead, later frames do nothing.
			if (isDied) return;
			if (breakableEntity.m_blood <= 0) {
                isDied = true;
                m_animator.CrossFade("die", 0.1f);
            }

			// Both timers start at 0, so the first attack and the first target search happen on
			// the first frame after loading.
			shoot_timer -= Time.deltaTime;
			if (shoot_timer < 0) {
				m_animator.CrossFade("attack0", 0.1f);
				shoot_timer = shoot_interval;
			}

			target_reset_timer -= Time.deltaTime;
			if (target_reset_timer < 0) {
				target_reset_timer = 1.0f;
				target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform);
				if (target == null) {
					return;
				}
				Creature creature = target.GetComponent<Creature>();
				if (creature != null && !creature.IsAlive) {
					target = null;
					// A dead nearest hero is dropped and the next attack is delayed by 0.5 s.
					shoot_timer += 0.5f;
				}
			}

			if (target != null) {
				float dist = MyMath.DistanceYHalf(transform.position, target.position);
				// Within 8 units the timer runs 1.5 times as fast, and within 4 units twice as
				// fast; with shoot_interval 3, a hero 3 units away gets an attack every 1.5 s.
				if (dist < 8.0f) {
					shoot_timer -= Time.deltaTime * 0.5f;
				}
				if (dist < 4.0f) {
					shoot_timer -= Time.deltaTime * 0.5f;
				}
			}
		}
	}
}
