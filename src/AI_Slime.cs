/*
 * Melee slime AI. On attack it plays attack0, faces the target and records that target for the
 * dash. While the front dash runs, attack re-aims the dash every call, sends the direction to the
 * other clients, and zeroes the dash speed once within 0.8 of the recorded target. The master
 * client can scatter four explosion effects around the slime through an RPC to all clients, and
 * each client builds the effect locally.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using System.Runtime.CompilerServices;
using Solvenex;

namespace Solvenex {
public class AI_Slime : MonsterAI {

	/// <summary>
	/// Set when attack0 starts; the dash stop distance is measured to this transform even if
	/// attack_target changes later.
	/// </summary>
	Transform dashAtk_target;//记录正在冲刺时的目标
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		// Set after base Start, so it overrides the base attack rate.
		this.attack_rate = 1.8f;
	}

	protected override void resetTarget ()
	{
		base.resetTarget ();

		if (null == attack_target) {
			// Nearest hero within 7 when there is no target; later a random discovered hero within
			// 5, keeping the current target if none is found.
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,7);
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
		if (MonsterMoveType.None == this.m_moveType) {
			// A roll of 0 rests. Otherwise: within 1 it backs away, 1–4 circles around, 5–7 moves
			// to one side the other way, and 8–9 moves to the other side. Example: roll 3 at
			// distance 2 gives beginMoveToAround.
			int rand = UnityEngine.Random.Range (0, 10);
			if (rand == 0) {
				beginRest (UnityEngine.Random.Range (0.5f, 1.5f));
			}
			else if (this.dist_2_target < 1f) {
				beginMoveAwayTargetXAwayYNear (UnityEngine.Random.Range (0.5f, 3f));
			} else if(rand < 5){
				beginMoveToAround(1f, Random.Range(1f, 2f), Random.Range(2f, 10f));
			}
			else if(rand < 8){
				beginMoveAroundForTargetOneSideAnotherWay(1f, Random.Range(3f, 10f), UnityEngine.Random.Range(0f, 0.15f));
			}
			else {
				beginMoveAroundForTargetAnotherSide(3f, Random.Range(3f, 10f), UnityEngine.Random.Range(0f, 0.15f));
			}
		}
		if(this.monster.moveHandler.isBlock()){
			this.beginBlockMove(UnityEngine.Random.Range(1f, 2f));
		}
	}

	protected override void attack ()
	{
		base.attack ();
		// The facing is corrected after the animation starts.
		if (this.doAttack && this.dist_2_target < this.monster.AttackDis && this.monsterAnim.isCanAtk()) {
			this.doAttack = false;
			this.monsterAnim.attack0();
			this.turnToTarget();
			this.dashAtk_target = this.attack_target;
		}

		//==================================冲刺攻击
		if(null != this.attack_target && null != dashAtk_target && this.monster.isDashFont){
			// Runs on every call during the dash, so the direction and its RPC are refreshed each
			// time.
			Vector2 dir = Vector2.zero;
			dir.x = this.monster.getDir();
			dir.y = this.attack_target.position.y - this.transform.position.y;
			this.monster.dash_dir = dir;
			//RPC
			photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, this.monster.dash_dir);
			
			//计算冲刺距离
			float dist = MyMath.Distance(transform.position, dashAtk_target.transform.position);
			// Within 0.8 of the recorded target the forward speed drops to 0, and the new speed is
			// sent to the other clients.
			if(dist < 0.8f){
				monster.dashFront_speed = 0;
				photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, this.monster.dashFront_speed);
			}
		}
	}

	//======================其它==========================

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SoulErosionAtkEvilExplode()
	{
		// Only the master client spawns; the RPC then reaches every client, including the master.
		if (!PhotonNetwork.isMasterClient)
			return;

		if (this.m_isSoulErosion) {
				// Four explosions, each shifted randomly by up to 1.2 on x and y.
				for (int i = 0; i < 4; i++) {
					Vector3 born_p = transform.position;
					born_p.x += UnityEngine.Random.Range (-1.2f, +1.2f);
					born_p.y += UnityEngine.Random.Range (-1.2f, +1.2f);

					photonView.RPC ("OnEventBornEvilExplosion", PhotonTargets.All, born_p);
				}
		}
	}

	[PunRPC]
	protected void OnEventBornEvilExplosion(Vector3 born_p)
	{
		// The Vector3 converts implicitly to Vector2, dropping z.
		BornEvilExplosion (born_p);
	}

	void BornEvilExplosion(Vector2 born_pos)
	{
		// The effect is fetched by name, and its damage object gets the monster's attack value and
		// the enemy damage tag.
		GameObject effect = ddSystem.effectsMgr.getEffectByName ("evil_explode_effect");
		effect.transform.position = born_pos;
		DamageInfo doc2d = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo> ();
		doc2d.damage = monster.propertiesInspector.attack;
		doc2d.tag = "eDamage_collider";
	}
}

}
