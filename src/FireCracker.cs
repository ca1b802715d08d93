/*
 * Places a firework the same way a bomb is placed, at the owner, facing the owner's way and aimed
 * 3 units ahead. Its damage is only a quarter of the bomb formula, and the prop is then consumed.
 */
using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 烟花.
	/// </summary>
	public class FireCracker : PropActive 
	{
		public GameObject bomb_prefab;
		public int bomb_damage = 30;

		public override void Use()
		{
			base.Use();
			//instantiate this.
			GameObject pBomb = GameObject.Instantiate(bomb_prefab) as GameObject;
			pBomb.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			pBomb.transform.localPosition = props.owner.transform.localPosition;
			pBomb.GetComponent<Entity>().changeDir(props.owner.getDir());

			Vector3 posToHost = props.owner.transform.localPosition;
			posToHost.x += props.owner.getDir() *3;
			pBomb.BroadcastMessage("MsgSetupAttackPos", posToHost, SendMessageOptions.DontRequireReceiver);
			DamageInfo damage_info = pBomb.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			int bombDamage = (int)(( bomb_damage + this.props.owner.Attribute.Attack) * this.props.owner.actPropsDamageFactor);
			// This is integer division: a bomb value of 50 gives 12 here, and any value below 4
			// gives 0.
			damage_info.damage = bombDamage / 4; // 烟花的伤害 为 爆炸伤害的 1/4

			props.DestorySelf();
			
		}
	
	}
}
