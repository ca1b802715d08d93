/*
 * After pickup, listens for the owner being hit; when the attacker carries a Monster component,
 * that monster loses 0.3 from its attack-damage and move-speed factors and gets an effect
 * attached. Each monster is weakened at most once, tracked in effect_monster_list, and the
 * listener is removed when this object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex{
	public class PotionOfPacification: PropTreasure, Observer{
		public GameObject effect_prefab;
		List<Monster> effect_monster_list = new List<Monster>();		//触发效果的怪物列表

        void OnDestroy(){
			ClearSelfFromSub ();
		}

		protected override void PickUp (){
			base.PickUp ();
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
		}

		//解除监听者与驱动者的关系
        public void ClearSelfFromSub(){
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);			
		}

		/**********************************Observer  Function********************************************************/
		//监听'角色受击后'驱动者反馈的消息
		public void onNotify(ObEvent obEvent){
			ObEventType type = obEvent.type;
			switch (type) {
			case ObEventType.CharacterBeAttackedAfter:
				if(props.owner==null)
					return;
				{
					AttackInfo attackInfo = (AttackInfo)obEvent.obj;
					// The owner is matched by transform name, so any other object with the same
					// name would also count as the owner.
					if(attackInfo.injurer!=null && attackInfo.injurer.name.Equals(props.owner.transform.name)){	//自己受击
						if(attackInfo.attacker!=null){	//攻击者为怪物
							Monster monster = ((Monster)attackInfo.attacker.GetComponent<Monster>());
							if(monster!=null){
								Debug.LogWarning("monster atk hero : "+monster.gameObject.name);
								TriggerEffect(monster);
							}
						}
					}
				}
				break;
			}
		}

		void TriggerEffect(Monster monster){
			// Only the first null entry is removed per call.
			effect_monster_list.Remove (null);
			if (effect_monster_list.Contains (monster))
			    return;
			if(!monster.m_isEffectByDebuff)
                return;
			Debug.LogWarning("TriggerEffect PotionOfPacification");
			effect_monster_list.Add (monster);
			// Example: factors of 1.0 become 0.7; monsters with m_isEffectByDebuff false are left
			// untouched and not recorded.
			monster.attack_damage_factor -= 0.3f;
			monster.moveSpeed_factor -= 0.3f;

			GameObject effect = (GameObject)Instantiate (effect_prefab);
			if (effect != null) {
				effect.transform.parent = monster.transform;
				effect.transform.localPosition = new Vector3 (0, -0.1f, 0);
				effect.transform.localScale = Vector3.one;
			}
		}
	}
}
