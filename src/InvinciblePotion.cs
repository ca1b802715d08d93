/*
 * Drinking makes the owner unattackable for the potion's duration and raises the attacked
 * hard-value factor twentyfold. It also attaches an effect object under the owner's noumenon
 * transform. StopEffect acts only while in use: it restores attackability, divides the factor back
 * and destroys the effect. TakeEffect does nothing.
 */
using UnityEngine;

namespace Solvenex{
	//无敌药水
	public class InvinciblePotion : Potion {
		public GameObject invincible_effect_prefab;
		private GameObject effect_obj;
		protected override void DrinkPotion (int seed)
		{
			base.DrinkPotion (seed);
			Invincible();
			ShowEffect ();
		}

		void Invincible()
		{
			owner.CanBeAtackedLockTimer = duration;
			owner.SetIsCanBeAttacked (false);
			owner.beAttacked_hardValue_factor *= 20;
			owner.ResetHardValueByArmor ();
			effect_obj = GameObject.Instantiate (invincible_effect_prefab) as GameObject;
			effect_obj.transform.parent = owner.transform.Find ("noumenon");
			effect_obj.transform.localPosition = new Vector3 (-0.3f, -0.3f, -0.02f);
		}
		[OPS.Obfuscator.Attribute.DoNotRename]
		protected override void TakeEffect ()
		{

		}
		
		protected override void StopEffect ()
		{
			if(!IsUsing){
				return;
			}
			base.StopEffect();
			owner.SetIsCanBeAttacked (true);
			owner.beAttacked_hardValue_factor /= 20;
			owner.ResetHardValueByArmor ();
			GameObject.Destroy (effect_obj);
		}
	}
}
