/*
 * A treasure that grants resistance to one debuff type. On pickup it stores itself in the owner's
 * matching resistance slot and ends any debuff of that type the owner already has. After that,
 * Trigger ends each debuff handed to it. Each ended debuff shows a resist effect, taken from the
 * shared effects manager by name and attached to the owner's body transform.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class SourceOfResistance : PropTreasure
	{
		public Debuff.DebuffType anti_type;
		public GameObject resist_effect_prefab;
		public int damage_reduce = 50;
	
		public SourceOfResistance()
		{
		}
		
		protected override void PickUp()
		{
			base.PickUp();

			// These are collected once, before the switch, so whichever case runs scans the debuff
			// components on the owner and its children.
			Debuff[] debuffs = props.owner.GetComponentsInChildren<Debuff>();
			
			switch(anti_type)
			{
				case Debuff.DebuffType.Burned:
				
					props.owner.burnedResistance = this;
					
					// Every debuff found gets DebufferTrigger, whatever its type. Only those of
					// the resisted type are ended, each with its own resist effect.
					for(int i=0; i<debuffs.Length; ++i)
					{
						debuffs[i].DebufferTrigger();
						if(debuffs[i].getInfo().debuffType == Debuff.DebuffType.Burned)
						{
							debuffs[i].debuffOver();
							resistEffect("resist_burn_effect");							
						}
					}
				break;
				case Debuff.DebuffType.Freezing:

					props.owner.freezingResistance = this;
				
					for(int i=0; i<debuffs.Length; ++i)
					{
						debuffs[i].DebufferTrigger();
						if(debuffs[i].getInfo().debuffType == Debuff.DebuffType.Freezing)
						{
							debuffs[i].debuffOver();		
							resistEffect("resist_freeze_effect");										
						}
					}
				break;
				
				case Debuff.DebuffType.Poisoned:
					
					props.owner.poisonedResistance = this;					
					for(int i=0; i<debuffs.Length; ++i)
					{
						debuffs[i].DebufferTrigger();
						if(debuffs[i].getInfo().debuffType == Debuff.DebuffType.Poisoned)
						{
							debuffs[i].debuffOver();		
							resistEffect("resist_poison_effect");										
						}
					}
				break;
			}
		}
		
		/// <summary>
		/// Ends the given debuff without checking its type; anti_type only picks which effect is
		/// shown. A type outside the three cases ends nothing but still reports the passive
		/// trigger.
		/// </summary>
		public void Trigger(Debuff debuff)
		{
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
			
			switch(anti_type)
			{
				case Debuff.DebuffType.Burned:
					debuff.debuffOver();
					resistEffect("resist_burn_effect");
				break;
				case Debuff.DebuffType.Freezing:
					debuff.debuffOver();
					resistEffect("resist_freeze_effect");
				break;
				
				case Debuff.DebuffType.Poisoned:
					debuff.debuffOver();
					resistEffect("resist_poison_effect");
				break;
			}			
		}
		
		private void resistEffect(string effect_name)
		{
			GameObject effect = ddSystem.effectsMgr.getEffectByName(effect_name);
			Transform noumenon_transform = props.owner.NoumenonTransform;
			effect.transform.parent = noumenon_transform;
			// The effect sits at local offset (-0.3, -0.3) from the owner's body.
			effect.transform.localPosition = new Vector3(-0.3f, -0.3f);						
		}
		
	}
}
