/*
 * A treasure that throws slime balls when its owner is hit. After pickup it listens for
 * after-attack events. On the view-owning client, it acts when the living owner is the injured one
 * and no cooldown is running. It then rolls cast_possibility and broadcasts an RPC carrying the
 * owner's position. Every client spawns four slime balls there, two flying right and two left at
 * slight up and down angles, each dealing the owner's attack as damage. A cast starts a one-second
 * cooldown that Update counts down.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class ToxicGrume : PropTreasure, Observer
	{
		public int cast_possibility;
		public GameObject slime_ball_prefab;
		private float can_active_timer;
		
		public ToxicGrume()
		{
		}
	
		protected override void Start()
		{
			base.Start();	
		}
		
		void Update()
		{
			if(!props.isPickup)
				return;
		
			if(can_active_timer > 0)
			{
				can_active_timer -= Time.deltaTime;
			}
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			// Guards against notifications that reach a destroyed component. Unity's overloaded
			// equality treats a destroyed object as null.
			if(this == null
				|| this.gameObject == null
				|| this.transform == null)
				return;
		
			if(!photonView.isMine)
				return;
			
			if(can_active_timer > 0)
				return;
					
			if(obEvent.type == ObEventType.CharacterBeAttackedAfter)
			{
				if(props.owner == null)
					return;
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				if((attackInfo != null)
					&& attackInfo.injurer == props.owner.transform
					&& props.owner != null
					&& props.owner.IsAlive)
				{				
					int p = Random.Range(0, 100);
					// p is 0 to 99, so cast_possibility works as a percentage: 25 succeeds on 25
					// of 100 values.
					if(p < cast_possibility)
					{
						can_active_timer = 1;
						photonView.RPC("OnEventCastSlimeBalls", PhotonTargets.All, 
						props.owner.transform.position);
					}
				}	
			}
		}
		
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
		}
		
		[PunRPC]
		void OnEventCastSlimeBalls(Vector3 born_p)
		{														
			// Indexes 0 and 1 face right and 2 and 3 face left. Within each pair the direction's y
			// is +0.2 or -0.2 before normalizing.
			for(int i=0; i<4; ++i)
			{
				GameObject new_slime = GameObject.Instantiate(slime_ball_prefab) as GameObject;
				new_slime.transform.position = born_p;
				new_slime.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				if(i < 2)
				{
					new_slime.GetComponent<Entity>().changeDir(1);
				}
				else
				{
					new_slime.GetComponent<Entity>().changeDir(-1);
				}
				
				DamageInfo di = new_slime.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
				di.tag = "mDamage_collider";
				di.damage = props.owner.propertiesInspector.attack;
				di.attacker_team_type = props.owner.MyTeamType;
				
				Anim_Throwing_Bullet atb = new_slime.GetComponent<Anim_Throwing_Bullet>();
				if(i == 0)
				{
					atb.move_dir = new Vector2(1, 0.2f).normalized;
				}
				else if(i == 1)
				{
					atb.move_dir = new Vector2(1, -0.2f).normalized;
				}
				else if(i == 2)
				{
					atb.move_dir = new Vector2(-1, 0.2f).normalized;
				}
				else if(i == 3)
				{
					atb.move_dir = new Vector2(-1, -0.2f).normalized;
				}
				atb.speed = 2.5f;
				// Only the master client's copies are flagged as server objects.
				atb.isServerObj = PhotonNetwork.isMasterClient;
				
				new_slime.AddComponent<FadeInObj>();
				new_slime.GetComponent<FadeInObj>().fade_time = 0.3f;
				
				// Because this is inside the loop, the owner's client reports the passive trigger
				// once per slime ball, four times per cast.
				if(props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
				}
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
	}
}
