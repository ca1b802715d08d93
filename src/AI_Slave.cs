/*
 * Drives a melee monster on top of the MonsterAI base. Each overridden hook runs the base version
 * first, then picks a target, a movement pattern or an attack from distances and random rolls.
 * Update counts down two cooldowns that gate the attack2 and attack3 branches of attack, then
 * steers the body during certain attack animations by writing the move handler's offset_x and
 * offset_y. The animation events at the end act only on the owning client: one starts a forward
 * dash, the other chains into attack2 and resets its cooldown. While a front dash is running,
 * attack aims the dash at the target's height and sends that direction to the other clients once
 * per dash.
 */
using UnityEngine;
using Solvenex;
using System;
using System.Runtime.CompilerServices;

using OPS.Obfuscator.Attribute;

namespace Solvenex {
public class AI_Slave : MonsterAI
{
	DamageInfo d_info;

	/// <summary>
	/// True whenever the monster is not dashing, so the dash-direction RPC in attack is sent only
	/// on the first call of each dash and is then held back until the dash ends.
	/// </summary>
	bool _sync_dash_info_flag = false;

	/// <summary>
	/// Seconds left before attack3 may be chosen again; it counts down in Update, and attack checks
	/// for a value at or below zero.
	/// </summary>
	float _attack3_timer;
	float _attack3_interval = 10f;

	float _attack2_timer;
	float _attack2_interval = 6f;

	/// <summary>
	/// Steering direction kept between frames, so the aim taken early in an animation window is
	/// still used after re-aiming stops.
	/// </summary>
	Vector2 move_dir = Vector2.zero;
	/// <summary>
	/// Multiplier applied to move_dir when the offset is written to the move handler.
	/// </summary>
	float mvoe_speed = 3f;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		this.skill_rate = 5f;
		// Find returns null if this child path is missing, and the GetComponent call then throws.
		this.d_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();
		// A timer is reduced only while it is positive, so it can end slightly below zero; the <=
		// 0 checks in attack still pass.
		if (_attack3_timer > 0) {
			_attack3_timer -= Time.deltaTime;
		}
		if (_attack2_timer > 0) {
			_attack2_timer -= Time.deltaTime;
		}

