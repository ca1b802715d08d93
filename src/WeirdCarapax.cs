/*
 * A shell treasure that reduces damage from one side. On pickup it attaches a shield animation to
 * the owner and listens for hits on the owner. A qualifying hit has attack_dir LEFT while the
 * owner's direction is positive, or RIGHT while it is negative. Such a hit has its damage cut by
 * damageReduction, multiplies the owner's hard value factor by 5 once, plays the shield animation
 * and reports the trigger. Any other hit undoes that multiplier. In both cases the owner's hard
 * value is then reset from armor.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class WeirdCarapax : PropTreasure, Observer
	{
		public GameObject effect_prefab;
		private Animator effect_animator;
		
		/// <summary>
		/// Records whether the factor is currently multiplied. This keeps a run of reduced hits
		/// from applying the multiplier more than once, and means the divide only undoes a multiply
		/// that happened.
		/// </summary>
		private bool m_isReduceDamage;
		public float damageReduction = 0.3f;
		public WeirdCarapax()
		{
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			
			GameObject effect_obj = GameObject.Instantiate(effect_prefab) as GameObject;
			effect_obj.transform.parent = props.owner.NoumenonTransform;
			effect_obj.transform.localPosition = new Vector3(-0.45f, -0.3f, -0.03f);
			effect_obj.transform.localScale = effect_prefab.transform.localScale;
			effect_obj.transform.localRotation = effect_prefab.transform.localRotation;
			
			effect_animator = effect_obj.GetComponentInChildren<Animator>();
			
			m_isReduceDamage = false;
			
			CharacterBeAttackedSub.GetInstance().addObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			switch(obEvent.type)
			{
			case ObEventType.CharacterBeAttacked:
			
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				if(props.owner == null)
					return;
				// The injured character is matched to the owner by transform name.
				if((attackInfo.injurer == null)
				|| (attackInfo.injurer.name != props.owner.transform.name))
					return;
				
				if(props.owner.IsAlive)
				{
					BeAttack(attackInfo);
				}
						
			break;
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedSub.GetInstance().removeObserver(this);
		}
		
		private void BeAttack(AttackInfo attackInfo)
		{
			float fac = 1f - damageReduction;
			if((attackInfo.attack_dir == DIR.LEFT && props.owner.getDir() > 0) ||
				(attackInfo.attack_dir == DIR.RIGHT && props.owner.getDir() < 0))
			{
				// The cast truncates: 25 damage with reduction 0.3 becomes (int)17.5 = 17.
				attackInfo.real_damage = (int)(attackInfo.real_damage * fac);
				
				if(!m_isReduceDamage)
				{
					props.owner.beAttacked_hardValue_factor *= 5;
					m_isReduceDamage = true;
				}
					
						
				if(props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
				}
					
				effect_animator.Play("shield",0,0);
				
			}
			else
			{
				if(m_isReduceDamage)
				{
					m_isReduceDamage = false;
					props.owner.beAttacked_hardValue_factor /= 5;
				}
			}
			props.owner.ResetHardValueByArmor();
		}
	}
}
