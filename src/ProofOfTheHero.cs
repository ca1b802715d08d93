/*
 * Grants a bonus while a health condition holds: the Hero type adds 20 attack while HP is exactly
 * full, and the Zealot type adds 20 critical while HP is at or below 20% of max. isTriggerProof
 * records whether the bonus is applied, so Update adds or removes it once per change. PickUp
 * registers this component on the owner's matching proof field.
 */
using UnityEngine;

namespace Solvenex{
	public class ProofOfTheHero : PropTreasure {
		public ProofType proofType = ProofType.Hero;
		bool isTriggerProof=false;

		public enum ProofType{Hero,Zealot};

		protected override void PickUp (){
			base.PickUp ();
			if(proofType == ProofType.Hero)
				props.owner.isHeroProof = this;
			else
				props.owner.isZealotProof = this;
		}

		void Update(){
			if(props.owner==null)
				return;
			if(proofType == ProofType.Hero){
				if(props.owner.propertiesInspector.CurrentHp == props.owner.propertiesInspector.maxHp){		//1.满血时：自身攻击力+20
					if(!isTriggerProof){
						isTriggerProof = true;
						props.owner.propertiesInspector.attack += 20;
					}
				}else{
					if(isTriggerProof){
						isTriggerProof = false;
						props.owner.propertiesInspector.attack -= 20;
					}
				}
			}else{
				// Example: maxHp 150 gives a threshold of 30, so 30 HP qualifies and 31 does not.
				if(props.owner.propertiesInspector.CurrentHp <= props.owner.propertiesInspector.maxHp*0.2f){		//2.血量低于20%时：暴击率提高20%
					if(!isTriggerProof){
						isTriggerProof = true;
						props.owner.propertiesInspector.critical += 20;
					}
				}else{
					if(isTriggerProof){
						isTriggerProof = false;
						props.owner.propertiesInspector.critical -= 20;
					}
				}
			}
		}

		/// <summary>
		/// Applies the bonus at once when the condition holds, setting the flag so Update removes
		/// it later.
		/// </summary>
		public void TriggerEffect(){
			if(props.owner==null) return;
			if(proofType == ProofType.Hero){
				if(props.owner.propertiesInspector.CurrentHp == props.owner.propertiesInspector.maxHp){		//1.满血时：自身攻击力+20
					isTriggerProof = true;
					props.owner.propertiesInspector.attack += 20;
				}
			}else{
				if(props.owner.propertiesInspector.CurrentHp <= props.owner.propertiesInspector.maxHp*0.2f){		//2.血量低于20%时：暴击率提高20%
					isTriggerProof = true;
					props.owner.propertiesInspector.critical += 20;
				}
			}
		} 
	}
}
