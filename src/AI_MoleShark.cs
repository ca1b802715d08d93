/*
 * Runs a burrowing monster. On the surface it wanders, rests or backs away from a hero. Its skill
 * sends it underground, where it chases the target with rising speed and surfaces in a dash attack
 * once close. attack() starts the burrow and a coroutine that arms the dash 1.5 seconds later, and
 * move() reads the underground flag each frame to choose between surface moves and the chase. The
 * body sprites get a ground-line height each frame, and dash and animation changes reach other
 * clients by Photon RPC.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class AI_MoleShark : MonsterAI
	{
		Transform body;
		Transform hide_sign;

		bool isMoveUnderground = false;
		float move_underground_speed = 0f;
		bool isCanDashAtk = false;

		public AI_MoleShark(){}

		protected override void Start(){
			base.Start ();

			this.body = this.transform.Find ("noumenon/body");
			this.hide_sign = this.transform.Find ("noumenon/groundCov");
			// Skill cooldown; the dash attack resets skill_timer to this value. About half of
			// spawns start with the skill ready, since Random.Range(0,10) returns 0–9 and only 0–4
			// pass.
			this.skill_rate = 6f;
			if (UnityEngine.Random.Range (0, 10) < 5) {
				this.doSkill = true;
			}
			this.monster.MaxEstimatespeed = 10f;
		}

		protected override void Update(){
			base.Update ();
			// Viewport Y is 0 at the bottom of the screen and 1 at the top, so each body material
			// receives the ground cover's screen height every frame.
			Vector3 pos = Camera.main.WorldToViewportPoint (this.hide_sign.position);
			float underground_y = pos.y;
			this.SetClipY (this.body, underground_y);
		}

		/// <summary>
		/// Walks the whole hierarchy under t depth-first, so every nested sprite gets the value.
		/// Reading sr.material gives each renderer its own material instance, so the value is not
		/// written into the shared asset.
		/// </summary>
		private void SetClipY(Transform t, float y){
			SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
			if (sr != null) {
				sr.material.SetFloat ("_Down_y", y);
			}
			for (int i = 0; i < t.childCount; ++i) {
				Transform child = t.GetChild (i);
				this.SetClipY (child, y);
			}
		}

		protected override void resetTarget () {
			base.resetTarget ();
			if (null == this.attack_target) {
				// With no current target it takes the nearest hero within 8.5. Otherwise it
				// switches only if a random discovered hero lies within 5, and keeps the old
				// target if none does.
				this.attack_target = MyAI.getNearestTransform (this.hero_layer.transform, this.transform, 8.5f);
			} else {
				Transform new_target = MyAI.getRandomTransformDiscovered (this.hero_layer.transform, this.transform, 5f);
				if (null != new_target) {
					this.attack_target = new_target;
				}
			}
		}

		protected override void discoverTarget () {
			base.discoverTarget();
			this.reset_target_time = 2f; 
		}

		protected override void move(){
			base.move ();

			if (!this.isMoveUnderground) {
				if (this.m_moveType == MonsterMoveType.None) {
					// About one choice in ten is a short rest. A hero closer than 2 makes it back
					// off; otherwise it closes in.
					if (UnityEngine.Random.Range (0, 10) == 0) {
						this.beginRest (UnityEngine.Random.Range (0.2f, 1.5f));
					} else if (this.dist_2_target < 2f) {
						this.beginMoveAwayForTarget (UnityEngine.Random.Range (0.5f, 1f), 5f, UnityEngine.Random.Range (0f, 0.15f));
					} else {
						this.beginMoveToTargetYPrefered (2f, 5, 2f);
					}
				}
			} else {
				bool isRun = this.monsterAnim.run ();
				if (isRun) {
					// Speed ramps up by 2 per second from 0, which is reset when the skill
					// animation ends. It stops growing once it reaches 8, so one frame's step can
					// overshoot that value.
					if (this.move_underground_speed < 8f) {
						this.move_underground_speed += Time.deltaTime * 2f;
					}
					Vector2 newOff = MyAI.moveToTargetYPreferred (this.attack_target, this.transform, this.move_underground_speed, 3);
					// The offsets are added to rather than replaced, so the chase stacks on
					// whatever the base move wrote this frame.
					this.monster.moveHandler.offset_x += newOff.x;
					this.monster.moveHandler.offset_y += newOff.y;
					if (newOff.x * this.monster.getDir () < 0f) {
						this.monster.moveHandler.needTurn = true;
					}
				}
			}
		}

		protected override void attack(){
			base.attack ();
			if (!this.monsterAnim.isRun ()) {
				if(this.doAttack && dist_2_target < this.monster.AttackDis && this.diff_y_abs < 0.2f && this.monsterAnim.isCanAtk()){
					this.doAttack = false;
					this.turnToTarget ();
					this.monsterAnim.attack0 ();
				} else if (this.doSkill && dist_2_target < 8f && dist_2_target > 2f && this.monsterAnim.isCanSkill ()) {
					this.doSkill = false;
					this.turnToTarget ();
					this.monsterAnim.skill ();

					this.isCanDashAtk = false;
					this.isMoveUnderground = true;
					this.m_moveType = MonsterMoveType.None;
					this.StartCoroutine (this.CanDashAtkDelay ());
				}
			} else if(this.isCanDashAtk && this.dist_2_target < 0.15f){
				this.isMoveUnderground = false;
				this.doAttack = false;
				this.doSkill = false;
				this.skill_timer = this.skill_rate;
				this.monsterAnim.dashAttack ();
				this.beginRest(UnityEngine.Random.Range(0.2f, 1f));
			}

			// In the dash front phase, the dash keeps the facing on x and takes the current height
			// gap to the target on y, then sends it to the other clients. attack_target must be
			// set at this point.
			if (this.monster.isDashFont) {
				Vector2 new_dash_dir = Vector2.zero;
				new_dash_dir.x = this.monster.getDir ();
				new_dash_dir.y = this.attack_target.position.y - this.transform.position.y;
				this.monster.dash_dir = new_dash_dir;
				monster.photonView.RPC ("RpcSetDashDirInDashFront", PhotonTargets.Others, this.monster.dash_dir);
			}

			// Once the skill animation passes 70 percent, force the run state locally and on all
			// clients, and restart the underground speed from 0.
			if (!this.monsterAnim.isNotInState("skill") && this.monsterAnim.cur_stateInfo.normalizedTime > 0.7f && this.monster.IsAlive) {
				this.monsterAnim.animator.Play ("run");
				this.move_underground_speed = 0f;
				photonView.RPC ("OnEventPlayAnimatorState", PhotonTargets.All, "run", 0f);
			}
		}

		IEnumerator CanDashAtkDelay(){
			// If the monster is not in the run state after 1.5 seconds, the burrow is cancelled
			// instead of arming the dash.
			yield return new WaitForSeconds (1.5f);
			if (this.monsterAnim.isRun ()) {
				this.isCanDashAtk = true;
			} else {
				this.isMoveUnderground = false;
			}
		}

		/// <summary>
		/// An argument of 0 turns off the body's box collider and the shadow's move collision
		/// detector and turns on its wall detector; any other value swaps them back. Both paths ask
		/// the move handler to reset its direction.
		/// </summary>
		[DoNotRenameAttribute]
		void EvtSetCanBeAtked(int canBeAtked){
			if (canBeAtked == 0) {
				this.monster.transform.Find ("noumenon").GetComponent<BoxCollider2D> ().enabled = false;
				this.monster.transform.Find ("shadow").GetComponent<MoveCollideDetector> ().enabled = false;
				this.monster.transform.Find ("shadow").GetComponent<MoveWallCollideDetector> ().enabled = true;
				this.monster.moveHandler.needResetDir = true;
			} else {
				this.monster.transform.Find ("noumenon").GetComponent<BoxCollider2D> ().enabled = true;
				this.monster.transform.Find ("shadow").GetComponent<MoveCollideDetector> ().enabled = true;
				this.monster.transform.Find ("shadow").GetComponent<MoveWallCollideDetector> ().enabled = false;
				this.monster.moveHandler.needResetDir = true;
			}
		}

		[PunRPC]
		protected void OnEventPlayAnimatorState(string state, float normalized){
			this.monsterAnim.animator.Play (state, 0, normalized);
		}

	}
}
