/*
 * On the master client only, spawns a networked scarecrow 0.8 units ahead of the owner in the hero
 * layer, gives it the owner's max HP and consumes the prop. Other clients return after base.Use
 * without consuming it.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 稻草人.
	/// </summary>
	public class ScareCrowDoll : PropActive 
	{
		public GameObject scareCrow_prefab;
		
		public override void Start()
		{
			base.Start();
		}
		
		public override void Use()
		{
			base.Use();
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			Vector3 target_pos = props.owner.transform.position;
			target_pos.x += props.owner.getDir() * 0.8f;
			GameObject scarecrow_obj = PhotonNetwork.Instantiate(scareCrow_prefab.name, target_pos, Quaternion.identity, 0);
			scarecrow_obj.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
			scarecrow_obj.transform.position = target_pos;
			scarecrow_obj.GetComponent<ScareCrow>().max_hp = props.owner.propertiesInspector.maxHp;
			props.DestorySelf();
		}
	}
}
