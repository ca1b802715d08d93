/*
 * Using the item applies a berserk buff at once. Animation speed is multiplied (local owner only),
 * the move factor gains speedAdd_factor − 1, and attack damage is multiplied. An optional effect
 * is attached at the owner's tip transform. StopEffect reverses each change once, guarded by
 * isBecomeBerserker, and Update calls it when the owner dies.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	//狂暴药水
	public class GoBallisticPotion : Potion {

		public float damage_factor = 1.3f;//攻击力倍率
		public float speedAdd_factor = 1.5f;//速度倍数
		public GameObject inspire_effect_prefab;
		private bool isBecomeBerserker = false;
		private GameObject effect_obj;
		protected override void Update ()
		{
			base.Update ();
			if(owner == null){
				return;
			}
			if(!isBecomeBerserker){
				return;
			}
			if(!owner.IsAlive){
				StopEffect();
			}
		}

		[DoNotRename]
		public override void UseItem (int seed)
		{
			base.UseItem (seed);
			GoBallistic ();
		}
		
		private void GoBallistic(){
			if(owner.IsOwner)
				owner.multiplyAnimSpeedFactor(speedAdd_factor);
			// With 1.5 this adds 0.5, and StopEffect subtracts the same 0.5.
			owner.moveSpeed_factor += speedAdd_factor - 1;
			owner.attack_damage_factor *=  damage_factor;
			isBecomeBerserker = true;
			if(inspire_effect_prefab != null)
			{
				effect_obj = GameObject.Instantiate(inspire_effect_prefab) as GameObject;
				effect_obj.transform.name = inspire_effect_prefab.transform.name;
				effect_obj.transform.parent = owner.tip;
				effect_obj.transform.localPosition = new Vector3(0.0f,0.3f,-0.3f);
				effect_obj.transform.localScale = new Vector3(1.4f, 1.4f, 1.0f);
				effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
			}
		}
		[DoNotRename]
		protected override void TakeEffect ()
		{
			ShowEffect();
		}
		
		protected override void StopEffect ()
		{
			if(!isBecomeBerserker){
				return;
			}
			isBecomeBerserker = false;
			// This uses the same IsOwner check as GoBallistic, so the animation factor is only
			// divided where it was multiplied.
			if(owner.IsOwner)
				owner.multiplyAnimSpeedFactor(1 / speedAdd_factor);
			owner.moveSpeed_factor -=  speedAdd_factor - 1;
			owner.attack_damage_factor /=  damage_factor;
			if(inspire_effect_prefab != null && effect_obj != null)
			{
				GameObject.Destroy(effect_obj);
			}
		}
	}
}
