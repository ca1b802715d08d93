/*
 * Runs the same timed life and seeded casting loop as MagicCrystal: it lives for duration seconds,
 * then plays "disappear", and while alive fires demon orb bullets at random targets, reseeding
 * Random from m_seed on each cast so clients agree. A monster-owned orb searches only
 * monster_layer within 8.5 units. Bullet damage is a fixed 35, or 25 plus the owning hero's attack
 * when a HeroBase owner exists, with no damage factor applied.
 */
using UnityEngine;

namespace Solvenex
{
	public class MagicCrystal_DemonOrb : ExtraObjInNet 
	{
		
		public float duration;
		private float duration_timer = 0f;

		public float cast_interval;
		private float cast_timer = 0f;

		public GameObject cast_bullet_prefab;
		public float bullet_born_height;

		private bool isOver = false;
		private int explode_damage = 0;

		public MagicCrystal_DemonOrb() { }

		protected override void Start()
		{
			base.Start ();
		}
		protected override void InitExtraObj ()
		{
			base.InitExtraObj ();
			cast_timer = 0.8f;
			explode_damage = 35;
			//增加伤害
			if (this.owner_net != null) {
				HeroBase hb = this.owner_net.GetComponent<HeroBase> ()as HeroBase;
				if (hb != null) {
					// Example: Attack 18 gives 25 + 18 = 43, which replaces the default of 35.
					explode_damage = 25 + hb.Attribute.Attack;
				}
			}
		}


		protected override void Update()
		{
			base.Update ();

			if (!IsInitOver) {
				return;
			}
			if (isOver) {
				return;
			}

			if (duration_timer < duration) {
				duration_timer += Time.deltaTime;
			} else {
				isOver = true;
				// Once isOver is set, later frames return early, but this frame still goes on to
				// the cast check below.
				animator.CrossFade ("disappear", 0.1f);
			}

			if (cast_timer > 0) {
				cast_timer -= Time.deltaTime;
			} else {
				Random.InitState (m_seed);
				m_seed++;

				Transform target_trans = null;
				if (ownerType == OwnerType.Monster) {
					target_trans= MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.monster_layer,this.transform,8.5f);
				} else {
					target_trans= MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer,this.transform,9f);
				}

				if (target_trans != null) {
					// The interval is jittered to 80–120% of cast_interval; for example, 2 s
					// becomes somewhere between 1.6 and 2.4 s.
					cast_timer = Random.Range (0.8f, 1.2f) * cast_interval;
					OnEventCastBullet (target_trans.position);
				}
			}
		}

		private void OnEventCastBullet(Vector3 atk_pos)
		{
			GameObject bullet = GameObject.Instantiate (cast_bullet_prefab);
			bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			bullet.transform.position = this.transform.position;
			Anim_DemonOrb_Bullet bullet_ctrl = bullet.GetComponent<Anim_DemonOrb_Bullet> ();
			bullet_ctrl.SendMessage ("MsgSetupAttackPos", atk_pos);
			bullet_ctrl.born_height = bullet_born_height;

			if (atk_pos.x > transform.position.x) {
				bullet.GetComponent<Entity> ().changeDir (1);
			} else {
				bullet.GetComponent<Entity> ().changeDir (-1);
			}


			DamageInfo bullet_dmgInfo = bullet.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			bullet_dmgInfo.tag = damageInfo.tag;
			bullet_dmgInfo.damage = explode_damage;
			bullet_dmgInfo.attacker_team_type = team_type;
		}


	}







}
