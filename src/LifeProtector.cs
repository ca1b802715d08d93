/*
 * Gives the owner one revival, re-armed on each effective stage change while they are alive.
 * PickUp arms the charge and subscribes to CharacterBeAttackedAfter and EffectiveStageChange. On
 * the owning client, a hit that left the owner dead spends the charge in BeAttack, which revives
 * them at 1 HP with five seconds of immunity. An RPC then repeats the revival on every client and
 * shows the effect.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Solvenex
{
	public class LifeProtector : PropTreasure, Observer
	{
		private bool isCanUse;
        public GameObject protect_effect_prefab;
		
		protected override void Start()
		{
			base.Start();
			
		}
				
		// Update is called once per frame
		void Update()
		{
			if(!props.isPickup) return;
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this,0);
			EffectiveStageChangeSub.GetInstance().addObserver(this);
			isCanUse = true;
		}
		
		public void onNotify (ObEvent obEvent)
		{
			if(props.owner == null){
				Debug.LogWarning("props owner === null");
				return;
			}

			// Only the client that owns the character handles events, so the revival is decided
			// once and spread by RPC.
			if(!props.owner.IsOwner){
				return;
			}
			switch (obEvent.type)
			{
				case ObEventType.CharacterBeAttackedAfter:
					if(props.owner == null)
					{
						return;
					}
					AttackInfo atkInfo = (AttackInfo)obEvent.obj;
					if(atkInfo != null)
						StartCoroutine(BeAttack(atkInfo));
					
					break;
				
				case ObEventType.EffectiveStageChange:
					if(props.owner == null)
					{
						return;
					}
					if(props.owner.IsAlive)
						isCanUse = true;
					break;
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			EffectiveStageChangeSub.GetInstance().removeObserver(this);
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
		}
		
		IEnumerator BeAttack(AttackInfo attackInfo)
		{
			if(attackInfo.injurer == null){
				yield break;
			}
			if(attackInfo.injurer.name != props.owner.transform.name){
				yield break;
			}
			if(isCanUse && props.owner.IsAlive == false)
			{
				isCanUse = false;
				if(props.owner.IsOwner){
					props.owner.propertiesInspector.CurrentHp = 1;
					props.owner.IsAlive = true;
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
					props.owner.SetIsCanBeAttacked(false);
					props.owner.CanBeAtackedLockTimer = 5f;
					
					// The RPC goes out after the end of the frame; the local state is already
					// restored by then.
					yield return new WaitForEndOfFrame();
					
					photonView.RPC("OnEventLifeProtectorTrigger",PhotonTargets.All);
				}
			}
		}
		
		[PunRPC]
		protected void OnEventLifeProtectorTrigger()
		{
			// On the owning client this repeats what BeAttack already set; on other clients it is
			// the revival itself.
			props.owner.propertiesInspector.CurrentHp = 1;
			
			props.owner.IsAlive = true;

			GameObject protect_effect = Instantiate(protect_effect_prefab) as GameObject;

			protect_effect.transform.parent = props.owner.NoumenonTransform;
			
			protect_effect.transform.localPosition = new Vector3(-0.3f, -0.3f, -0.1f);
			
			
			props.owner.SetIsCanBeAttacked(false);
			props.owner.CanBeAtackedLockTimer = 5f;
			
			if(props.owner.IsOwner){
				ddSystem.achievementMgr.GainAchievement(AchievementType.Life_or_Death);
			}
		}
	}
}
