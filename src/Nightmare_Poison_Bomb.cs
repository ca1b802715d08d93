/*
 * Flies a bomb in an arc from its start to a target point, then spawns a poison puddle there. The
 * target comes from ExtraObjGenerator if it was called before Start, otherwise Start picks a
 * random hero or a point ahead. Start derives arc height A and phase K from the distance and slows
 * short throws; Update moves the body straight toward the target while lifting the visible child
 * along a sine curve.
 */
using UnityEngine;

namespace Solvenex
	{
	public class Nightmare_Poison_Bomb : FlyingObj //磷火
	{
		[SerializeField]
		private GameObject poison_puddle;
		private float start_dist;
		[System.NonSerialized] public Vector3 target_pos; 
		private bool isBombed = false;
		public float start_height = 1f;
		private float fly_height_factor = 0.2f;
		private float move_speed = 5f;
		private float A;
		private float K;
		private bool isInit = false;

		protected override void Start()  // 在start的过程中才能获取随机的位置来变其他变量
		{
			base.Start ();

			// Skipped when ExtraObjGenerator already set a target; otherwise a discovered hero
			// within 30, or 8 units ahead in the facing direction.
			if (!isInit) {
				Transform target_trans = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 30f);
				if (target_trans != null) {
					target_pos = target_trans.position;
				} else {				
					target_pos = this.transform.position + new Vector3 (8 * m_ent.getDir (), 0, 0);
				}
			}

			startPos = transform.localPosition;
			target_pos.y = target_pos.y - 0.15f;
			start_dist = MyMath.Distance (startPos, target_pos);
			Vector3 noumeonLocalPos = noumenon.localPosition;
			noumeonLocalPos.y = start_height;
			noumenon.localPosition = noumeonLocalPos;

			// K makes the sine start at start_height: A·sin(π·K/(K+d)) = start_height. For d=10:
			// A=3, alpha≈0.108, K≈1.21; at dist 0 the sine reaches π, so the height lands at 0.
			A = start_dist * fly_height_factor + start_height;
			float alpha = Mathf.Asin (start_height / A) / Mathf.PI;
			K = alpha * start_dist / (1 - alpha);         // 应当是判断飞向远方的磷火，不然距离近的时候飞的过快

			// Speed scales linearly below 5 units: d=2 gives 5 − 5·3/5 = 2.
			if (start_dist < 5) {
				move_speed -= move_speed * (5 - start_dist) / 5;
			}

			if (target_pos.x > this.transform.localPosition.x) {
				m_ent.changeDir (1);
			} else {
				m_ent.changeDir (-1);
			}
		}

		protected override void Update()
			{
				base.Update();
				
			if (!isBombed) {
				// The step is capped at the remaining offset, so the bomb never overshoots the
				// target.
				Vector3 offset = target_pos - transform.localPosition;
				offset = Vector3.ClampMagnitude(offset.normalized * move_speed * Time.deltaTime, offset.magnitude);
				transform.localPosition = transform.localPosition + offset;
				
				float dist = MyMath.Distance (target_pos, transform.localPosition);
				// Progress runs from K/(K+d) at launch to 1 on arrival, tracing the arc set up in
				// Start.
				float start_height_offest = A * Mathf.Sin(Mathf.PI * ((K + start_dist - dist) / (K + start_dist)));
				Vector3 noumeonLocalPos = noumenon.localPosition;
				noumeonLocalPos.y = start_height_offest;
				noumenon.localPosition = noumeonLocalPos;	

				// The step is clamped to the remaining distance, so the 0.1 threshold is reached;
				// isBombed stops further movement and a second puddle.
				if (dist < 0.1f) {
					animator.CrossFade ("explode", 0.1f);
					// Reparented to the temp layer after creation, so the puddle does not move
					// with the bomb.
					GameObject puddle = Instantiate (poison_puddle, transform);
					puddle.transform.SetParent (ddSystem.stageCtrl.cur_stage.temp_objs_layer);
					puddle.transform.position = transform.position + new Vector3 (0, -0.05f, 0);
					puddle.GetComponent<Animator> ().Play ("Base Layer.start");
					isBombed = true;
				}
			}
		}

		/// <summary>
		/// Takes the generator's current attack target and sets isInit so Start keeps it; a null
		/// generator is only logged.
		/// </summary>
		public override void ExtraObjGenerator(Transform generator)
		{		
			base.ExtraObjGenerator (generator);
			if (generator == null) {
				Debug.Log ("nightmareBomb obj generator is null");
			} else {
				MonsterAI monsterAI = generator.GetComponent<MonsterAI> ();
				if (monsterAI != null) {
					Transform target = monsterAI.getAttackTarget ();
					if (target != null) {
						target_pos = target.position;
						isInit = true;
					}
				}
			}
		}
	}
}
