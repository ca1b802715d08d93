/*
 * Drinking attaches a flame effect to each foot and records the start position. While the owner
 * moves, Update drops an "ignition_fire" damage effect each time the weighted distance from the
 * last drop exceeds 0.8, rotated to the direction of travel. A foot sound repeats every 1.9 s
 * while more than 2 s remain, and the foot particles stop at 1 s left. StopEffect and OnDestroy
 * destroy both foot effects. An achievement follows after 3 s for the local owner.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	//点燃药水  烧脚印
	public class IgnitionPotion : Potion {
		public GameObject ignition_effect_prefab;
		private int ignition_fire_damage = 15;
		private HeroAnim owner_anim;
		private GameObject ignition_effect_lfoot;
		private GameObject ignition_effect_rfoot;
		private Vector3 last_burn_p;
		public string ignition_foot_audio;
		private bool isOver;
		private bool toOver;
		float foot_ignition_audio_timer = 0f;

		
		protected override void Awake (){
			base.Awake();
			isUsed = false;
			isOver = false;
			toOver = false;
		}
		
		protected override void DrinkPotion (int seed)
		{
			base.DrinkPotion (seed);
			isUsed = true;
			owner_anim = owner.GetComponent<HeroAnim>();
			ignition_effect_lfoot = GameObject.Instantiate(ignition_effect_prefab) as GameObject;
			ignition_effect_lfoot.transform.parent = owner.transform.Find("noumenon/Lfoot");
			ignition_effect_lfoot.transform.localPosition = Vector3.zero;
			ignition_effect_rfoot = GameObject.Instantiate(ignition_effect_prefab) as GameObject;
			ignition_effect_rfoot.transform.parent = owner.transform.Find("noumenon/Rfoot");
			ignition_effect_rfoot.transform.localPosition = Vector3.zero;
			last_burn_p = owner.transform.position;
			
			StartCoroutine (AchievementDelay ());
		}

		IEnumerator AchievementDelay ()
		{
			yield return new WaitForSeconds (3f);
			if(owner!=null && owner.IsOwner)
				ddSystem.achievementMgr.GainAchievement (AchievementType.Incendiary);
		}
		
		protected override void Update ()
		{
			base.Update ();
			if(!IsUsed || isOver){
				return;
			}
			if(owner == null){
				return;
			}
			if(owner_anim.isMoving()){
				Vector3 p = owner.transform.position;
				// The y difference is weighted by 2 under the root. Moving 0.6 straight up gives
				// sqrt(0.72) ≈ 0.85, enough to drop fire, while 0.6 sideways gives 0.6 and does
				// not.
				float move_distance = Mathf.Sqrt( 
				                     (p.x - last_burn_p.x) * 
				                     (p.x - last_burn_p.x) + 
				                     (p.y - last_burn_p.y) * 
				                     (p.y - last_burn_p.y)  * 2);
				if(move_distance > 0.8f){
					GameObject go = ddSystem.effectsMgr.getEffectByName("ignition_fire");
					p.y -= 0.02f;
					go.transform.position = p;
					DamageInfo temp_damageInfo = go.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					// Fire damage is the base 15 plus the owner's attack stat, and the team is set
					// from the owner's team type.
					temp_damageInfo.damage = ignition_fire_damage + owner.Attribute.Attack;
					temp_damageInfo.tag = "mDamage_collider";
					temp_damageInfo.attacker_team_type = owner.MyTeamType;
					// The angle is folded into −90..90, so leftward and rightward travel get the
					// same tilt: 180° becomes 0°, and 135° becomes −45°.
					float angle = Mathf.Atan2(p.y - last_burn_p.y, p.x - last_burn_p.x) * 180 / Mathf.PI;
					if(angle > 90)
					{
						angle = -180 + angle;
					}
					else if(angle < -90)
					{
						angle = 180 + angle;
					}
					go.transform.rotation = Quaternion.Euler(new Vector3(0,0, angle));
					last_burn_p = p;
				}
			}
			foot_ignition_audio_timer -= Time.deltaTime;
			if(foot_ignition_audio_timer < 0 && timer > 2f) 
			{
				foot_ignition_audio_timer = 1.9f;
				ddSystem.audioMgr.playSoundEffect(ignition_foot_audio,false,false,true);
			}
			// toOver makes this run once. Stop halts emission, and the foot objects stay until
			// StopEffect destroys them.
			if(timer <= 1f && !toOver){
				toOver = true;
				if(null != ignition_effect_lfoot){
					var temp_psList = ignition_effect_lfoot.GetComponentsInChildren<ParticleSystem>();
					for(int i = 0;i<temp_psList.Length;i++){
						temp_psList[i].Stop();
					}
				}
				if(null != ignition_effect_rfoot){
					var temp_psList = ignition_effect_rfoot.GetComponentsInChildren<ParticleSystem>();
					for(int i = 0;i<temp_psList.Length;i++){
						temp_psList[i].Stop();
					}
				}
			}
		}
		
		protected override void StopEffect ()
		{
			base.StopEffect ();
			isOver = true;
			if(null != ignition_effect_lfoot){
				GameObject.Destroy(ignition_effect_lfoot);
			}
			if(null != ignition_effect_rfoot){
				GameObject.Destroy(ignition_effect_rfoot);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if(null != ignition_effect_lfoot){
				GameObject.Destroy(ignition_effect_lfoot);
			}
			if(null != ignition_effect_rfoot){
				GameObject.Destroy(ignition_effect_rfoot);
			}
		}
		
	}
}
