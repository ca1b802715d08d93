/*
 * Spider that runs at its target and blows itself up. When an attack is allowed within distance 5,
 * an RPC to all clients starts a countdown. During the countdown each client shifts the sprites
 * toward red until 2 seconds pass or the target is within 0.8, and then the master plays attack0.
 * In the first quarter of the attack animation the sprites also fade out; after death, UpdateDie
 * flashes them red and fades them. Update runs both before base.Update.
 */
using UnityEngine;

namespace Solvenex {
public class AI_Spider_TumourGrume : AI_Spider {
	bool isToExplode = false;
	float toExplode_timer = 0f;

	SpriteRenderer[] sr;
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		attack_rate = 1.5f;
	}
	
	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,7);

		}
		else {
			this.attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
		}
	}
	
	protected override void Update ()
	{
		// Runs the death tint only after the monster is marked as not alive.
		if (!monster.IsAlive) {
			UpdateDie();
		}

		UpdateToExplode ();
		base.Update ();
	}

	protected override void move ()
	{
		base.move ();
		if (MonsterMoveType.None == this.m_moveType) {
			beginMoveToTargetYPrefered(3f, 5, 0.8f);
		}
		if(monster.moveHandler.isBlock()){
			this.beginBlockMove(2f);
		}
	}
	
	protected override void attack ()
	{
		base.attack ();
		// The isToExplode check stops this client from sending a second RPC while its countdown
		// runs.
		if (this.doAttack && !isToExplode && this.dist_2_target < 5) {
			//激怒死爆
			photonView.RPC("OnEventBeginToExplode" ,PhotonTargets.All);
		}
	}

	[PunRPC]
	protected void OnEventBeginToExplode()
	{
		isToExplode = true;
		toExplode_timer = 0;
		// Renderers are cached when the countdown starts and reused by both fade loops.
		sr = GetComponentsInChildren<SpriteRenderer> ();
	}

	void UpdateToExplode()
	{
		//自爆
		if (isToExplode) {
			toExplode_timer += Time.deltaTime;
			for (int i = 0; i < sr.Length; i++) {
				SpriteRenderer sr_i = sr [i];
				// Skips null renderers and those whose object name is exactly one character long.
				if (null == sr_i || sr_i.transform.name.Length == 1) {
					continue;
				}
				Color color = sr_i.color;
				// Green and blue drop by 0.5 per second without a floor here, so after 2 seconds
				// each has fallen by about 1, leaving the sprite mostly red.
				color.g -= 0.5f * Time.deltaTime;
				color.b -= 0.5f * Time.deltaTime;
				sr_i.color = color;
			}
			// Every client ends its countdown, but only the master starts attack0.
			if (toExplode_timer > 2f || dist_2_target < 0.8f) {
				isToExplode = false;

				if (PhotonNetwork.isMasterClient) {
					monsterAnim.attack0 ();
				}
			}
		}
		//死亡之前，肉体会被透明
		if (monsterAnim.isAttacking() && null != sr) {
			// Acts only while normalized time is under 0.25; sr stays null until a countdown or
			// death has cached it.
			float anim_time = monsterAnim.cur_stateInfo.normalizedTime;
			if (anim_time < 0.25f) {
				for (int i = 0; i < sr.Length; i++) {
					SpriteRenderer sr_i = sr [i];
					if (null == sr_i || sr_i.transform.name.Length == 1) {
						continue;
					}
					Color color = sr_i.color;
					color.g -= 0.5f * Time.deltaTime;
					if (color.g < 0) {
						color.g = 0;
					}
					color.b -= 0.5f * Time.deltaTime;
					if (color.b < 0) {
						color.b = 0;
					}
					// Alpha drops by 2 per second, so about 0.5 is lost over a 0.25-second span.
					color.a -= 2f * Time.deltaTime;
					sr_i.color = color;
				}
			}
		}
	}

	//======================死亡===============
	void UpdateDie()
	{
		if (!monsterAnim.isNotInState ("die")) {
			float anim_time = monsterAnim.cur_stateInfo.normalizedTime;
			if (null == sr) {
				sr = GetComponentsInChildren<SpriteRenderer> ();
			}
			// Alpha is 4 × (0.25 − t): t = 0 gives 1, t = 0.125 gives 0.5, and t ≥ 0.25 is clamped
			// to 0.
			if (anim_time < 0.3) {
				for (int i = 0; i < sr.Length; i++) {
					SpriteRenderer sr_i = sr [i];
					if (null == sr_i || sr_i.transform.name.Length == 1) {
						continue;
					}
					Color color = Color.red;
					color.a = 4 * (0.25f - anim_time);
					if (color.a < 0) {
						color.a = 0;
					}
					sr_i.color = color;
				}
			}
		}
	}
}

}