		// Runs every frame after the base update, whatever attack did this frame.
		UpdateAttackingMovement ();
	}

	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			// With no target, takes the nearest hero within 9. Otherwise it may switch to a random
			// discovered hero within 10, but not during a Y-preferred run, so a charge keeps its
			// target.
			attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 9);
		}
		else {
			if (this.m_moveType != MonsterMoveType.RunToTargetYPrefered) {
				Transform new_target = MyAI.getRandomTransformDiscovered (this.hero_layer.transform, this.transform, 10);
				if (new_target != null) {
					this.attack_target = new_target;
				}
			}
		}
	}

	protected override void discoverTarget ()
	{
		base.discoverTarget();
		// Replaces whatever value the base discovery logic left in reset_target_time with 2.
		reset_target_time = 2;
	}

	protected override void move ()
	{
		base.move ();
		if (MonsterMoveType.None == this.m_moveType) {
			// Only when no pattern is active. A roll of 0–1 rests. Otherwise: an x gap over 6
			// runs, an unclear target approaches, a distance under 1.2 backs off, a roll of 2–7
			// takes the three-way approach, and 8–9 moves away. Example: roll 5, x gap 3, clear
			// target, distance 2 gives beginMoveToTargetThreeWay.
			int rand = UnityEngine.Random.Range (0, 10);
			if (rand < 2) {
				beginRest (UnityEngine.Random.Range (1, 1.5f));
			}
			else if (this.diff_x_abs > 6f) {
				beginRunToTargetYPrefered (5, 2, 3);
			} else if (this.isTargetMuzzy) {
				beginMoveToTargetYPrefered (2f, 8, 1.5f);
			} else if (this.dist_2_target < 1.2f)
				beginMoveAwayTargetXAwayYNear (UnityEngine.Random.Range (0.5f, 2f));
			else if(rand < 8)
				beginMoveToTargetThreeWay (3, 2.5f);
			else {
				beginMoveAwayForTarget(2f, 7f, UnityEngine.Random.Range(-0.1f, 0.1f));				
			}
		}
		// Checked after a pattern is chosen, so a block replaces the pattern just picked with a
		// block move of 2.
		if(this.monster.moveHandler.isBlock()){
			this.beginBlockMove(2f);
		}
	}

	protected override void attack ()
	{
		base.attack ();
		// While running, the only option is a dash attack within distance 4. Standing, the
		// branches are tried in order: close attack, mid-range attack2, then attack3. Each one
		// clears doAttack, so at most one fires per call.
		if (this.monsterAnim.isRun()) {
			if (this.dist_2_target < 4 && this.doAttack) {
				this.doAttack = false;
				this.turnToTarget();
				this.monsterAnim.dashAttack();
				beginRest(UnityEngine.Random.Range(0.4f, 1.5f));
			}
		} 
		else {
			if (this.doAttack && this.diff_y_abs < 0.2f && this.dist_2_target < this.monster.AttackDis && this.monsterAnim.isCanAtk()) {
				this.doAttack = false;
				this.turnToTarget ();
				// Close range splits evenly between attack0 and attack2; a separate roll adds a
				// short rest half the time.
				int rand = UnityEngine.Random.Range (0, 10);
				if (rand < 5) {
					this.monsterAnim.attack0();
				}
				else {
					this.monsterAnim.attack2();
				}
				if (UnityEngine.Random.Range (0, 10) < 5) {
					beginRest (UnityEngine.Random.Range(0.3f, 1));
				}
			}
			else if(this.doAttack && this.diff_y_abs < 0.2f && this.dist_2_target < this.monster.AttackDis * 3f && this.dist_2_target > this.monster.AttackDis &&
				this.monsterAnim.isCanAtk() && _attack2_timer <= 0){
				// Mid-range case, between AttackDis and 3×AttackDis with a y gap under 0.2. For
				// example, an AttackDis of 1.5 allows distances from 1.5 to 4.5, and only when the
				// attack2 cooldown has run out.
				this.doAttack = false;
				this.turnToTarget ();
				this.monsterAnim.attack2();
				beginRest (UnityEngine.Random.Range(0.3f, 1));
				_attack2_timer = _attack2_interval;
			}
			else if(this.doAttack && this.diff_y_abs < 0.5f && this.dist_2_target < this.monster.AttackDis * 2 && this.monsterAnim.isCanAtk() &&
				_attack3_timer <= 0){
				// attack3 allows a looser y gap (under 0.5) within 2×AttackDis, but only once
				// every _attack3_interval seconds.
				this.doAttack = false;
				this.turnToTarget ();
				this.monsterAnim.attack3();
				beginRest (UnityEngine.Random.Range(0.3f, 1));
				_attack3_timer = _attack3_interval;
			}
			// Uses its own doSkill flag, separate from the attack branches, so a skill can start
			// in the same call as an attack.
			if (doSkill && this.diff_y_abs < 0.2f && this.dist_2_target < 3 && this.monsterAnim.isCanSkill()) {
				this.doSkill = false;
				this.turnToTarget();
				this.monsterAnim.skill();
				if(UnityEngine.Random.Range(0, 10) < 5){
					this.beginRest(UnityEngine.Random.Range(0.3f, 1f));
				}
			}
		}

		// x is the facing direction from getDir; y is the raw height difference to the target, not
		// normalized.
		if (this.monster.isDashFont) {
			Vector2 dir = Vector2.zero;
			dir.x = this.monster.getDir();
			dir.y = this.attack_target.position.y - this.transform.position.y;
			this.monster.dash_dir = dir;
			if(_sync_dash_info_flag){
				_sync_dash_info_flag = false;
				this.monster.photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
			}
		}
		else {
			_sync_dash_info_flag = true;
		}
	}

	void UpdateAttackingMovement()
	{
		// Each branch matches the current animator state. Within a time window it steers toward
		// the target's position shifted on x by getDir() times 2.8. It re-aims only in the early
		// part of the window and stops within 0.2 of that point. Time is normalizedTime × length,
		// so half of a 3-second clip gives 1.5: inside 1.25–2 and under 1.6, so the aim updates.
		if (this.monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0")) {
			if (null != attack_target) {
				float cur_anim_time = this.monsterAnim.cur_stateInfo.normalizedTime *
					this.monsterAnim.cur_stateInfo.length;
				if (1.25f < cur_anim_time && cur_anim_time < 2f) {
					Vector3 target = attack_target.position;
					target.x -= monster.getDir () * 2.8f;
					if (cur_anim_time < 1.6f) {
						this.move_dir = (target - this.transform.position).normalized;
					}
					if (Vector2.Distance (target, this.transform.position) < 0.2f) {
						this.move_dir = Vector2.zero;
					}

					//==================================使用offset_xy移动
					Vector2 offset = move_dir * mvoe_speed;
					// Written only inside the window; outside it, these offsets are left as they
					// are.
					this.monster.moveHandler.offset_x = offset.x;
					this.monster.moveHandler.offset_y = offset.y;
				}
			}
		}
		else if (this.monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1")) {
			if (null != attack_target) {
				float cur_anim_time = this.monsterAnim.cur_stateInfo.normalizedTime *
					this.monsterAnim.cur_stateInfo.length;
				// attack1 window is 0.25–0.75, aiming until 0.5, with an x shift of 2.
				if (0.25f < cur_anim_time && cur_anim_time <0.75f) {
					Vector3 target = attack_target.position;
					target.x -= monster.getDir () * 2f;
					if (cur_anim_time < 0.5f) {
						this.move_dir = (target - this.transform.position).normalized;
					}
					if (Vector2.Distance (target, this.transform.position) < 0.2f) {
						this.move_dir = Vector2.zero;
					}

					//==================================使用offset_xy移动
					Vector2 offset = move_dir * mvoe_speed;
					this.monster.moveHandler.offset_x = offset.x;
					this.monster.moveHandler.offset_y = offset.y;
				}
			}
		}
		else if (this.monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2")) {
			if (null != attack_target) {
				float cur_anim_time = this.monsterAnim.cur_stateInfo.normalizedTime *
					this.monsterAnim.cur_stateInfo.length;
				// attack2 steers from its start until 0.82, aiming until 0.6, with an x shift of
				// 3.
				if (0 < cur_anim_time && cur_anim_time <0.82f) {
					Vector3 target = attack_target.position;
					target.x -= monster.getDir () * 3f;
					if (cur_anim_time < 0.6f) {
						this.move_dir = (target - this.transform.position).normalized;
					}
					if (Vector2.Distance (target, this.transform.position) < 0.2f) {
						this.move_dir = Vector2.zero;
					}

					//==================================使用offset_xy移动
					Vector2 offset = move_dir * mvoe_speed;
					this.monster.moveHandler.offset_x = offset.x;
					this.monster.moveHandler.offset_y = offset.y;
				}
			}
		}
		else if (this.monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.dashAttack")) {
			//==================================冲刺攻击
			if(null != attack_target){
				float cur_anim_time = this.monsterAnim.cur_stateInfo.normalizedTime *
					this.monsterAnim.cur_stateInfo.length;
				// The dash attack uses the same window as attack1 but an x shift of 3.
				if (0.25f < cur_anim_time && cur_anim_time <0.75f) {
					Vector3 target = attack_target.position;
					target.x -= monster.getDir () * 3f;
					if (cur_anim_time < 0.5f) {
						this.move_dir = (target - this.transform.position).normalized;
					}
					if (Vector2.Distance (target, this.transform.position) < 0.2f) {
						this.move_dir = Vector2.zero;
					}

					//==================================使用offset_xy移动
					Vector2 offset = move_dir * mvoe_speed;
					this.monster.moveHandler.offset_x = offset.x;
					this.monster.moveHandler.offset_y = offset.y;
				}
			}
		}
	}

	//================================动画事件======================================
	void AnimEvt_DashFront()
	{
		// Non-owner clients ignore the event.
		if (!this.monster.IsOwner) {
			return;
		}
		this.turnToTarget ();
		// Within attack distance on x, DashFront gets "15_0.5"; otherwise it gets "-10_0.5".
		if (this.diff_x_abs < this.monster.AttackDis) {
			this.monster.DashFront ("15_0.5");
		}
		else {
			this.monster.DashFront ("-10_0.5");
		}
	}

	void AnimEvt_AttackAfterSkill()
	{
		if(!this.monster.IsOwner){
			return;
		}
		this.turnToTarget ();
		// Starts attack2 directly and resets the attack2 cooldown, just as the mid-range branch in
		// attack does.
		this.monsterAnim.animator.CrossFade ("attack2", 0.1f);
		this.monster.DoAttack ("attack2", false);
		beginRest (UnityEngine.Random.Range (0.3f, 1));
		_attack2_timer = _attack2_interval;
	}
}

}
