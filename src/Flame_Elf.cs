/*
 * An attacking elf companion, also used for the snow and thunder categories. Start fetches the
 * damage object, sets its hard value and width, and disables it. Under ElfsKing, Start doubles
 * damage and stretches attack_interval by 1.5x. Each playing frame, the light follows the pickup
 * state on all clients. After that, only the master client continues, and only once the elf is
 * picked up with an owner and no stage change is under way. It then moves the elf after the owner
 * the same way the cure elf does, and, unless input is ignored, counts down to the next attack.
 * PickUp enables the damage object, tags it with the owner's team and colours the pickup burst by
 * elf category.
 */
using UnityEngine;

namespace Solvenex{
	public class Flame_Elf : MonoBehaviour
	{
		public int damage;
		public int hard_value;
		public GameObject light_obj;
		
		private Props props;
		private DamageInfo damageInfo;
		private Animator animator;
		private DDSystem ddSystem;
		
		public float speed = 3f;
		public float dist = 1f;
		
		private float attack_timer = 3f;
		public float attack_interval = 3f;

		public float syncNoumenonPosLerpFactorElf = 3.0f;

		void Start()
		{
			props = GetComponent<Props>();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			// The prefab must have this child path, or Start throws.
			damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damageInfo.hard_value = hard_value;
			damageInfo.damage_width = 0.3f;
			damageInfo.gameObject.SetActive(false);
			animator = GetComponent<Animator>();
			this.props.SyncNoumenonPosLerpFactor = this.syncNoumenonPosLerpFactorElf;
			
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing))
			{
				this.damage *= 2;
				// For example, the default 3s interval becomes 4.5s.
				this.attack_interval *= 1.5f;
			}
		}
		
		void Update()
		{
			if(!GameStateController.getsSingleton().isPlaying()) return;
			
			if(props.isPickup&&!light_obj.activeSelf)
			{
				light_obj.SetActive(true);
			}else if(!props.isPickup&&light_obj.activeSelf)
			{
				light_obj.SetActive(false);
			}

			// Movement, attacks and damage updates happen only on the master.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			
			if(!props.isPickup) return;
			
			if(props.owner == null) return;
			
			if (ddSystem.stageCtrl.IsStageChanging)
				return;
			
			this.moveElf();
			
			// The elf pauses while input is ignored (as the cure elf does).
			if(ddSystem.inputCtrl.inputLayer == InputController.InputLayer.IGNORE) return;
			this.attack();
		}
		
		private void moveElf()
		{
			Vector2 off = Vector2.zero;
			// Same follow-and-avoid steering as the cure elf: push away inside 1, pull beyond,
			// repel props within 2, doubled y, move only above magnitude 1.
			float dis = MyMath.DistanceYHalf(props.owner.transform.position, transform.position);
			if(dis < 1f)
			{
				Vector2 diff = (Vector2)(props.owner.transform.position - transform.position);
				diff = diff.normalized;
				off.x -= diff.x*(1f - dis)*2f;
				off.y -= diff.y*(1f - dis)*2f;
			}else
			{
				off.x = props.owner.transform.position.x - transform.position.x;
				off.y = props.owner.transform.position.y - transform.position.y;
			}

			if (null != ddSystem.stageCtrl && null != ddSystem.stageCtrl.cur_stage)
			{
				for (int i = 0; i < ddSystem.stageCtrl.cur_stage.props_layer.childCount; i++)
				{
					Transform obj = ddSystem.stageCtrl.cur_stage.props_layer.GetChild(i);
					if (obj != transform)
					{
						float dis_obj = MyMath.DistanceYHalf(obj.position, transform.position);
						if (dis_obj < 2f)
						{
							Vector2 diff_obj = (Vector2)(obj.position - transform.position);
							diff_obj = diff_obj.normalized;
							off.x -= diff_obj.x*(2f - dis_obj);
							off.y -= diff_obj.y*(2f - dis_obj);
						}
					}
				}
			}

			off.y *= 2f;
			if(off.magnitude > 1f)
			{
				Vector2 delta = off*Time.deltaTime;
				Vector3 cur_pos = transform.position;
				cur_pos.x += delta.x;
				cur_pos.y += delta.y;
				
				transform.position = cur_pos;
			}
			if(props.getDir()*props.owner.getDir() < 0)
			{
				props.changeDir(props.owner.getDir());
			}
		}
		
		private void attack()
		{
			attack_timer -= Time.deltaTime;
			// The first attack fires once the starting 3s has run out; the timer then resets to
			// attack_interval.
			if(attack_timer < 0)
			{
				animator.CrossFade("attack",0.1f);
				// Damage is recomputed at each attack from the owner's current Attack, for example
				// 20 + 15 = 35.
				damageInfo.damage = damage + props.owner.Attribute.Attack;
				attack_timer = attack_interval;
				
				if(this.props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
				}
			}
		}
		
		private void PickUp()
		{
			damageInfo.gameObject.SetActive(true);
			//NOTE: Special use. Mark attacker is hero. So cannot use props.owner.damageInfo	
			damageInfo.attacker_team_type = props.owner.MyTeamType;
			
			// This local lookup shadows the field.
			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			GameObject effectColorExplode = ddSystem.effectsMgr.getEffectByName("colorExplodeEffect");
			if(effectColorExplode != null)
			{
				Vector3 pos = transform.position;
				pos.y -= 0.1f;
				effectColorExplode.transform.position = pos;
				ColorExplodeEffect script_color = effectColorExplode.GetComponent<ColorExplodeEffect>();
				// Only these three categories recolour the burst; any other keeps the effect's
				// existing colour.
				if(this.props.elf_category == Props.ElfCategory.Flame_Elf)
				{
					script_color.SetColor(new Color(1f,0.4f,0.2f));
				}else if(this.props.elf_category == Props.ElfCategory.Snow_Elf)
				{
					script_color.SetColor(new Color(0.2f,0.7f,1f));
				}else if(this.props.elf_category == Props.ElfCategory.Thunder_Elf)
				{
					script_color.SetColor(new Color(0.4f,0.4f,1f));
				}
			}else
			{
				Debug.LogWarning("elf pick effect = null");
			}

			props.IsSyncPos = true;
			//コレクター実績：小悪魔
			if (this.props.owner != null && this.props.owner.IsOwner)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.A_Little_Cute);
			}
		}
	}
}
