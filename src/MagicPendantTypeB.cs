/*
 * Fires a timed volley of bullets from the owner. Use arms the volley with 20 bullets, the prop's
 * Sync_Seed and a surrounding armour effect. Update then spawns one bullet every 0.3 seconds while
 * the owner is alive. After the last bullet it consumes the prop and stops the effect's particles.
 */
using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 暗杀者战术宝石（道具）.
	/// </summary>
	public class MagicPendantTypeB : PropActive 
	{
		public GameObject magicPendantTypeB_bullet_prefab;
		//防护装甲
		public GameObject magic_surround_prefab;
		GameObject magic_surround_obj;

		int bullet_number;
		float born_bullet_timer;
		/// <summary>
		/// Update reads props.owner only after this flag is true, so it does nothing before Use.
		/// </summary>
		bool isUsing = false;

		int sync_seed = -1;

		public override void Start()
		{
			base.Start();
		}

		public override void Use()
		{
			if (props.owner == null)
			{
				return;
			}
			base.Use();
			//instantiate this.
			bullet_number = 20;
			// A zero timer goes negative on the first Update, so the first bullet fires at once
			// and the twentieth about 5.7 seconds later.
			born_bullet_timer = 0;
			isUsing = true;

			sync_seed = props.Sync_Seed;

			magic_surround_obj = ddSystem.effectsMgr.getEffectByName(magic_surround_prefab.name);
			if (magic_surround_obj != null)
			{
				magic_surround_obj.transform.parent = this.props.owner.transform.Find("noumenon");
				// The position is local to noumenon, so this cancels the noumenon's x offset and
				// lowers the effect by BodyHeight.
				magic_surround_obj.transform.localPosition = new Vector3(-this.props.owner.NoumenonTransform.localPosition.x, -this.props.owner.BodyHeight, 0.1f);
			}
		}

		void Update()
		{
			if (this.isUsing && props.owner.IsAlive)
			{
				born_bullet_timer -= Time.deltaTime;

				if (born_bullet_timer < 0)
				{
					born_bullet_timer = 0.3f;

					GameObject item = GameObject.Instantiate(magicPendantTypeB_bullet_prefab) as GameObject;
					item.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
					item.transform.localScale = this.props.owner.transform.localScale;
					item.transform.localRotation = this.props.owner.transform.localRotation;
					Vector3 posToHost = props.owner.transform.localPosition;
					posToHost.x = posToHost.x +props.owner.getDir() *0.3f;
					item.transform.localPosition = posToHost;
					item.GetComponent<FlyingObj>().seed = sync_seed;
					// Consecutive bullets get consecutive seeds, counting up from the prop's
					// Sync_Seed.
					++sync_seed;

					Transform trans = item.transform.Find("noumenon/damageObject");
					trans.tag = "mDamage_collider";
					DamageInfo damage_info = trans.GetComponent<DamageInfo>();
					damage_info.damage = (int)((this.props.owner.propertiesInspector.attack)  * this.props.owner.actPropsDamageFactor);
					damage_info.hard_value = 1;
					// 如果不加这句，会造成本职业玩家自己受伤
					damage_info.attacker_team_type = this.props.owner.MyTeamType;
					bullet_number--;
					if (bullet_number == 0)
					{
						this.isUsing = false;
						props.DestorySelf();

						if(magic_surround_obj != null && magic_surround_obj.GetComponentInChildren<ParticleSystem>()!=null)
						{
							magic_surround_obj.GetComponentInChildren<ParticleSystem>().Stop();
						}
					}

				}
			}
		}
	
		
	}
}
