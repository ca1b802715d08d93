/*
 * A treasure that summons a tentacle after enough damage. On the owner's own client it adds up the
 * damage the living owner takes from after-attack events. When the total passes a threshold, it
 * resets the total and broadcasts an RPC with a random seed. Every client then spawns a tentacle
 * skill at the owner, passes it the owner's net id and player type, seeds it and marks it passive.
 * Update keeps the threshold current and counts down a one-second gap between triggers.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class WeirdTentacle : PropTreasure, Observer
	{
		public GameObject tentacle_skill_prefab;
		/// <summary>
		/// Damage taken during the gap is neither counted nor stored, because notifications return
		/// early while the timer is positive.
		/// </summary>
		private float trigger_counter;
		public float trigger_basedOn_playerMaxHP = 0.8f;
		private int trigger_baseValue = 100;
		private float trigger_interval_timer = 1;//second
		public WeirdTentacle()
		{
		}
		
		void Update()
		{
			if(props.owner == null)
				return;
			if(!props.owner.IsOwner)
				return;
			
			if(trigger_interval_timer > 0)
			{
				trigger_interval_timer -= Time.deltaTime;
			}
			
			// The threshold is 80 percent of max HP but never below 100: maxHp 200 gives 160, and
			// maxHp 100 gives 100.
			int new_trigger_baseValue = (int)(props.owner.propertiesInspector.maxHp * trigger_basedOn_playerMaxHP);
			if(new_trigger_baseValue > 100)
				trigger_baseValue = new_trigger_baseValue;
			else
				trigger_baseValue = 100;
		}		
		
		protected override void PickUp()
		{
			base.PickUp();
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			if(props.owner == null)
				return;
			if(!props.owner.IsOwner)
				return;
			if(trigger_interval_timer > 0)
				return;
					
			switch(obEvent.type)
			{
			case ObEventType.CharacterBeAttackedAfter:
			
				if(props.owner == null)
					return;
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				if((attackInfo != null)
					&& (attackInfo.injurer != null)
					&& (attackInfo.injurer.name == props.owner.transform.name)
					&& props.owner.IsAlive)
				{
					trigger_counter += attackInfo.real_damage;
					if(trigger_counter > trigger_baseValue)
					{
						trigger_counter = 0;
						trigger_interval_timer = 1;
						// Sending the seed in the RPC lets every client give its tentacle the same
						// seed.
						photonView.RPC("OnEventTriggerTentacle", PhotonTargets.All, Random.Range(int.MinValue+1, int.MaxValue-1));										
					}
				}
			
			break;
			}
		}
		
		[PunRPC]
		protected void OnEventTriggerTentacle(int seed)
		{
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
						
			GameObject new_tentacle = GameObject.Instantiate(tentacle_skill_prefab) as GameObject;
			new_tentacle.transform.position = props.owner.transform.position;
			
			new_tentacle.BroadcastMessage("MsgSetupOwner", props.owner.NetId);
			new_tentacle.BroadcastMessage("MsgSetupOwnerType", Creature.CreatureType.Player);
					
			new_tentacle.GetComponent<ExtraObjInNet>().setSeed(seed);
			new_tentacle.GetComponent<EvilOldOne>().isPassive = true;
		}
	}
}
