/*
 * A treasure that periodically drops a damaging effect at its owner's position. Once every client
 * has loaded the scene and the owner is alive, the view-owning client sends an RPC every
 * trigger_interval seconds. On every client, that RPC takes a damage effect from the effects
 * manager and sets its damage, the owner's team, and, for the burn or freeze types, a debuff and
 * hit effect. Update and LateUpdate then keep the latest effect 0.1 below the owner, with its
 * inner body lowered to foot height.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class Sunstone : PropTreasure
	{
		public GameObject stone_trigger_effect_prefab;
		private GameObject stone_trigger_effect_obj;
		
		public Debuff.DebuffType debuff_type;
		public int damage;
		public float trigger_interval;
		private float trigger_timer;
	
		public Sunstone()
		{
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		protected override void PickUp()
		{
			base.PickUp();
		}
		
		void Update()
		{
			if(!props.isPickup)
				return;
			if(props.owner == null)
				return;
			if(!props.owner.IsAlive)
				return;
			if(!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
				return;
			
			if(photonView.isMine)
			{
				// trigger_timer starts at 0, so the first RPC is sent on the first frame that
				// passes the checks above.
				trigger_timer -= Time.deltaTime;
				if(trigger_timer < 0)
				{
					trigger_timer = trigger_interval;
					photonView.RPC("OnEventTriggerStone", PhotonTargets.All);
				}
			}
			
			if(stone_trigger_effect_obj != null)
			{
				Vector3 vec = props.owner.transform.position;
				vec.y = vec.y - 0.1f;
				stone_trigger_effect_obj.transform.position = vec;
				
				// Foot height is the owner's body offset minus BodyHeight. For example, a body
				// offset at y 1.0 with height 0.8 puts the effect's body at local y 0.2.
				float nou_oldy = props.owner.transform.Find("noumenon").localPosition.y;
				float foot_y = nou_oldy - props.owner.BodyHeight;
				
				vec.x = 0;
				vec.y = foot_y;
				vec.z = 0;
				stone_trigger_effect_obj.transform.Find("noumenon").localPosition = vec;				
			}
		}
		
		void LateUpdate()
		{
			if(!props.isPickup)
				return;
			if(props.owner == null)
				return;
			
			if(stone_trigger_effect_obj != null)
			{
				Vector3 vec = props.owner.transform.position;
				// Repeated after all Update calls, so the effect follows the owner's final
				// position for the frame.
				vec.y = vec.y - 0.1f;
				stone_trigger_effect_obj.transform.position = vec;
			}			
		}
		
		[PunRPC]
		protected void OnEventTriggerStone()
		{
			stone_trigger_effect_obj = ddSystem.effectsMgr.getEffectByName(stone_trigger_effect_prefab.name);	
			stone_trigger_effect_obj.transform.position = props.owner.transform.position;
			stone_trigger_effect_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;		
			DamageInfo dinfo = stone_trigger_effect_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			dinfo.damage = damage;
			
			if(debuff_type == Debuff.DebuffType.Burned)
			{
				// Debuff strength is a fifth of damage with integer division: damage 12 gives 2,
				// and damage 4 gives 0.
				Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Burned, damage/5, 2, 1);
				dinfo.debuff_obj = debuff;
				dinfo.attack_effect = "beHitFireR";				
			}
			else if(debuff_type == Debuff.DebuffType.Freezing)
			{
				Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Freezing, damage/5, 2, -1);
				dinfo.debuff_obj = debuff;	
				dinfo.attack_effect = "beHitIce";							
			}
			
			dinfo.attacker_team_type = props.owner.MyTeamType;	
			
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}			
		}		
	}
}
