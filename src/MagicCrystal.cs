/*
 * A summoned crystal that, once initialised, lives for duration seconds and then plays
 * "disappear", firing bullets at random nearby targets in the meantime. InitExtraObj schedules the
 * first cast after 0.8 s and scales damage by the owning hero's attack and actPropsDamageFactor.
 * Each cast reseeds Random with m_seed and advances it, so clients sharing the seed pick the same
 * target and the same next interval. A monster-owned crystal searches monster_layer within 8.5
 * units, then heroes of another team within 9. Any other owner searches hero_layer within 9.
 */
using UnityEngine;

namespace Solvenex
{
	public class MagicCrystal : ExtraObjInNet 
	{
		

		public float duration;
		private float duration_timer = 0f;

		public GameObject bullet_prefab;
		public float born_bullet_height;
		public float cast_interval;
		private float cast_timer = 0f;
		public int damage;
		private int bullet_damage = 0;

		private bool isOver = false;

		public MagicCrystal() { }

		protected override void Start()
		{
			base.Start ();
		}
		protected override void InitExtraObj ()
		{
			base.InitExtraObj ();
			cast_timer = 0.8f;
			bullet_damage = damage;
			//增加伤害
			if (this.owner_net != null) {
				HeroBase hb = this.owner_net.GetComponent<HeroBase>()as HeroBase;
				if (hb != null) {
					// Example: damage 10, Attack 20 and factor 1.5 give (10 + 20) * 1.5 = 45,
					// truncated to an int.
					bullet_damage = (int)((damage+hb.Attribute.Attack)*hb.actPropsDamageFactor);
				}
			}
		}

		protected override void Update() {
			base.Update ();
			if (!IsInitOver) {
				return;
			}
			if (isOver) {
				return;
			}
			if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash == Animator.StringToHash ("Base Layer.disappear")) {
				return;
			}

			if (duration_timer < duration) {
				duration_timer += Time.deltaTime;
			} else {
				isOver = true;
				animator.CrossFade ("disappear", 0.1f);
			}

			if (cast_timer > 0) {
				cast_timer -= Time.deltaTime;
			} else {
				Random.InitState (m_seed);
				m_seed++;

				Transform rand_enemy_trans = null;
				if (ownerType == OwnerType.Monster) {
					rand_enemy_trans = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.monster_layer, this.transform, 8.5f);
					if (rand_enemy_trans == null) {
						rand_enemy_trans = MyAI.getRandomTransformDiscoveredWithOtherTeam (ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 9f, team_type);
					}
				} else {
					rand_enemy_trans = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 9f);
				}
					
				if (rand_enemy_trans != null) {
					// When no target is found, cast_timer stays at or below zero, so the search is
					// retried on every frame.
					cast_timer = Random.Range (0.8f, 1.2f) * cast_interval;
					OnEventCastBullet (rand_enemy_trans.position, bullet_damage);
				}
			}
		}
		private void OnEventCastBullet(Vector3 atk_pos, int b_damage)
		{
			GameObject bullet = GameObject.Instantiate (bullet_prefab);
			bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			bullet.transform.position = this.transform.position;
			Anim_MagicCrystal_Bullet bullet_ctrl = bullet.GetComponent<Anim_MagicCrystal_Bullet> ();
			bullet_ctrl.SendMessage ("MsgSetupAttackPos", atk_pos);
			bullet_ctrl.born_height = born_bullet_height;
			// The bullet faces right when the target lies to the right, and left otherwise,
			// including when both have the same x.
			if (atk_pos.x > transform.position.x) {
				bullet.GetComponent<Entity> ().changeDir (1);
			} else {
				bullet.GetComponent<Entity> ().changeDir (-1);
			}

			DamageInfo bullet_dmgInfo = bullet.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			bullet_dmgInfo.tag = damageInfo.tag;
			bullet_dmgInfo.damage = b_damage;
			bullet_dmgInfo.attacker_team_type = team_type;

			Debug.LogWarning (team_type);
		}

	}
}
