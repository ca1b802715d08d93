/*
 * A treasure that can make its owner's hits drop coins. After pickup it listens for character
 * attacks, but only the master client acts on them. When the owner is the attacker and the roll
 * succeeds, it drops coin_num coins at the injured target's local position. It then broadcasts an
 * RPC that reports the passive trigger on the owner's client. A success disables the ring until
 * Update's cooldown ends.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class ThiefRing : PropTreasure, Observer
	{
		private float active_timer;
		public float steal_money_pro = 30; // 30%
		public float coin_num = 2;
		private float active_interval = 10;
		private bool isCanActive = true;
	
		public ThiefRing()
		{
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		void Update()
		{
			if(!isCanActive)
			{
				active_timer -= Time.deltaTime;
				// active_timer starts at 0, so the first cooldown ends on the next frame. Later
				// cooldowns last active_interval, 10 seconds, because re-enabling resets the timer
				// to it.
				if(active_timer < 0)
				{	
					active_timer = active_interval;
					isCanActive = true;
				}
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
		}		
		
		protected override void PickUp()
		{
			base.PickUp();
			
			CharacterAttackSub.GetInstance().addObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{			
			if(!PhotonNetwork.isMasterClient)
				return;
			
			if(!isCanActive)
				return;
				
			ObEventType ev_type = obEvent.type;
			
			switch(ev_type)
			{
			case ObEventType.CharacterAttack:
				
				if(props.owner == null)
					return;
					
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				DropMoney(attackInfo);
			break;
			}
		}
		
		protected void DropMoney(AttackInfo attackInfo)
		{
			if(attackInfo.attacker == null)
				return;
			if(props.owner == null)
				return;
			
			// The attacker is matched to the owner by object name.
			if(!attackInfo.attacker.name.Equals(props.owner.transform.name))
				return;
			
			// r is 0 to 99 and the check is inclusive. With steal_money_pro 30, the values 0 to 30
			// succeed, which is 31 out of 100.
			int r = Random.Range(0, 100);
			if(r <= steal_money_pro)
			{
				isCanActive = false;
				
				for(int i=0; i<coin_num; ++i)
				{
					ddSystem.itemDropSys.coin_dropSys.GetCoin(attackInfo.injurer.localPosition);
				}
				
				photonView.RPC("OnEventPropsActive", PhotonTargets.All);
			}
		}
		
		[PunRPC]
		protected void OnEventPropsActive()
		{
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
		}
	}
}
