/*
 * Softens light monster hits on the item's owner and shows a guard effect. After pickup it
 * observes CharacterBeAttacked, and BeAttack changes the event's AttackInfo in place.
 */
using UnityEngine;

namespace Solvenex
{
	public class HeartOfStone : PropTreasure, Observer
	{
		public GameObject effect_prefab;

		// Use this for initialization
		protected  override void Start()
		{
			base.Start();
		}


		void OnDestroy()
		{
			ClearSelfFromSub();
		}
				
		protected override void PickUp ()
		{
			base.PickUp ();
			CharacterBeAttackedSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent)
		{
            switch (obEvent.type)
			{
				case ObEventType.CharacterBeAttacked:
					AttackInfo attackInfo = (AttackInfo)obEvent.obj;
					// Hits are matched to the owner by transform name.
					if(attackInfo.injurer == null || attackInfo.injurer.name != props.owner.transform.name) return;	
					if(props.owner.IsAlive){
						BeAttack(attackInfo);
					}
					break;
			}
		}


		public void ClearSelfFromSub()
		{
			CharacterBeAttackedSub.GetInstance().removeObserver(this);
		}

		private void BeAttack(AttackInfo attackInfo)
		{
			// Applies only to hits with hard_value 5 or less from an object carrying a Monster
			// component.
			if (attackInfo.hard_value <= 5 && attackInfo.attacker != null && attackInfo.attacker.GetComponent<Monster>() != null )
			{                
                // Damage drops to 70 percent, truncated: 15 becomes 10, since 10.5 is cast to int.
                attackInfo.origin_damage = (int)(attackInfo.origin_damage * 0.7f);
                attackInfo.hard_value = 0;

                var effectObj = ddSystem.effectsMgr.getEffectByName(effect_prefab.name);
				Vector3 effectPos = this.props.owner.transform.position;
                // attack_dir 0 turns the effect right and moves it 0.3 left of the owner; any
                // other value mirrors this.
                if ((int)attackInfo.attack_dir == 0)
				{
					effectObj.GetComponent<Entity>().changeDir((int)DIR.RIGHT);
					effectPos.x -= 0.3f;
				}
				else{
					effectObj.GetComponent<Entity>().changeDir((int)DIR.LEFT);
					effectPos.x += 0.3f;

				}
                effectPos.y -= 0.05f;
                effectObj.transform.position = effectPos;
				effectObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				Vector3 EffectNoumenonPos = this.props.owner.transform.Find ("noumenon").localPosition;
				EffectNoumenonPos.y += 0.2f;
				// Each child of the effect is moved to the owner's noumenon local position raised
				// by 0.2.
				for (int i = 0; i < effectObj.transform.childCount; i++) {
					effectObj.transform.GetChild (i).localPosition = EffectNoumenonPos;
				}
			}
		}
	}
}
