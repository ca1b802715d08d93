/*
 * Spawns a bomb prefab at the owner's position under the stage's temporary-objects layer, facing
 * the owner's direction, and aims it at a point 3 units ahead of the owner. It then writes the
 * damage onto the bomb's damageObject, sets its team and consumes the prop.
 */
using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 炸弹.
	/// </summary>
	public class Bomb : PropActive 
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
			// With bomb_damage 30, Attack 20 and a factor of 1.25 this is (int)62.5 = 62, and the
			// SuperBomber daily task below doubles it to 124.
			damage_info.damage = (int)(( bomb_damage + this.props.owner.Attribute.Attack) * this.props.owner.actPropsDamageFactor);

			if (DailyTaskMgr.Instance.IsDailyTask && DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
			{
				damage_info.damage *= 2;
			}

			// 如果不加这句，爆炸会造成本职业玩家自己受伤
			damage_info.attacker_team_type = this.props.owner.MyTeamType;
			props.DestorySelf();


			
			
		}
	
	}
}
