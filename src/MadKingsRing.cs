/*
 * Grants a timed berserk buff when the owner kills an enemy. After pickup it observes EnemyKilled
 * and rolls a seeded chance for kills by the owner. TriggerEffect applies or removes the stat
 * changes and the effect object, and Update ends the buff after duration seconds.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class MadKingsRing : PropTreasure, Observer
	{
		public int triggerPossibility = 5;
		public float duration = 15f;
		public GameObject buffEffect_prefab;

		private float duration_timer = 0f;
		private bool isTriggerEffect = false;

		private GameObject buffEffectObj = null;


		void Update()
		{
			if(isTriggerEffect)
			{
				duration_timer += Time.deltaTime;
				if(duration_timer > duration)
				{
					TriggerEffect(false);
				}
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			EnemyKilledSub.getSingleton().removeObserver(this);
		}
	

		protected override void PickUp()
		{
			base.PickUp();
			EnemyKilledSub.getSingleton().addObserver(this);
			Debug.Log("pick up MadKingsRing");
		}

		public void onNotify(ObEvent obEvent)
		{
			// Kills during an active buff are ignored, so the buff is neither extended nor
			// stacked.
			if(isTriggerEffect)
			{
				return;
			}
			
			switch (obEvent.type)
			{
				
				case ObEventType.EnemyKilled:
					if (obEvent.obj == null) {
						return;
					}
					
					if (props.owner == null) {
						return;
					}
					
					MonsterValue mv = (MonsterValue)obEvent.obj;
					if(mv.attaker_name != props.owner.name)
					{
						return;
					}

					if (props.owner.IsAlive) {

						// The roll is seeded from props.Sync_Seed so clients with the same seed
						// get the same result; the global Random state is saved and restored so
						// other random draws are unaffected.
						UnityEngine.Random.State originalState = UnityEngine.Random.state;
						UnityEngine.Random.InitState(props.Sync_Seed);
						int rand_value = UnityEngine.Random.Range(0,100);
						if(props.IsOwner){
							props.Sync_Seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
						}
						UnityEngine.Random.state = originalState;

						// rand_value is 0 to 99, so triggerPossibility 5 triggers on 0 to 4, a 5
						// percent chance.
						if(rand_value < triggerPossibility)
						{
						
							TriggerEffect(true);
						}
					}
					break;
			}
		}


		public void TriggerEffect(bool trigger)
		{
			if(null == props.owner)
			{
				return;
			}
			Debug.Log("TriggerEffect MadKingsRing : "+trigger);
			// The equality check keeps the +10/-10/+0.2 changes from being applied or removed
			// twice in a row.
			if(isTriggerEffect != trigger)
			{
				isTriggerEffect = trigger;
				duration_timer = 0f;
				if(trigger)
				{
					props.owner.propertiesInspector.attack += 10;
					props.owner.propertiesInspector.defence -= 10;
					props.owner.moveSpeed_factor += 0.2f;

					buffEffectObj = Instantiate(buffEffect_prefab);
					buffEffectObj.transform.parent = props.owner.NoumenonTransform;
					buffEffectObj.transform.localScale = Vector3.one;
					buffEffectObj.transform.localPosition = new Vector3(-0.4f, -0.32f, 0f);
					
					
				}
				else
				{
					props.owner.propertiesInspector.attack -= 10;
					props.owner.propertiesInspector.defence += 10;
					props.owner.moveSpeed_factor -= 0.2f;

					if(buffEffectObj != null)
						Destroy(buffEffectObj);
				}
			}
		}
	}
}
