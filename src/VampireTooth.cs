/*
 * A treasure that heals its owner for kills. On pickup it subscribes to enemy-killed events. When
 * its living owner made the kill, it heals the owner by a share of max HP. It then shows the
 * amount and a supply effect at the owner's feet, and reports the passive trigger on the owner's
 * client.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class VampireTooth : PropTreasure, Observer
	{	
		public int gain_hp_percent_per_enemy = 2; // %2
		
		public VampireTooth()
		{
		}
	
		protected override void Start()
		{
			base.Start();
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			EnemyKilledSub.getSingleton().addObserver(this);
			Debug.Log("pick up vampire tooth");
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			EnemyKilledSub.getSingleton().removeObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			switch(obEvent.type)
			{
			case ObEventType.EnemyKilled:
			
				if(obEvent.obj == null)
					return;
				if(props.owner == null)
					return;
				
				MonsterValue mv = (MonsterValue)obEvent.obj;
				
				// The killer is matched to the owner by object name.
				if(mv.attaker_name != props.owner.name)
					return;
				
				if(props.owner.IsAlive)
				{	
					// Integer math always grants at least 1 HP: maxHp 500 at 2 percent gives
					// 500*2/100+1 = 11, and maxHp 40 gives 0+1 = 1.
					int gain_hp = props.owner.propertiesInspector.maxHp *
								 gain_hp_percent_per_enemy / 100 + 1;
					
					props.owner.propertiesInspector.CurrentHp += gain_hp;
					props.owner.DamageValueShow(gain_hp, false);
					
					GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
					Transform noumenon_transform = props.owner.NoumenonTransform;
					effect.transform.parent = noumenon_transform;
					// Offsetting by minus the body's local x and minus BodyHeight places the
					// effect at the owner's root, down at foot level.
					effect.transform.localPosition = new Vector3(-noumenon_transform.transform.localPosition.x, -props.owner.BodyHeight, 0);
					
					if(props.owner.IsOwner)
					{
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
					}			
				}
				
			break;
			}
		}
		
	}
}
