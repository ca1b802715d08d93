/*
 * A healing elf companion. Start caches the system, its Props and Animator, and doubles cure_value
 * when the ElfsKing daily task is active. Each playing frame, the light follows the pickup state.
 * Once the elf is picked up with an owner and no stage change is under way, the master client
 * steers it after the owner. If input is not ignored, CureHero plays the attack animation every
 * cure_interval, but only within 10s of the owner last being hit. The heal itself runs in
 * bornExtraDamageObj. onNotify resets the 10s window whenever the owner is injured.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	public class CureElf : MonoBehaviour, Observer
	{
		private DDSystem ddSystem;
		public int cure_value;
		public GameObject light_obj;
		private Props props;
		private Animator animator;
		private float cure_timer = 2f;
		private float valid_timer;
		public float cure_interval;
		public float syncNoumenonPosLerpFactorElf = 3.0f;
		
		void Start()
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			props = GetComponent<Props>();
			animator = GetComponent<Animator>();
			props.SyncNoumenonPosLerpFactor = this.syncNoumenonPosLerpFactorElf;
			
			// ElfsKing doubles the heal percent, for example 10 to 20.
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing))
			{
				this.cure_value *= 2;
			}
		}
		
		void Update()
		{
			if(!GameStateController.getsSingleton().isPlaying()) return;
			
			// The light is toggled on every client, before the early returns below.
			if(props.isPickup&&!light_obj.activeSelf)
			{
				light_obj.SetActive(true);
			}else if(!props.isPickup&&light_obj.activeSelf)
			{
				light_obj.SetActive(false);
			}
			
			if(!this.props.isPickup) return;
			
			if(props.owner == null) return;
			if (ddSystem.stageCtrl.IsStageChanging)
				return;

			// Only the master moves the elf; pickup sets IsSyncPos on the props.
			if (PhotonNetwork.isMasterClient)
			{
				this.moveElf();
			}

			if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.IGNORE)
				this.CureHero();
		}
		
		private void moveElf()
		{
			Vector2 off = Vector2.zero;
			// Closer than 1, the elf is pushed away with strength (1 - dis) * 2; farther out it is
			// pulled by the full offset to the owner. For example, dis 0.5 gives a push of
			// magnitude 1.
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
				//aviod crowd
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

			// Vertical pull is doubled, and the elf only moves when the total exceeds 1. Moving
			// owner-only at dis 0.8 gives 0.4 and stays put; 3 units straight right moves 3 *
			// deltaTime.
			off.y *= 2f;
			if(off.magnitude > 1f)
			{
				Vector2 delta = off*Time.deltaTime;
				Vector3 cur_pos = transform.position;
				cur_pos.x += delta.x;
				cur_pos.y += delta.y;
					
				transform.position = cur_pos;
			}
			// The elf turns when its facing sign differs from the owner's.
			if(props.getDir()*props.owner.getDir() < 0)
			{
				props.changeDir(props.owner.getDir());
			}
			
			
		}
		
		//cura
		private void CureHero()
		{
			Hero hero = props.owner;
			if(!hero.IsAlive)
			{
				return;
			}
			//cures only within 10 seconds after the owner was hit
			this.valid_timer += Time.deltaTime;
			if(this.valid_timer > 10f)
			{
				return;
			}
			
			// The first heal comes 2s into the window; later ones follow every cure_interval.
			cure_timer -= Time.deltaTime;
			if(cure_timer <= 0)
			{
				cure_timer = cure_interval;
				animator.CrossFade("attack",0.1f);
			}
		}
		
		[OPS.Obfuscator.Attribute.DoNotRename]
		public void bornExtraDamageObj(Creature.CreatureType creature_type)
		{
			EvtCureHero();
		}
		
		private void EvtCureHero()
		{
			Hero hero = props.owner;
			if(hero != null && hero.IsAlive)
			{
				GameObject pickSupplyEff = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
				pickSupplyEff.transform.parent = hero.transform;
				pickSupplyEff.transform.localPosition = Vector3.zero;
				// Integer percent of maxHp, truncated. For example, 10 * 255 / 100 = 25.
				int cure_hp = this.cure_value*hero.propertiesInspector.maxHp/100;
				hero.propertiesInspector.CurrentHp += cure_hp;
				if (this.props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
				}
				
				
				// The popup is placed relative to the body collider's centre, nudged down and
				// opposite the facing direction.
				Vector3 pos_off = hero.BodyCollider.bounds.center - hero.transform.position;
				pos_off.y -= 0.2f;
				pos_off.x += hero.getDir() > 0 ? -0.3f : +0.3f;
				hero.DamageValueShow(cure_hp,hero.getDir(),false,pos_off,Debuff.DebuffType.None);
			}
		}
		
		private void PickUp()
		{
			GameObject effectColorExplode = ddSystem.effectsMgr.getEffectByName("colorExplodeEffect");
			if(effectColorExplode != null)
			{
				Vector3 pos = transform.position;
				pos.y -= 0.1f;
				effectColorExplode.transform.position = pos;
				ColorExplodeEffect script_color = effectColorExplode.GetComponent<ColorExplodeEffect>();
				script_color.SetColor(new Color(0.2f,1f,0.25f));
			}else
			{
				Debug.LogWarning("elf pick effect = null");
			}
			
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
			
			props.IsSyncPos = true;
			//コレクター実績：小悪魔
			if (this.props.owner != null && this.props.owner.IsOwner)
			{
				this.ddSystem.achievementMgr.GainAchievement(AchievementType.A_Little_Cute);
			}
		}
		
		//being hit restarts the healing window
		public void onNotify(ObEvent obEvent)
		{
			// The Unity null check also catches an already-destroyed elf still in the subject's
			// list.
			if(this == null || this.gameObject == null || this.transform == null)
			{
				return;
			}
			ObEventType eType = obEvent.type;
			switch (eType)
			{
				case ObEventType.CharacterBeAttackedAfter:
					if (this.props.owner == null)
					{
						return;
					}
					AttackInfo attack = (AttackInfo)obEvent.obj;
					// Only hits on the owner's own transform reset the window.
					if (attack != null && this.props.owner != null && 
					    attack.injurer == this.props.owner.transform)
					{
						this.valid_timer = 0f;
					}
					break;
			}
		}
		
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
		}
		
		private void DiscardProps()
		{
			ClearSelfFromSub();
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
	}
}
