/*
 * Drinking shows tips, reports the use to the potion manager, plays an effect and starts UseTimer.
 * UseTimer locks the owner for one second (input ignored, not attackable, hard-value factors ×20),
 * then calls TakeEffect to apply the stat multipliers and the scaling animation. Once the effect
 * is active, Update counts the inherited timer down and calls StopEffect on expiry or death.
 * StopEffect divides every multiplier back out, resets the scale and destroys the potion. The
 * isTakeEffect flag pairs each apply with a single revert.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace  Solvenex{
	//奇幻药水
	public class GiantPotion : Potion {
		public EffectType effectType;
		/// <summary>
		/// This is true from TakeEffect until the first StopEffect. It gates both the countdown and
		/// the revert, so the multipliers are not undone twice.
		/// </summary>
		private bool isTakeEffect = false;
		public float move_speed_percent = 1.2f;
		public float attack_speed_percent = 1.2f;
		public float beAttacked_damage_factor = 1.2f;
		public float beAttacked_hardValue_factor = 1.2f;
		public float attack_damage_factor = 1.2f;
		public float attack_hardValue_factor = 1.2f;
		public enum EffectType{
			BodyLarger,
			BodySmaller
		}
		
		[DoNotRename]
		protected override void DrinkPotion (int seed)
		{
			ShowDrinkTips();
            ddSystem.potionMgr.UsePotion(type);
			ShowEffect ();//喝水花火效果
			StartCoroutine (UseTimer ());
			if (owner.IsAlive) {
				owner.Talking (GetUseDialog (), true, false, false);
			}
		}

		protected override IEnumerator UseTimer ()
		{
			timer = duration;
			owner.CanBeAtackedLockTimer = 1f;
			owner.IgnoreInput (true);
			owner.SetIsCanBeAttacked (false);
			// The ×20 here and the ÷20 after the wait must stay paired, or the owner's hard-value
			// factors drift for good.
			owner.beAttacked_hardValue_factor *= 20;
			owner.fellDown_hardValue_factor *= 20;
			owner.ResetHardValueByArmor ();
			yield return new WaitForSeconds (1f);
			owner.beAttacked_hardValue_factor /= 20;
			owner.fellDown_hardValue_factor /= 20;
			owner.ResetHardValueByArmor ();
			owner.IgnoreInput (false);
			owner.SetIsCanBeAttacked (true);
			TakeEffect ();
		}
		
		protected override void Update ()
		{
			base.Update ();
			if(owner == null){
				return;
			}
			if(isTakeEffect){
				if(!owner.IsAlive){
					StopEffect();
				}
				timer-=Time.deltaTime;
				if(timer < 0){
					StopEffect();
				}
			}
		}
		
		[DoNotRename]
		protected override void TakeEffect ()
		{
			isTakeEffect = true;
			switch (effectType) {
			case EffectType.BodyLarger:
				Bigger ();
				break;
			case EffectType.BodySmaller:
				Smaller ();
				break;
			}

			// Move speed is additive: 1.2 adds 0.2 to the factor, and StopEffect subtracts the
			// same 0.2. The other stats are multiplied here and divided by the same values on
			// stop.
			owner.moveSpeed_factor += move_speed_percent - 1;
			owner.multiplyAnimSpeedFactor(attack_speed_percent);
			owner.damage_factor *=  beAttacked_damage_factor;
			owner.beAttacked_hardValue_factor *= beAttacked_hardValue_factor;
			owner.fellDown_hardValue_factor *= beAttacked_hardValue_factor;
			owner.attack_damage_factor *= attack_damage_factor;
			owner.attack_hardValue_factor *= attack_hardValue_factor;
			owner.ResetHardValueByArmor ();
		}
		
		protected override void StopEffect ()
		{
			if(!IsUsing){
				return;
			}
			base.StopEffect();
			if(isTakeEffect){
				isTakeEffect = false;
				// Scale is reset to one, not to the size ScaleSelf reached, so the grown or shrunk
				// size ends here.
				owner.transform.localScale = Vector3.one;
				owner.moveSpeed_factor -= move_speed_percent - 1;
				owner.multiplyAnimSpeedFactor(1 / attack_speed_percent);
				owner.damage_factor /=  beAttacked_damage_factor;
				owner.beAttacked_hardValue_factor /= beAttacked_hardValue_factor;
				owner.fellDown_hardValue_factor /= beAttacked_hardValue_factor;
				owner.attack_damage_factor /= attack_damage_factor;
				owner.attack_hardValue_factor /= attack_hardValue_factor;
				owner.ResetHardValueByArmor ();
				PotionDestorySelf ();
			}
		}
		
		private void Bigger(){
			StartCoroutine(ScaleSelf(1));
			ddSystem.audioMgr.playSoundEffect ("Potion_ChangeBodySize");
		}
		
		private void Smaller(){
			StartCoroutine(ScaleSelf(-1));
			ddSystem.audioMgr.playSoundEffect ("Potion_ChangeBodySize");
		}
		
		/// <summary>
		/// Runs three pulses of 0.26 s each. In each pulse the scale overshoots by up to 0.16 along
		/// a sine curve, settles at +0.08 and raises the base, so a larger body ends at 1.24 and a
		/// smaller one at 0.76. The x scale is signed by the owner's facing.
		/// </summary>
		private IEnumerator ScaleSelf(int scale_dir){
			float old_scale = 1f;
			float delta_scale = 0.08f;
			float delte_scale_max = delta_scale * 2;
			int times = 0;
			float scale_timer = 0f;
			float scale_time = 0.26f;
			while(times < 3){
				bool isNeedUpdateOldScale = false;
				scale_timer += Time.deltaTime;
				float temp_scale_delta = 0;
				if(scale_timer >= scale_time/2){
					temp_scale_delta = Mathf.Sin(scale_timer/scale_time * Mathf.PI) * (delte_scale_max-delta_scale) + delta_scale;
					if(scale_timer >= scale_time){
						temp_scale_delta = delta_scale;
						scale_timer = 0;
						times ++;
						isNeedUpdateOldScale = true;
					}
				}else{
					temp_scale_delta = Mathf.Sin(scale_timer/scale_time * Mathf.PI) * delte_scale_max;
				}
				
				temp_scale_delta = scale_dir * temp_scale_delta + old_scale;
				if(isNeedUpdateOldScale){
					old_scale += scale_dir * delta_scale;
				}
				Vector3 temp_scale = owner.transform.localScale;
				temp_scale.x = temp_scale.y = temp_scale_delta;
				temp_scale.x *= owner.getDir();
				owner.transform.localScale = temp_scale;
				yield return new WaitForEndOfFrame();
			}
			// Grants the achievement only for the locally owned character, after all three pulses
			// finish.
			if(owner!=null && owner.IsOwner){
				if (scale_dir == 1) {
					ddSystem.achievementMgr.GainAchievement (AchievementType.Gigantism);
				} else {
					ddSystem.achievementMgr.GainAchievement (AchievementType.Dwarfism);
				}
			}
		}

	}
}
