/*
 * Shortens the owner's skill cooldown on critical hits, at most once per takeEffect_interval
 * seconds. After pickup it observes CharacterAttack. A critical hit by the owner sets the timer,
 * calls cdCutDown with cd_cutDown_eachTime and attaches an effect to the owner, and the owning
 * client also raises the passive-trigger event. Update counts the timer down.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class NecklaceOfBerserker : PropTreasure, Observer
	{
		public int cd_cutDown_eachTime;
		public int takeEffect_interval;
		public GameObject effect_prefab;
		
		private float takeEffect_timer = 0f;

		public NecklaceOfBerserker ()
		{
		}

		protected override void PickUp ()
		{
			base.PickUp ();
			CharacterAttackSub.GetInstance().addObserver(this);
		}

		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		void Update()
		{
			if (!props.isPickup)
						return;
			// The timer runs down only after pickup, and onNotify drops every event while it is
			// above zero.
			if(takeEffect_timer>0)
			{
				takeEffect_timer -= Time.deltaTime;
			}
		}

		public void onNotify (ObEvent obEvent)
		{
			if(takeEffect_timer>0)
				return;
			
			if(props.owner == null)
				return;
			if(props.owner.Skill == null)
			{
				return;
			}
			switch (obEvent.type) {
			case ObEventType.CharacterAttack:
				if(props.owner == null)
				{
					return;
				}
				
				AttackInfo atkInfo = (AttackInfo)obEvent.obj;

				if(atkInfo!=null && atkInfo.attacker != null && atkInfo.attacker.name.Equals(props.owner.transform.name) && atkInfo.isCritial == true)
				{
					takeEffect_timer = takeEffect_interval;
					
					props.owner.Skill.cdCutDown(cd_cutDown_eachTime);
					
					GameObject load_effect = ddSystem.effectsMgr.getEffectByName(effect_prefab.name);
					Transform arm = props.owner.NoumenonTransform;
					load_effect.transform.parent = arm;
					load_effect.transform.localPosition = new Vector3(-arm.transform.localPosition.x, -props.owner.BodyHeight, 0f);
					
					
					if(props.owner.IsOwner){
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
					}
				}
				break;
			}
		}
		
		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
		}
	}
}
