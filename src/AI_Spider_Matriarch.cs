/*
 * Egg-laying spider that never attacks directly. Each allowed attack plays attack0 and counts one
 * egg, and BornSpiderEgg spawns the egg on the master client at the damage object's position.
 * After the first lay, move backs away from the target whenever monsterAnim.move() reports true.
 * Once eight eggs have been laid and no attack animation is playing, the monster marks itself dead
 * and plays its death animation.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using System.Runtime.CompilerServices;

namespace Solvenex {
public class AI_Spider_Matriarch : AI_Spider {
	public GameObject spider_egg_prefab;
	bool AfterLayEggMoveOnInit = false;
	int layEggNum = 0;

	// Use this for initialization
	protected override void Start () {
		base.Start ();
		attack_rate = 4;
	}
	
	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,8);

		}
		else {
			this.attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
		}
	}

	protected override void discoverTarget ()
	{
		base.discoverTarget ();
		// Clears any turn request after the base discovery logic.
		monster.moveHandler.needTurn = false;
	}

	protected override void move ()
	{
		base.move ();
		// The retreat starts only after the first lay; the offset comes from MyAI.moveAwayTarget
		// scaled by MoveSpeed, and a turn is requested when its x opposes the facing.
		if (AfterLayEggMoveOnInit) {
			bool b = monsterAnim.move();
			if (b) {
				Vector3 offset = MyAI.moveAwayTarget (attack_target, transform, monster.MoveSpeed);
				monster.moveHandler.offset_x = offset.x;
				monster.moveHandler.offset_y = offset.y;
				if (offset.x * monster.getDir () < 0) {
					monster.moveHandler.needTurn = true;
				}
			}
		}
	}
	
	protected override void attack ()
	{
		base.attack ();
		if (this.doAttack) {
			this.doAttack = false;
			this.AfterLayEggMoveOnInit = true;
			monsterAnim.attack0 ();
			layEggNum ++;
		}
		// For example, the eighth lay brings the count to 8, but death waits until that attack
		// animation has ended.
		if (layEggNum >= 8 && !this.monsterAnim.isAttacking()) {
			this.monster.IsAlive = false;
			this.monsterAnim.die();
		}
	}

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void BornSpiderEgg()
	{
		if (!PhotonNetwork.isMasterClient)
						return;

		Transform attack_hook = transform.Find ("noumenon/damageObject");
		Vector3 new_p = attack_hook.position;	
		GameObject go = PhotonNetwork.Instantiate(spider_egg_prefab.name, new_p, Quaternion.identity, 0);
		go.transform.position = new_p;
		// Plays the egg's "born" state on layer 0 from its start.
		go.GetComponent<Animator> ().Play ("born", 0, 0);
	}
}

}
