/*
 * A seeded roll against the owner's resist percent decides whether the potion works. If it does,
 * Update eases move and animation speed down along a cosine over three seconds. It then puts the
 * owner in idle with input ignored, attaches a sleep effect and starts UseTimer. TakeEffect heals
 * a share of max HP, and falling down ends the effect early. StopEffect and OnDestroy give back
 * the speed lost, as tracked in old_percnet and animSpeedTaken.
 */
using UnityEngine;

namespace  Solvenex{
	//催眠药水
	public class Hypnagogue : Potion {
		public int hp_add_percent = 10;//血量增加比例  （以百分比为为单位）
		private float speedDownInterval = 3f; 	//效果持续时间
		private float speedDownTimer;
		private bool isStart;
		private float old_percnet = 1f;
		private float animSpeedTaken = 0f;	//实际减少的动画速度
        public GameObject sleep_prefab;
        private GameObject sleep_obj;

	
		protected override void DrinkPotion (int seed){
			Random.State state = Random.state;
			Random.InitState(seed);
			int p = Random.Range(0,100);
			Random.state = state;
			if(p < owner.badPotionResistPercent){
                ShowResistDrinkTips();
			}else{
				if(owner.IsAlive)
					owner.Talking(GetUseDialog(),true,false,false);
                ShowDrinkTips();
				isStart = true;
				owner.IsCanRun = false;
				old_percnet = 1f;
				animSpeedTaken = 0f;
				speedDownTimer = 0;
			}
		}

		protected override void Update ()
		{
			base.Update ();
			if(isStart){
				speedDownTimer += Time.deltaTime ;
				if(speedDownTimer >= speedDownInterval){
					speedDownTimer = speedDownInterval;
					isStart = false;
					owner.IgnoreInput(true);
					owner.ToIdleState();
					owner.EndTalking();
                    sleep_obj = GameObject.Instantiate(sleep_prefab) as GameObject;
                    sleep_obj.transform.name = sleep_prefab.transform.name;
                    sleep_obj.transform.parent = owner.tip;
                    sleep_obj.transform.localPosition = new Vector3(0.0f, 0.2f, -0.1f);
                    sleep_obj.transform.localScale = Vector3.one;
                    sleep_obj.transform.localRotation = sleep_prefab.transform.localRotation;
					StartCoroutine(UseTimer());
					return;
				}
				// p falls from 1 to 0, and each frame applies only the change since the last
				// frame. At 1.5 s, p ≈ 0.707, so the move factor has dropped by about 0.293 in
				// total.
				float p = Mathf.Cos(speedDownTimer/speedDownInterval * Mathf.PI * 0.5f);
				owner.moveSpeed_factor += p - old_percnet;
				float animBefore = owner.AnimatorSpeed;
				owner.changeAnimSpeedFactor(owner.AnimatorSpeed + p - old_percnet);
				// Animation speed is floored at 0.5, and animSpeedTaken records only what was
				// actually removed, so restoring it returns that exact amount.
				if(owner.AnimatorSpeed <= 0.5f){
					owner.changeAnimSpeedFactor(0.5f);
				}
				animSpeedTaken += animBefore - owner.AnimatorSpeed;
				old_percnet = p;
			}
			if(owner != null && owner.IsFellDown && !isStop){
				StopEffect();
				PotionDestorySelf();
				isStart = false;
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if(isStart){
				Debug.Log(old_percnet);
				owner.moveSpeed_factor += 1 - old_percnet;
				owner.changeAnimSpeedFactor(owner.AnimatorSpeed + animSpeedTaken);
			}
            if(sleep_obj != null)
            {
                GameObject.Destroy(sleep_obj);
            }
			DestorySelf();
		}

		[OPS.Obfuscator.Attribute.DoNotRename]
		protected override void TakeEffect ()
		{
			base.TakeEffect ();
			// With 10 percent and 250 max HP this heals 25, truncated toward zero.
			int value = (int)(hp_add_percent / 100f * owner.propertiesInspector.maxHp);
			if (owner.IsAlive) {
				owner.propertiesInspector.CurrentHp += value;
				owner.DamageValueShow(value,false,Debuff.DebuffType.None);
			}
		}
		
		/// <summary>
		/// Set once, so the speed restore in StopEffect runs a single time even when Update sees
		/// the owner fallen on later frames.
		/// </summary>
		bool isStop = false;
		protected override void StopEffect ()
		{
			if(isStop){
				return;
			}
			timer = 0;
			isStop = true;
			base.StopEffect();
				owner.moveSpeed_factor += 1 - old_percnet;
				owner.changeAnimSpeedFactor(owner.AnimatorSpeed + animSpeedTaken);
				owner.IsCanRun = true;
				owner.IgnoreInput(false);
            if (sleep_obj != null)
            {
                GameObject.Destroy(sleep_obj);
            }
		}
	}
}
