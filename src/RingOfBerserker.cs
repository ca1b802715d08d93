/*
 * After pickup, listens for attacks; when the owner lands a critical hit with no cooldown running,
 * it heals recoverHp_eachTime, shows the number and attaches an effect. The owner's client also
 * reports the passive trigger. A takeEffect_interval-second cooldown then starts, which Update
 * counts down only once the item is picked up.
 */
using UnityEngine;

namespace Solvenex{
	/*
	 *狂人之戒：每次暴击回复血量；内置CD  
	 */
	public class RingOfBerserker : PropTreasure, Observer {
		public int recoverHp_eachTime;
		public int takeEffect_interval;
		public GameObject effect_prefab;
		float takeEffect_timer;

		protected override void PickUp (){
			base.PickUp ();
			CharacterAttackSub.GetInstance().addObserver(this);
		}

		void OnDestroy(){
			ClearSelfFromSub ();
		}

		void Update(){
			if(!props.isPickup)		//还没被拾取
				return;
			if(takeEffect_timer>0)
				takeEffect_timer-=Time.deltaTime;
		}

		public void onNotify(ObEvent obEvent){		//监听'角色攻击反馈'驱动者反馈的消息
			if(takeEffect_timer>0)
				return;
			if(props.owner==null)
				return;
			ObEventType type = obEvent.type;
			switch (type) {
			case ObEventType.CharacterAttack:
				if(props.owner==null)
					return;
				{
					AttackInfo attackInfo = (AttackInfo)obEvent.obj;
					// The attacker is matched to the owner by transform name.
					if(attackInfo!=null && attackInfo.attacker!=null && attackInfo.attacker.name.Equals(props.owner.transform.name)){
						if(attackInfo.isCritial){
							takeEffect_timer = takeEffect_interval;
							props.owner.propertiesInspector.CurrentHp += recoverHp_eachTime;
							props.owner.DamageValueShow(recoverHp_eachTime,false,Debuff.DebuffType.None);
							GameObject effect = ddSystem.effectsMgr.getEffectByName(effect_prefab.name);
							Transform noumenon_trans = props.owner.NoumenonTransform;
							effect.transform.parent = noumenon_trans;
							// Offsets the effect inside noumenon by minus noumenon's local x and
							// minus BodyHeight, so it sits below the body rather than at its
							// origin.
							effect.transform.localPosition = new Vector3(-noumenon_trans.transform.localPosition.x,-props.owner.BodyHeight,0);
							if(props.owner.IsOwner){
								PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
							}
						}
					}
				}
				break;
			}
		}

		//解除监听者与驱动者的关系
		public void ClearSelfFromSub(){
			CharacterAttackSub.GetInstance().removeObserver(this);			
		}
	}
}
