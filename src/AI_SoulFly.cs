/*
 * Ranged flying monster AI. While knocked down it clears its movement and does nothing else in
 * move. Otherwise it dodges blocks, keeps its distance and circles the target. Attacks alternate a
 * flag that switches between a loose and a tight vertical alignment. Two animation-event methods
 * swap in the die-ball damage object and hide the hand and ball objects.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using System.Runtime.CompilerServices;
using Solvenex;

namespace Solvenex {
public class AI_SoulFly : MonsterAI {
	public GameObject die_ball_prefab;
	/// <summary>
	/// Flipped after each attack: when true the y tolerance is 1, otherwise 0.2, so every other
	/// shot needs tighter alignment.
	/// </summary>
	bool isScreenBullet = true;
	// Use this for initialization
	protected override void Start () {
		base.Start ();
	}

	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,10);

		}
		else {
			Transform new_target = MyAI.getRandomTransformDiscovered (this.hero_layer.transform, this.transform, 5);
			if(new_target != null){
				this.attack_target = new_target;
			}
		}
	}

	protected override void move ()
	{
		base.move ();
		// isNotInState returning false means the knocked-down state is playing.
		if (!monsterAnim.isNotInState("Base Layer.beKnockedDown")) {
			this.m_moveType = MonsterMoveType.None;
			return;
		}
		if (MonsterMoveType.None == this.m_moveType) {
			// A block is handled before the random roll: with an x gap under 3 it circles to the
			// other side, otherwise it does a block move.
			if (monster.moveHandler.isBlock()) {
				if (diff_x_abs < 3f) {
					beginMoveAroundForTargetAnotherSide (Random.Range (2f, 4f), 6f, Random.Range (0f, 0.1f));
					return;
				} else {
					this.beginBlockMove (2f);
					return;
				}
			}
			// A roll of 0 rests. Otherwise: an x gap under 4 backs away, 1–5 circles one side, 6–9
			// takes the three-way approach. Example: roll 7 with an x gap of 5 gives
			// beginMoveToTargetThreeWay.
			int rand = UnityEngine.Random.Range(0, 10);
			if (rand == 0) {
				beginRest (Random.Range (0.2f, 1.5f));
				return;
			}
			if (diff_x_abs < 4f) {
				this.beginMoveAwayTargetXAwayYNear (UnityEngine.Random.Range (0.5f, 3f));
				return;
			}
			if (rand < 6) {
				this.beginMoveAroundForTargetOneSideAnotherWay (UnityEngine.Random.Range (0.5f, 2f), 6f, UnityEngine.Random.Range (0f, 0.1f));
				return;
			} else {
				this.beginMoveToTargetThreeWay (UnityEngine.Random.Range (1f, 3f), UnityEngine.Random.Range (2.5f, 5f));
			}
		}
	}

	protected override void attack ()
	{
		base.attack ();

		bool flag = false;
		if (isScreenBullet && this.diff_y_abs < 1f) {
			flag = true;
		} else if(this.diff_y_abs < 0.2f){
			flag = true;
		}
		// The target must be farther than 1.5 and closer than AttackDis, so no shot is fired at
		// point-blank range.
		if (this.doAttack && this.dist_2_target > 1.5f && this.dist_2_target < this.monster.AttackDis && 
		    flag && this.monsterAnim.isCanAtk()) {
			this.doAttack = false;
			isScreenBullet = !isScreenBullet;
			this.monsterAnim.attack0();
			this.turnToTarget();
		}
	}

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	void EvtChangeExtraObj()
	{
		// Points the Extra_DamageObject component at die_ball_prefab.
		this.GetComponent<Extra_DamageObject> ().extra_damageObject = this.die_ball_prefab;
	}

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	void EvtHideBall()
	{
		// Deactivates the hand and its ball children by path; Find returns null if a path is
		// missing.
		this.transform.Find ("noumenon/body/RArm/Rhand").gameObject.SetActive(false);
		this.transform.Find ("noumenon/body/RArm/Rhand/soulBall").gameObject.SetActive(false);
		this.transform.Find ("noumenon/body/RArm/Rhand/soulBall/soulBallRes").gameObject.SetActive(false);
	}
}

}
