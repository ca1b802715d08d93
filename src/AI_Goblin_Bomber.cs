/*
 * Drives a bomber goblin whose whole behaviour runs in move, while attack only calls the base.
 * Each frame it picks an attack way: Fist when there is no bombs transform and no bomb held, Bomb
 * when the mortar is missing or the target is within 2.5 units of it horizontally, and otherwise
 * the way from earlier frames, which starts as Mortar. Mortar fetches a bomb, carries it to the
 * mortar and fires it by RPC; Bomb fetches a bomb and throws it within 5 units; Fist walks up and
 * punches. bomber_rest_timer pauses these actions after each step.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex {
public class AI_Goblin_Bomber : MonsterAI {

	private enum AttackWay
	{
		Mortar = 0,
		Bomb = 1,
		Fist = 2
	}

	public Transform mortar;
	public Transform bombs;
	public int bomb_damage;

	private AttackWay attackWay;
	private Anim_Goblin_Bomber anim;
	private bool isPickBomb;
	private float bomber_rest_timer;
	private bool isBecomeBombAttackWay = false;

	override protected void Start()
	{
		base.Start();
		anim = GetComponent<Anim_Goblin_Bomber>();
	}

	/// <summary>
	/// Runs on all clients and does nothing without a mortar, using the damage and target position
	/// sent by the caller.
	/// </summary>
	[PunRPC]
	protected void OnEventMortarShoot(int damage, Vector3 target_pos)
	{
		if (mortar != null)
		{
			mortar.GetComponent<Mortar>().MortarShoot(damage, target_pos);
		}
	}

	override protected void resetTarget()
	{
		base.resetTarget();
		if (null == attack_target)
		{
			attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 16f);
		}
		else {
			Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5);
			if (new_target != null)
			{
				attack_target = new_target;
			}
		}
	}

	override protected void move()
	{
		base.move();
		// No code here assigns Mortar, so Mortar lasts only until Bomb or Fist is chosen.
		if (bombs == null && !isPickBomb) {
			attackWay = AttackWay.Fist;
		}
		else{
			if (mortar != null)
			{
				if (Mathf.Abs(attack_target.localPosition.x - mortar.localPosition.x) < 2.5f)
				{
					attackWay = AttackWay.Bomb;
				}
			}
			else
			{
                attackWay = AttackWay.Bomb;
            }
        }

		//调整状态
		if (!isBecomeBombAttackWay) {
			if (attackWay == AttackWay.Bomb || attackWay == AttackWay.Fist) {
				if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle")
					|| monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move")) {
					monsterAnim.discover();
					isBecomeBombAttackWay = true;
				}
			}
			if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp) {
				isBecomeBombAttackWay = true;
			}
		}

		// isPickBomb follows anim.isHoldBomb() from here on, after the attack way was chosen using
		// last frame's value.
		isPickBomb = anim.isHoldBomb();
		if (bomber_rest_timer > 0)
		{
			bomber_rest_timer -= Time.deltaTime;
		}
		else {
			if (attackWay == AttackWay.Mortar)
			{
				if (!isPickBomb)
				{
					bool isCanMove = anim.move();
					if (isCanMove) {
						// The goblin walks straight toward the bombs at MoveSpeed; within 1 unit
						// by DistanceYHalf, the pick animation plays on both the goblin and the
						// bombs.
						Vector3 next_dir = bombs.localPosition - transform.localPosition;
						next_dir = next_dir.normalized * monster.MoveSpeed;
						monster.moveHandler.offset_x = next_dir.x;
						monster.moveHandler.offset_y = next_dir.y;
						if (next_dir.x * monster.getDir() < 0)
						{
							monster.moveHandler.needTurn = true;
						}
						float dist = MyMath.DistanceYHalf(bombs.position, transform.position);
						if (dist < 1) {
							anim.pick();
							bombs.GetComponent<Animator>().CrossFade("pick", 0.01f);
						}
					}
				}
				else {
					bool isCanMove = anim.move_sp();
					if (isCanMove) {
						Vector3 next_dir = mortar.localPosition - transform.localPosition;
						next_dir = next_dir.normalized * monster.MoveSpeed;
						monster.moveHandler.offset_x = next_dir.x;
						monster.moveHandler.offset_y = next_dir.y;
						if (next_dir.x * monster.getDir() < 0)
						{
							monster.moveHandler.needTurn = true;
						}
						float diff_dist_x = Mathf.Abs(mortar.position.x - transform.position.x);
						float diff_dist_y = Mathf.Abs(mortar.position.y - transform.position.y);
						// At the mortar (within 1.3 units horizontally and 0.4 vertically) it
						// fires and then pauses for 1.5 to 3.5 seconds.
						if (diff_dist_x < 1.3f && diff_dist_y < 0.4f)
						{
							anim.mortar();
							bomber_rest_timer = Random.Range(1.5f, 3.5f);
							photonView.RPC("OnEventMortarShoot", PhotonTargets.All, bomb_damage, attack_target.position);
						}
					}
				}
			}
			else if (attackWay == AttackWay.Bomb)
			{
				if (!isPickBomb)
				{
					bool isCanMove = anim.move();
					if (isCanMove)
					{
						Vector3 next_dir = bombs.localPosition - transform.localPosition;
						next_dir = next_dir.normalized * monster.MoveSpeed;
						monster.moveHandler.offset_x = next_dir.x;
						monster.moveHandler.offset_y = next_dir.y;
						if (next_dir.x * monster.getDir() < 0)
						{
							monster.moveHandler.needTurn = true;
						}
						float dist = MyMath.DistanceYHalf(bombs.position, transform.position);
						if (dist < 1)
						{
							anim.pick();
							// In Bomb mode, picking up a bomb also pauses 1 to 1.5 seconds before
							// the goblin heads for the target.
							bomber_rest_timer = Random.Range(1f, 1.5f);
						}
					}
				}
				else {
					bool isCanMove = anim.move_sp();
					if (isCanMove) {
						Vector3 next_dir = MyAI.moveToTargetYPreferred(attack_target, transform, monster.MoveSpeed, 2);
						monster.moveHandler.offset_x = next_dir.x;
						monster.moveHandler.offset_y = next_dir.y;
						if (next_dir.x * monster.getDir() < 0)
						{
							monster.moveHandler.needTurn = true;
						}
						// Within 5 units the bomb damage is set on all clients through
						// OnEventThrowBomb, the throw plays, and a 1 to 2 second pause follows.
						if (dist_2_target < 5)
						{
							photonView.RPC("OnEventThrowBomb", PhotonTargets.All);
							anim.throw_();
							bomber_rest_timer = Random.Range(1f, 2f);
							BroadcastMessage("MsgSetupAttackTarget", attack_target);
						}
					}
				}
			}
			else if (attackWay == AttackWay.Fist)
			{
				bool isCanMove = anim.move();
				if (isCanMove)
				{
					Vector3 next_dir = MyAI.moveToTargetYPreferred(attack_target, transform, monster.MoveSpeed, 2);
					monster.moveHandler.offset_x = next_dir.x;
					monster.moveHandler.offset_y = next_dir.y;
					if (next_dir.x * monster.getDir() < 0)
					{
						monster.moveHandler.needTurn = true;
					}
					float diff_dist_y = Mathf.Abs(attack_target.position.y - transform.position.y);
					// The punch needs the target within 1.15 units and 0.2 vertically; no pause is
					// set, so this check repeats every frame.
					if (dist_2_target < 1.15f && diff_dist_y < 0.2f)
					{
						anim.attack0();
					}
				}
			}
		}
	}

	override protected void attack()
	{
		base.attack();
	}

	public void holdBombAndExplode() {
		// Only the owner sends the RPC, and only to Others, so this call never runs
		// OnEventHoldBombAndExplode on the owner itself.
		if (monster.IsOwner) {
			photonView.RPC("OnEventHoldBombAndExplode", PhotonTargets.Others);
		}
	}

	[PunRPC]
	protected void OnEventHoldBombAndExplode()
	{
		// Spawns the extra damage object at this goblin's damage point, lowered by 0.3, with a 0.1
		// second fuse and bomb_damage as its damage.
		GameObject bomb = Instantiate(GetComponent<Extra_DamageObject>().extra_damageObject) as GameObject;
		Anim_Bomb anim_bomb = bomb.GetComponent<Anim_Bomb>();
		bomb.transform.localPosition = transform.Find("noumenon/damageObject").position;
		Vector3 cur_pos = bomb.transform.localPosition;
		cur_pos.y = cur_pos.y - 0.3f;
		bomb.transform.localPosition = cur_pos;
		anim_bomb.before_explode_time = 0.1f;
		DamageInfo d_in_bomb = bomb.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
		d_in_bomb.damage = bomb_damage;
	}

	[PunRPC]
	protected void OnEventThrowBomb()
	{
		// Each client sets the goblin's own damage object to bomb_damage.
		DamageInfo d_in = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
		d_in.damage = bomb_damage;
	}

	public void SetStateToBombAtk()
	{
		// Forces bomb-carrying mode: the Bomb way, a held bomb, the latch set so discover() is
		// skipped, and the pick animation started.
		attackWay = AttackWay.Bomb;
		isPickBomb = true;
		isBecomeBombAttackWay = true;
		GetComponent<Animator>().Play("pick");
	}
}

}
