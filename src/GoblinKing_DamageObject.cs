/*
 * Turns the boss tank's axe into a damage trigger. The trigger is on only while the tank
 * animator's layer 0 is in Base Layer.move. On contact it breaks breakable entities and kills
 * monsters whose collider is tagged eBody_collider. For heroes, the hero's owner forwards the hit
 * to the master client by RPC. The boss owner applies the damage and sends the result to the other
 * clients. Each hit hero's animator is tracked while it falls, and for the first quarter of a fall
 * or death animation a separate break collider sits on that hero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using MiniJSON;
using LitJson;
using Spine;
using Newtonsoft.Json;

namespace Solvenex
{
	public class GoblinKing_DamageObject : MonoBehaviour 
	{
		public GoblinKing_AI boss_ai;
		public Animator boss_tank_animator;
		public BoxCollider2D hero_collide_break_ent;
		/// <summary>
		/// Trigger collider on this object; Update switches it on and off every frame from the tank
		/// animator's state, so the axe can hit only during the move state.
		/// </summary>
		private BoxCollider2D damage_box;
		/// <summary>
		/// Animators of heroes hit by the axe; an entry stays until Update sees its fellDown or die
		/// state pass a quarter of its length.
		/// </summary>
		private List<Animator> knock_down_hero;
		private DamageInfo damage_info;
		void Start () 
		{
			damage_box = GetComponent<BoxCollider2D>();
			damage_box.enabled = false;
			knock_down_hero = new List<Animator>();
			damage_info = GetComponent<DamageInfo>();
			StartCoroutine(setDamageInfoProcess());
			damage_info.damage = boss_ai.tank_axe_damage;
			damage_info.hard_value = 1000;
			damage_info.damage_width = 100f;
		}

		/// <summary>
		/// Writes the same damage values again 5 seconds and 15 seconds after Start, so a later
		/// change to boss_ai.tank_axe_damage within that time is picked up.
		/// </summary>
		IEnumerator setDamageInfoProcess()
		{
			yield return new WaitForSeconds(5f);
			damage_info.damage = boss_ai.tank_axe_damage;
			damage_info.hard_value = 1000;
			damage_info.damage_width = 100f;
			yield return new WaitForSeconds(10f);
			damage_info.damage = boss_ai.tank_axe_damage;
			damage_info.hard_value = 1000;
			damage_info.damage_width = 100f;
		}

		void Update () 
		{
			if(boss_tank_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.move"))
			{
				damage_box.enabled = true;
			}
			else
			{
				damage_box.enabled = false;
			}

			Animator del = null;

			// Null entries are skipped, and animators in any state other than fellDown or die stay
			// in the list unchanged.
			for(int i = 0 ; i < knock_down_hero.Count ; i++)
			{
				Animator ent_anim = knock_down_hero[i];
				if(null == ent_anim)
				{
					continue;
				}

				AnimatorStateInfo info = ent_anim.GetCurrentAnimatorStateInfo(0);

				if(info.fullPathHash == Animator.StringToHash("Base Layer.fellDown") || info.fullPathHash == Animator.StringToHash("Base Layer.die"))
				{
					float normalized_time = info.normalizedTime;
					// Example: at normalizedTime 0.1 the break collider is moved to the hero and
					// enabled; at 0.3 it is disabled and the hero is marked for removal.
					if(normalized_time < 0.25f)
					{
						hero_collide_break_ent.transform.position = ent_anim.transform.localPosition;
						hero_collide_break_ent.enabled = true;
					}
					else
					{
						hero_collide_break_ent.enabled = false;

						del = ent_anim;
					}
				}
			}

			// At most one animator leaves the list per frame: the last one found past the quarter
			// point.
			knock_down_hero.Remove(del);
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if(other.attachedRigidbody == null)
			{
				return;
			}

			if(other.attachedRigidbody.GetComponent<BreakableEntity>() != null)
			{
				BreakableEntity be = other.attachedRigidbody.GetComponent<BreakableEntity>();
				// Random.Range with int bounds excludes the upper bound, so the second argument is
				// 3 to 7.
				be.Break(-1, UnityEngine.Random.Range(3, 8));
			}

			if(other.gameObject.CompareTag("eBody_collider") && other.attachedRigidbody != null && other.attachedRigidbody.GetComponent<Monster>() != null)
			{
				other.attachedRigidbody.GetComponent<Monster>().die();
			}
			
			if(other.gameObject.CompareTag("mBody_collider") || other.gameObject.CompareTag("hero_shadow"))
			{
				Hero other_hero = other.attachedRigidbody.GetComponent<Hero>();
				if(other_hero == null)
				{
					return;
				}

				// The hero's owning client applies no damage itself; it asks the master client
				// through the boss's PhotonView and starts tracking the fall locally.
				if(other_hero.IsOwner) // 如果是hero主机请求
				{
					if(other_hero.IsAlive)
					{
						boss_ai.photonView.RPC("RpcAxeColliderHero", PhotonTargets.MasterClient);
						
						Animator ent_anim = other.attachedRigidbody.GetComponent<Animator>();
						if(!knock_down_hero.Contains(ent_anim))
						{
							knock_down_hero.Add(ent_anim);
						}
					}
				}
				else if(boss_ai.photonView.isMine && other_hero.SelfPing < 150) // 如果是主机确认
				{
					if(other_hero != null && other_hero.IsAlive)
					{
						boss_ai.axeCollideHero(other);	

						AttackInfo ai = new AttackInfo();
						
						ai.origin_damage = damage_info.damage;
						ai.hard_value = damage_info.hard_value;
						ai.isCritial = false;
						
						ai.attacker = boss_ai.transform;
						ai.injurer = other_hero.transform;
						
						int damage_res = other_hero.BeAttacked(ai, damage_info.back_dis, true);
						
						// A fixed push toward negative x, used for the local hit reaction and sent
						// unchanged in the message below.
						Vector3 hit_force = new Vector3(-1f, 0f, 0f);
						other_hero.HardValueHandle(ai.hard_value, damage_info.back_dis, hit_force, damage_info.fell_dowm_dis, damage_res, damage_info.fell_down_height);
						
						Dictionary<string, object> dic = new Dictionary<string, object>
						{
							{"a_d", damage_res},
							{"a_c", ai.isCritial},
							{"a_h", ai.hard_value},
							{"a_b", damage_info.back_dis},
							{"a_f_d", damage_info.fell_dowm_dis},
							{"a_f_h", damage_info.fell_down_height},
							{"a_f_x", hit_force.x},
							{"a_f_y", hit_force.y},
							{"a_e", damage_info.attack_effect},
							{"a_e_d", damage_info.attack_effect_addtion},
							{"b_a", other_hero.IsBeAttacked},
							{"i_a", other_hero.IsAlive}
						};
						string m = Json.Serialize(dic);
						
						// Other clients get the values computed here as one JSON string instead of
						// running BeAttacked themselves.
						other_hero.photonView.RPC("RpcBeAttacked", PhotonTargets.Others, m);

						Animator ent_anim = other.attachedRigidbody.GetComponent<Animator>();
						if(!knock_down_hero.Contains(ent_anim))
						{
							knock_down_hero.Add(ent_anim);
						}
					}
				}
			}
		}

		/// <summary>
		/// While a hero_shadow collider stays inside the trigger, axeCollideHero runs on every
		/// physics step, and no damage is dealt.
		/// </summary>
		void OnTriggerStay2D(Collider2D other)
		{
			if(other.attachedRigidbody == null)
			{
				return;
			}

			if(other.gameObject.CompareTag("hero_shadow"))
			{
				Hero other_hero = other.attachedRigidbody.GetComponent<Hero>();
				if(other_hero != null && other_hero.IsAlive)
				{
					boss_ai.axeCollideHero(other);						
				}
			}
		}
	}
}
