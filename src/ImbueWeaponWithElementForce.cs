/*
 * A picked-up treasure that keeps an elemental imbue on its owner's weapon. The client that owns
 * the photon view decides when to imbue. The imbue itself runs on every client through an RPC, and
 * it is only sent while the owner has no imbue and at least one hand has a weapon imbue.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class ImbueWeaponWithElementForce : PropTreasure
	{
		private const float imbue_interval = 10;
		public WeaponImbue.WeaponImbueType element_type;
		private float imbue_timer = 1;
	
		public ImbueWeaponWithElementForce()
		{
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		void Update()
		{
			if(!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
				return;
			if(!photonView.isActived)
				return;
			if(!photonView.isMine)
				return;
			if(!props.isPickup)
				return;
			if(props.owner == null)
				return;
				
			// The timer only counts down while the owner is unimbued. Once it is at or below zero,
			// it stays there until an imbue can be sent.
			if((imbue_timer > 0) && !props.owner.IsImbueElement)
			{
				imbue_timer -= Time.deltaTime;
			}
			else
			{
				if(!props.owner.IsImbueElement)
				{	
					if(props.owner.weaponImbue_lHand != null
					|| props.owner.weaponImbue_rHand != null)
					{
						// The next wait is 8 to 13 seconds: Random.Range(0.8, 1.3) times
						// imbue_interval of 10.
						imbue_timer = Random.Range(0.8f, 1.3f) * imbue_interval;	
						photonView.RPC("OnEventImbueWeaponWithElementForce", PhotonTargets.All);
					}
				}
			}									
		}
		
		[PunRPC]
		protected void OnEventImbueWeaponWithElementForce()
		{
			props.owner.imbueWeapon(element_type);

			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			
			// The first imbue comes about 2 seconds after pickup.
			imbue_timer = 2;
		}
	}
}
