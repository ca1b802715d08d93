/*
 * The player character base shared by every hero, networked through a Photon view and registered
 * as an observer of kill, attack and be-attacked events. born() rolls stats and, on the PVE
 * master, starting equipment from a seeded random sequence, so every client that re-seeds gets the
 * same HP. ChangeWeapon, ChangeArmor and EmptyHand swap visuals, rebuild the animator override
 * controller and the action table, then rebuild the stat panel through rectifyPropertiesInspector.
 * DoAction turns an action name into an ActionInfo and fills the shared DamageInfo, and onNotify
 * feeds hits given and taken into the skill charge. Knockdown, lying, invincibility flicker and
 * stage-to-stage walking run as coroutines or Update steps, with RPCs keeping the copies on other
 * clients in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// 玩家的基类
	/// </summary>
    public class HeroBase : Creature , Observer 
	{	
		/// <summary>
		/// Dodge clips are loaded from Resources the first time a bow or gun hero needs them, then
		/// shared by every hero through these static fields.
		/// </summary>
		private static AnimationClip _newBowDodgeClip;
		private static AnimationClip _newGunDodgeClip;
		
		/// <summary>
		/// Only the bow and gun flags are read here, by replaceWeaponSpClip; EnableAllWeaponNewSp
		/// sets all three.
		/// </summary>
		public bool isEnableNewTHWSp;
		public bool isEnableNewBowSp;
		public bool isEnableNewGunSp;
		
		protected float bowDodgeAtkTimer;
		protected bool isBowDodging;
		
		/// <summary>
		/// Created in Start when missing and re-initialised over the new sprite renderers after
		/// each weapon or armour swap; drives the hit tint and the invincibility flicker.
		/// </summary>
		protected BeAttackedColorSystem.BeAttackedColorBean colorBean;
		/// <summary>
		/// Holds recorded powder objects oldest first; RecordGunPowder trims it once it holds
		/// maxGunPowderCount entries.
		/// </summary>
		protected Queue<Skill_GunPowder> gunPowders = new Queue<Skill_GunPowder>();
		protected int maxGunPowderCount = 5;
		protected float thwChargeStartMoveTime = 0.28f;
		protected float thwChargeMoveFactor = 0.4f;
		/// <summary>
		/// Multiplies the damage of spAction3 when a two-handed melee weapon is held (see
		/// DoAction_spAction2_THW).
		/// </summary>
		protected float thwChargeDamageFactor = 1;
		protected float bowDodgeAtkInterval = 2.5f;
		protected HumanAppearance appearance;
		protected Extra_DamageObject extraDamageObject;
		
	    /// <summary>
	    /// born() rolls HP with the integer Random.Range, so the max is exclusive: 100 and 120 give
	    /// 100 to 119.
	    /// </summary>
	    public int initial_hp_min;
		public int initial_hp_max;
		public int initial_attack;
		public int initial_defence;
		
		/// <summary>
		/// rectifyPropertiesInspector resets CD_Reduction to this value before adding equipment
		/// bonuses.
		/// </summary>
		[NonSerialized]
		public int base_cd_reduction = 0;
		/// <summary>
		/// Backing store for CD_Reduction, already clamped to at most 40 by the setter.
		/// </summary>
		private ObscuredInt cd_reduction_secret;
		
		protected int _spMoveHash = Animator.StringToHash ("sp_move");
		protected float whiteHpReduceValue = 1f;
		/// <summary>
		/// Counts down in Update on the owner; each time it drops below zero while white HP
		/// remains, one point is removed and the timer restarts at 3 seconds.
		/// </summary>
		protected float whiteHpReduceTimer = 0f;
		
		[NonSerialized]
		public float CDTimeFactor = 1;
		[NonSerialized]
		public float actPropsDamageFactor = 1f;
		[NonSerialized]
		public bool isHadSoulPotion ;
		[NonSerialized]
		public bool isProHeavyArmour;
		[NonSerialized]
		public int supply_heal_add_value ;
		[NonSerialized]
		public int getImperialWeaponProb;
		[NonSerialized]
		public int badPotionResistPercent;
		
		/// <summary>
		/// Written through IsFreeToBuy, which the master client also broadcasts to every client.
		/// </summary>
		private bool isFreeToBuy;
		
		[NonSerialized]
		public SourceOfResistance burnedResistance;
		[NonSerialized]
		public SourceOfResistance freezingResistance;
		[NonSerialized]
		public SourceOfResistance poisonedResistance;
		[NonSerialized]
		public bool isHadWeathltyPotion;
		[NonSerialized]
		public bool isCarnivores;
		[NonSerialized]
		public Scabbard scabbard;
		[NonSerialized]
		public DemonWings demonWings;
		
		private bool m_isTitanStompTrigger = false;
		[NonSerialized]
		public TitanStomp titanStomp;
		[NonSerialized]
		public FourLeafClover fourLeafClover;
		private bool isCanBornOtherChest = false;
		
		private bool isGainDemonStrength = false;
		
		[NonSerialized]
		public List<WeaponImbue.WeaponImbueType> imbueTypes;
		/// <summary>
		/// True while imbue charges are pending; DoAction_ImbueElement clears it when the list
		/// empties.
		/// </summary>
		private bool isImbueElement = false;
		public bool IsImbueElement {
			get {
				return isImbueElement;
			}
			set {
				isImbueElement = value;
			}
		}
		[NonSerialized]
		public WeaponImbue weaponImbue_lHand;
		[NonSerialized]
		public WeaponImbue weaponImbue_rHand;
		[NonSerialized]
		public bool isTumbler;
		[NonSerialized]
		public MagicScabbardOfDagger.MagicScabbardType magicScabbardType;
		[NonSerialized]
		public bool isEmergencyMedicalKit;
		[NonSerialized]
		public bool isChainOfSpirit;
		[NonSerialized]
		public bool isSoulsGem;
		[NonSerialized]
		public bool isSoulsGem_damage;
		
		[NonSerialized]
		public ProofOfTheHero isHeroProof;
		[NonSerialized]
		public ProofOfTheHero isZealotProof;
		
		[NonSerialized]
		public bool isDefenseByShield;
		[NonSerialized]
		public bool isCanCounterAttack;
		
		/*珍珠被动*/
		private float _lastUsedSkillTime;
		/// <summary>
		/// Set to two seconds whenever this hero hits or is hit; while it is positive, Update tells
		/// the skill cooldown that the hero is in combat.
		/// </summary>
		private float skillCombatTimer;
		private const float skillConbatInterval = 2f;
		/// <summary>
		/// Set when an action is resolved and consumed by the first qualifying hit in onNotify, so
		/// one action adds attack charge only once.
		/// </summary>
		private bool isCanChargeAttackValue;
		/// <summary>
		/// Timer for the periodic reset of movement blocking in Update; its interval grows while
		/// the hero is blocked and shrinks back to a minimum of 1 second while free.
		/// </summary>
		private float reset_moveCollide_timer = 1f;
	    private float reset_moveCollide_interval = 1f;
		/// <summary>
		/// Invincibility length in PVE; other modes use 1.3 seconds in Lie and 1.2 seconds in the
		/// flicker.
		/// </summary>
		private float invincible_interval = 1.7f;
		/// <summary>
		/// When set, Lie adds the combined ping in seconds to the time the body collider stays
		/// hidden.
		/// </summary>
		private bool isNeedLieMoreTime;
		/// <summary>
		/// The name is built from the view ID, so each hero's name is unique across clients;
		/// onNotify and the UI look heroes up by this name. The state is wrapped in HeroStatePun so
		/// OnPhotonSerializeView can cast it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			name = "character_" + photonView.viewID;
			entity_state = new HeroStatePun((CreatureStatePun)entity_state);
			Debug.LogWarning("Hero Awake " + name);
		}
		
		protected override void Start()
		{
			base.Start();
			m_creatureType = CreatureType.Player;
			appearance = GetComponent<HumanAppearance>();
			anim = GetComponent<HeroAnim>();
			extraDamageObject = GetComponent<Extra_DamageObject>();
			if(null == this.colorBean)
			{
				this.colorBean = new BeAttackedColorSystem.BeAttackedColorBean();
			}
			
			if(null == this.m_attacks)
			{
				this.m_attacks = new Dictionary<string, ActionInfo>();
			}
			m_isFellDown = false;
			// These registrations are undone in ClearSelfFromSub, which OnDestroy calls.
			EnemyKilledSub.getSingleton().addObserver(this);
			CharacterAttackSub.GetInstance().addObserver(this);
			CharacterBeAttackedSub.GetInstance().addObserver(this);
		}
		
		/// <summary>
		/// Appends the hero move speed after the base creature data; the writer and the reader must
		/// keep the same order. The extra SendNext arguments pass 10 and 0.01 as the compression
		/// settings. Exceptions are logged, not thrown.
		/// </summary>
		public override void OnPhotonSerializeView(PhotonStream stream,PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream,info);
            try
            {
                var state = (HeroStatePun)entity_state;
                if (stream.isWriting)
                {
                    var compress_lv = 10;
                    var accuracy = 0.01f;
                    stream.SendNext(state.hero_move_speed, 0, compress_lv, accuracy);
                }
                else
                {
                    state.hero_move_speed = (float)stream.ReceiveNext();
                }

            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

		}
		
		/// <summary>
		/// Applies a debuff on the remote copies only; the owning client returns at once.
		/// </summary>
		[PunRPC] protected void RpcOtherGetDebuff(Debuff.DebuffType debuff_type , int damage , float duration , float interval)
		{
			if(IsOwner)
			{
				return;
			}
			GetDebuff(debuff_type , damage , duration , interval , null);
		}
		
		/// <summary>
		/// Runs on the owner. If no child named after the debuff exists under NoumenonTransform,
		/// the owner replies to the asking client alone (info.sender) so that client can end its
		/// copy.
		/// </summary>
		[PunRPC] protected void RpcCheckOwnerIsHadDebuff(Debuff.DebuffType debuff_type , PhotonMessageInfo info)
		{
			if(!IsOwner)
			{
				return;
			}
			string debuff_name = ddSystem.debuffMgr.GetDebuffName(debuff_type);
			Transform debuff_transform = NoumenonTransform.Find(debuff_name);
			if(debuff_transform == null)
			{
				photonView.RPC("OnwerWithoutDebuffAndDestroySlef" , info.sender , debuff_type);
			}
		}
		
		/// <summary>
		/// Runs on the client that asked; it ends its local debuff object if one is still attached.
		/// </summary>
		[PunRPC] protected void OnwerWithoutDebuffAndDestroySlef(Debuff.DebuffType debuff_type)
		{
			string debuff_name = ddSystem.debuffMgr.GetDebuffName(debuff_type);
			Transform debuff_transform = NoumenonTransform.Find(debuff_name);
			if(debuff_transform != null)
			{
				Debuff debuff = debuff_transform.GetComponent<Debuff>();
				debuff.debuffOver();
			}
		}
		
		public void RebornWhenSomePlayerLeave()
		{			
			StartCoroutine(DelayReborn());
		}
		
		/// <summary>
		/// Waits one frame, then only the master client goes on. After four more seconds it
		/// rebuilds a hero that holds neither weapon nor armour, clearing isBorn so born() does not
		/// return early.
		/// </summary>
		IEnumerator DelayReborn()
		{
			yield return new WaitForEndOfFrame();
			
			if(!PhotonNetwork.isMasterClient)
			{
				yield break;
			}
			
			yield return new WaitForSeconds(4);
			if(this.Weapon == null && this.Armor == null)
			{
				isBorn = false;
				born();
			}
		}
		
		/// <summary>
		/// Does nothing if the hero is already born or if some client has not finished loading the
		/// scene. UnityEngine.Random is global, so its state is saved here and restored at the end,
		/// which keeps the seeding from affecting other users of the generator.
		/// </summary>
		public override void born()
		{
			if(isBorn)
			{
				return;
			}
			
			if(!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
			{
				return;
			}
			
			base.born();
			
			
			
			UnityEngine.Random.State state = UnityEngine.Random.state;
			
			HeroToken heroToken = new HeroToken(photonView.instantiationData);
			// Only the PVE master picks starting equipment. It tells every client the equipment's
			// NetId through RpcFindInitEquip, and each client waits for that view to appear.
			if(GameSettingMgr.singleton.gameMode == GameMode.PVE && PhotonNetwork.isMasterClient)
			{
				if(this is Hero)
				{
					UnityEngine.Random.InitState(heroToken.sync_seed);
				}
				else
				{
					UnityEngine.Random.InitState(Sync_Seed);
				}
				
				if(!ddSystem.pvpMgr.getIsPVPMode)
				{
					// The roll is 0 to 99 and is compared with getImperialWeaponProb; with a
					// probability of 30, rolls 0 to 29 take the first branch.
					int r = UnityEngine.Random.Range(0 , 100);
					if(this.Weapon == null)
					{
						if(r < this.getImperialWeaponProb)
						{
							r = UnityEngine.Random.Range(0 , this.initialWeaponList.Count);
							Equipment equipSimple = ddSystem.equipMgr.getEquipmentCloneAndInit(this.initialWeaponList[r]);
							photonView.RPC("RpcFindInitEquip" , PhotonTargets.All , equipSimple.NetId);
						}
						else
						{
							r = UnityEngine.Random.Range(0 , this.initialWeaponList.Count);
							Equipment equipSimple = ddSystem.equipMgr.getEquipmentCloneAndInit(this.initialWeaponList[r]);
							photonView.RPC("RpcFindInitEquip" , PhotonTargets.All , equipSimple.NetId);
						}
					}
					r = UnityEngine.Random.Range(0 , this.initialArmorList.Count);
					if(this.Armor == null)
					{
						Equipment equipSimple = ddSystem.equipMgr.getEquipmentCloneAndInit(this.initialArmorList[r]);
						photonView.RPC("RpcFindInitEquip" , PhotonTargets.All , equipSimple.NetId);
					}
				}
			}
			
			// This changes the field itself, so each run of born() in PVP adds another 10.
			if(ddSystem.pvpMgr.getIsPVPMode)
			{
				this.initial_attack += 10;
			}
			
			// The generator is re-seeded before the HP roll, so the HP comes out the same on every
			// client, whatever the master drew for equipment before.
			if(this is Hero)
			{
				UnityEngine.Random.InitState(heroToken.sync_seed);
			}
			else
			{
				UnityEngine.Random.InitState(Sync_Seed);
			}
			
			basicAttribute.HP = UnityEngine.Random.Range(this.initial_hp_min , this.initial_hp_max);
			basicAttribute.Attack = this.initial_attack;
			basicAttribute.Defence = this.initial_defence;
			// Copies the rolled basics into the stat panel and fills current HP; the saved random
			// state must be restored only after this.
			initPropertiesInspector();
			UnityEngine.Random.state = state;
			
		}
		
		public override void die()
		{
			base.die();
			
			anim.die();
			// Resets the animation speed so a slowed or sped-up hero plays the death animation at
			// normal speed.
			AnimatorSpeedFactor = 1;
		}
		
		protected override void Update()
		{
			// When the timer runs out, blocking is cleared. If the hero is still blocked the next
			// wait grows by one second, otherwise it shrinks, with a floor of one. Example:
			// interval 1 while blocked gives 2, then a free check gives 1 again. If all four
			// directions are blocked, the next reset comes after 0.5 seconds instead.
			if(reset_moveCollide_timer > 0)
			{
				reset_moveCollide_timer -= Time.deltaTime;
			}
			else
			{
				reset_moveCollide_timer = reset_moveCollide_interval;
				if(moveHandler.isBlock())
				{
					reset_moveCollide_interval++;
				}
				else
				{
					reset_moveCollide_interval --;
				}
				
				if(reset_moveCollide_interval < 1f)
				{				
					reset_moveCollide_interval = 1;				
				}
				
				if(!moveHandler.canDown && !moveHandler.canUp
					&& !moveHandler.canLeft && !moveHandler.canRight)
				{
					reset_moveCollide_timer = 0.5f;
				}
				
				
				moveHandler.resetBlock();
			}
			base.Update();
			
			this.skillCombatTimer -= Time.deltaTime;
			// Cooldown runs only while the skill is not ready. Example: CDTimeFactor 5 is capped,
			// so the skill cools at 3 times deltaTime; the second argument is true for two seconds
			// after any hit given or taken.
			if(null != this.m_skill && !this.m_skill.IsCanUsed)
			{
				float factorCDTime = this.CDTimeFactor;
				if(factorCDTime >= 3)
				{
					factorCDTime = 3;
				}
				m_skill.UpdateCoolingTime(Time.deltaTime * factorCDTime , this.skillCombatTimer > 0);
				if(this is Hero && UIMgr.Instance.gameUI != null)
				{
					UIMgr.Instance.gameUI.GetCharacterStatus(this.name).UpdateSkillCD(m_skill.CurChargeValue / m_skill.MaxChargeValue);
				}
			}
		
			// Drives the scripted walk started by toNextStage.
			if(update_to_next_stage)
			{
				UpdateToNextStage();
			}
			// Lock timer set through CanBeAtackedLockTimer. Once it reaches zero it is pinned at 0
			// before SetIsCanBeAttacked(true), which refuses while the timer is positive.
			if (m_isCanBeAttackedLockTimer > 0)
            {
                m_isCanBeAttackedLockTimer -= Time.deltaTime;
                if (m_isCanBeAttackedLockTimer <= 0)
                {
                    m_isCanBeAttackedLockTimer = 0;
                    SetIsCanBeAttacked(true);
                }
            }
			
			if(IsOwner)
			{
				whiteHpReduceTimer -= Time.deltaTime;
				// Example: with white HP 5, one point is removed about every three seconds until
				// it reaches 0.
				if(whiteHpReduceTimer < 0 && propertiesInspector.WhiteHp > 0)
				{
					whiteHpReduceTimer = 3;
					propertiesInspector.WhiteHp --;
				}			
			}
			
		}
		public event Action onAtkCollided;
		/// <summary>
		/// Invokes onAtkCollided only when something has subscribed.
		/// </summary>
		protected virtual void attackCollided()
		{
			if(onAtkCollided != null)
			{
				onAtkCollided();
			}
		}

		/// <summary>
		/// Returns false while the animator shows a fall that the logic has not registered.
		/// Otherwise positions are synced only outside the idle and revive states.
		/// </summary>
		public override bool IsCanSyncPos()
		{
			if(!IsFellDown && anim.IsFellDown())
			{
				return false;
			}
            return !anim.IsIdle() && !anim.IsRevive();
		}

		public override void ToMoveAnim()
		{
			anim.move();
		}

		public override void ToIdleAnim()
		{
			anim.SyncToIdle();
		}

		public override bool IsInIdle()
		{
			return anim.IsIdle();
		}

		public BeAttackedColorSystem.BeAttackedColorBean ColorBean
		{
			get
			{
				return colorBean;
			}
		}

        public HeroAnim anim { get; protected set; }

		/// <summary>
		/// The setter caps reduction at 40 and sets the skill's charge factor to (100 - v) / 100:
		/// 25 gives 0.75, 55 becomes 40 and gives 0.6, and -10 gives 1.1. Without a skill only the
		/// stored value changes; rectifyPropertiesInspector applies the factor again after a weapon
		/// change.
		/// </summary>
		public int CD_Reduction
		{
			get
			{
				return (int)this.cd_reduction_secret;
			}
			set
			{			
				int v = value;
				if(value >= 40)
				{
					v = 40;
				}
				if(null != m_skill)
				{
					m_skill.ChargeFactor = (100-v) / 100.0f;
				}
				this.cd_reduction_secret = v;
			}
		}
		
		public bool IsFreeToBuy
		{
			get
			{
				return this.isFreeToBuy;
			}
			// Any client may set the local value, but only the master broadcasts it; the RPC goes
			// to all, so the master assigns it a second time.
			set
			{
				isFreeToBuy = value;
				
				if(PhotonNetwork.isMasterClient)
				{
					photonView.RPC("RpcSetIsFreeToBuy" , PhotonTargets.All , value);
				}
			}
		}
		
		[PunRPC] protected void RpcSetIsFreeToBuy(bool isFreeToBuy)
		{
			this.isFreeToBuy = isFreeToBuy;
		}
		
		
		public bool IsTitanStompTrigger
		{
			get
			{
				return m_isTitanStompTrigger;
			}
			set
			{
				m_isTitanStompTrigger = value;
			}
		}
		
		public bool IsCanBornOtherChest
		{
			get
			{
				return isCanBornOtherChest;
			}
			set
			{
				isCanBornOtherChest = value;
			}
		}
		
		public bool IsGainDemonStrength
		{
			get
			{
				return isGainDemonStrength;
			}
			set
			{
				isGainDemonStrength = value;
			}
		}
		
		//珍珠被动 - 转移伤害
		public void OtherTriggerChainOfSpirit(int real_damage)
		{
			var me = this;
			HeroBase assistent = null;
			for (int i = 0; i < ddSystem.heros.Count; i++)
			{
				HeroBase hero = ddSystem.heros[i];
				if(null != hero && hero != me)
				{
					float dis = MyMath.DistanceYHalf(hero.transform.position, this.transform.position);
					if(dis < 8)
					{
						assistent = hero;
						break;
					}
				}
				
			}
			if(null != assistent)
			{
				int damage = (int)(real_damage/0.7f * FloatDefautTime);
				if(assistent.propertiesInspector.CurrentHp > damage)
				{
					assistent.BeAttackedByDebuff(damage , Debuff.DebuffType.Confused ,null);
				}

			}
		}
		//珍珠被动end
		
		public void CheckIsHadUseSkill()
		{
			if(!PhotonNetwork.isMasterClient)
			{
				return;
			}
			
			if(anim.IsDoingSkill() && m_skill.IsCanUsed)
			{
				photonView.RPC("RpcHadUseSkill" , PhotonTargets.All);
			}
		}
		
		/// <summary>
		/// Succeeds only when a skill exists, is ready and the animator accepts the skill state.
		/// Other clients only cross-fade the animation; the charge is consumed later through
		/// hadUsedSkill or CheckIsHadUseSkill.
		/// </summary>
		public bool UseSkill()
		{
			if(null != m_skill && this.m_skill.IsCanUsed	&& anim.skill())
			{
				photonView.RPC("RpcUseSkill" , PhotonTargets.Others);
				_lastUsedSkillTime = Time.realtimeSinceStartup;
				return true;
			}
			
			return false;
		}
		
		[PunRPC] protected void RpcUseSkill()
		{
			// LastFlyEndInertia_time is used as the cross-fade length.
			anim.animator.CrossFade("skill" , LastFlyEndInertia_time);
		}
		
		/// <summary>
		/// Runs on all clients: marks the skill used and empties the local hero's skill bar.
		/// </summary>
		[PunRPC] protected void RpcHadUseSkill()
		{
			if(null != m_skill)
			{
				m_skill.UsedSkill();
			}
			if(this is Hero && UIMgr.Instance.gameUI != null)
			{
				UIMgr.Instance.gameUI.GetCharacterStatus(this.name).UpdateSkillCD(0);
			}
		}
		
		[DoNotRename]
		public void hadUsedSkill()
		{
			if(!IsOwner)
			{
				return;
			}
			photonView.RPC("RpcHadUseSkill" , PhotonTargets.All);
		}
		
		/// <summary>
		/// Time of the last hit from a hero, and that hero's transform, kept by BeAttacked.
		/// </summary>
		protected float lastBeAttackedByHeroTime;
		
		protected Transform lastAttackHero;

        private float m_isCanBeAttackedLockTimer;
        /// <summary>
        /// The lock can only be extended: with 1.0 left, setting 0.5 is ignored and setting 2
        /// replaces it.
        /// </summary>
        public float CanBeAtackedLockTimer
        {
            get { return m_isCanBeAttackedLockTimer; }
            set
            {
                //每次隔开取消无敌的时间只能往后顺延
                if (value > m_isCanBeAttackedLockTimer)
                {
                    m_isCanBeAttackedLockTimer = value;
                }
            }
        }

        /// <summary>
        /// Turning vulnerability on is refused while the lock timer runs; turning it off always
        /// applies.
        /// </summary>
        public override void SetIsCanBeAttacked(bool isCan)
        {
            if (isCan == true)
            {
                if (m_isCanBeAttackedLockTimer <= 0)
                {
                    m_isCanBeAttacked = true;
                }
            }
            else
            {
                m_isCanBeAttacked = false;
            }

        }
        /// <summary>
        /// Clears the lock and makes the hero hittable at once, bypassing the check in
        /// SetIsCanBeAttacked.
        /// </summary>
        public void SetCanBeAttacked_Force()
        {
            m_isCanBeAttackedLockTimer = 0;
            m_isCanBeAttacked = true;
        }
        /// <summary>
        /// Skipped while hard value is switched off (after a fall, or during actions flagged
        /// isNotCalculHardValue). An alive hero with positive hard value goes through base handling
        /// and HardValueCalculate, and a resulting fall is sent to the other clients with its
        /// flight values. With zero hard value and no fall it goes to ToJumping. A dead hero always
        /// falls, with distance cut to 0.4 when hard value is 1 or less.
        /// </summary>
        public override void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage = 10, float fellDownHeight = 0.8f)
        {
			if (!m_isCalculHardValue)
			{
				return;
			}
            m_isBeAttacked = false;
			
			if (IsAlive)
			{
				if (hardValue > 0 && m_isCalculHardValue)
				{
					base.HardValueHandle(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
					HardValueCalculate(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
				
					
					if(m_isFellDown)
					{
						photonView.RPC("RpcFellDown" , PhotonTargets.Others , flyDir , m_flyDis , hardValue , flyHeight , flyTime);
					}
				}
				else if(!m_isFellDown)
				{
					ToJumping();
				}
			}
			else
			{
				if(hardValue <= 1)
				{
					fellDownDis = 0.4f;
				}
				
				FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
				if(m_isFellDown)
				{
					photonView.RPC("RpcFellDown" , PhotonTargets.Others , flyDir , m_flyDis , hardValue  , flyHeight , flyTime);
				}
				
			}
        }

        //已调整 2015/6/24 ~ 2015/6/25 下
        protected override void FellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
            if (m_isFellDown)
            {
                Debug.LogWarning("can't felldown");
                return;
            }
					
            base.FellDown(fellDownDir, fellDownDis, hardValue,  fellDownHeight);
			
            m_isCalculHardValue = false;
            SetIsCanBeAttacked(false);
            m_isFellDown = true;
			
			isFlyEndInertia = false;
			flyTimer = 0f;
			touchWall = false;
			
			
			anim.SetIntParament("isDead", 0);
			anim.fellDown();
        }
		
		/// <summary>
		/// Clears both hard-value accumulators. A hero already down with flyDir.x above zero is
		/// redirected mid-flight, and in PVP a scaled distance of 10 or more speeds the flight up:
		/// 13 gives flySpeedBase times (12 / 4 + 1) = 4, and doubles flyDir.x. flyTimer comes from
		/// the inverse of the sine arc at the current height, so the flight goes on from where the
		/// body is. A hero not yet down stops any inertia and falls fresh.
		/// </summary>
		[PunRPC] public void RpcFellDownPVP(Vector3 fellDownDir, float fellDownDis, int hardValue,  float fellDownHeight = 0.8f)
		{
			m_hardValueAddUp_fellDown = 0;
        	m_hardValueAddUp_beAttacked = 0;
			if(this.m_isFellDown)
			{
				if(flyDir.x > 0)
				{
					flyDir = fellDownDir;
					m_flyDis = fellDownDis;
					if(getDir() * flyDir.x > 0f)
			    	{
			    	    moveHandler.needTurn = true;
			    	}
					flyHeight = fellDownHeight;
					
					fellDownDis /= mass_base;
				if(fellDownDis >= 10 && ddSystem.pvpMgr.getIsPVPMode)
				{
					flySpeed = flySpeedBase * ((fellDownDis - 1) / 4 + 1);
					flyTime = flyTimeBase * ((flyHeight + startFellDownDeltaY - bodyHeight - flyHeightBase) / 5 + 1) * 1.2f;
					flyDir.x *= 2;
				}
				
					temp_flySpeed = flySpeed;
			    	flyTimer = Mathf.Asin((m_NoumenonTransform.localPosition.y - startFellDownDeltaY) / flyHeight) *flyTime / Mathf.PI;
				}			
			}
			else
			{
				StopFlyEndInertia();
				this.FellDown(fellDownDir, fellDownDis, hardValue , fellDownHeight);	
			}
		}
		
		//已调整 2015/6/24 ~ 2015/6/25 下
		[PunRPC] protected void RpcCheckOwnerIsFellDown()
		{
			// The owner, if standing, answers the other clients with its current animator state
			// hash so they can leave the fallen state.
			if(IsOwner && !m_isFellDown)
			{
				photonView.RPC("RpcOwnerIsNotFellDown" , PhotonTargets.Others , ((HeroStatePun)entity_state).animator_cur_state);
			}
		}
		
		/// <summary>
		/// Clears the fallen state on a remote copy, caps its height at bodyHeight plus
		/// LastFlyEndInertia_time, makes it hittable and plays the owner's state on layer 0.
		/// </summary>
		[PunRPC] protected void RpcOwnerIsNotFellDown(int cur_anim_hash)
		{
			ResetSyncPosTimer = 0;
			SyncPosLerpFactor_Increasing_Duration = 1;
			m_isFellDown = false;
			isFlyEndInertia = false;
			m_isCalculHardValue = true;
			
			anim.SetIntParament("isDead", (IsAlive ? 1 : 2) );
			
			Vector3 point = m_NoumenonTransform.localPosition;
			if(point.y > bodyHeight + LastFlyEndInertia_time)
			{			
				point.y = bodyHeight + LastFlyEndInertia_time;	
			}
			
			m_NoumenonTransform.localPosition = point;
			
			SetIsCanBeAttacked(true);
			m_Animator.Play(cur_anim_hash , 0);
		}
		
		//已调整 2015/6/24 ~ 2015/6/25  中
		
		[PunRPC] protected void RpcFellDown(Vector3 fellDownDir, float fellDownDis, int hardValue,  float fellDownHeight , float felldownTime)
		{
			FellDown(fellDownDir, fellDownDis, hardValue,  fellDownHeight);
			flyHeight = fellDownHeight;
			m_flyDis = fellDownDis;
			flyDir = fellDownDir;
			flyTime = felldownTime;		
			beAttackedTimes = 0;
			frame_hardValuePair.Clear();		
		}

        //已调整 2015/6/24 ~ 2015/6/25 下
        protected override void LieOnGround()
        {
            base.LieOnGround();
            StartCoroutine(Lie());
            
        }
		
		 //已调整 2015/6/24 ~ 2015/6/25 下
        protected override void DieOnGround()
        {
            base.DieOnGround();
            StartCoroutine(DieDelay());
        }
		
        //已调整 2015/6/24 ~ 2015/6/25 下
        IEnumerator Lie()
        {
            bool isCanBeAttackedOnGround = false;
            if (ddSystem.pvpMgr.getIsPVPMode)
            {
                if (ddSystem.pvpMgr.pvpMode.isCanBeAttackedOnGround)
                {
                    isCanBeAttackedOnGround = true;
                }
            }
            float temp_invincible_interval = invincible_interval;
            if(GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                temp_invincible_interval = 1.3f;
            }
			float ping_time = (SelfPing + PhotonNetwork.GetPing())*1.0f / 1000;
			if(isNeedLieMoreTime)
			{
				temp_invincible_interval += ping_time;
			}
			
			if(!isCanBeAttackedOnGround)
			{
				SetBodyColliderHideTime(temp_invincible_interval);
			}   		
            
            if (isTumbler)
            {
            }
            else
            {
                yield return new WaitForSeconds(0.2f + ping_time);
            }

            m_isCalculHardValue = true;
            SetIsCanBeAttacked(true);


            anim.SetIntParament("isDead", (IsAlive ? 1 : 2));
            Vector3 pos = m_NoumenonTransform.localPosition;
            // Snaps the body back to ground height in case the flight left it raised.
            pos.y = bodyHeight;
            m_NoumenonTransform.localPosition = pos;
			
			if(!isCanBeAttackedOnGround)
			{
				StartCanNotBeAttacked();
			}
           
        }
		
		public void StartCanNotBeAttacked(bool isShowWhenDead=false)
		{
			StartCoroutine(CanNotBeAttacked(isShowWhenDead));
		}
		
		/// <summary>
		/// Visual only, since vulnerability is handled elsewhere. Alpha stays 0.18 for 0.06 seconds
		/// and 1 for 0.25 seconds, in a loop, for 1.7 seconds in PVE or 1.2 seconds elsewhere. The
		/// loop ends early on death unless isShowWhenDead is set, and colours are restored either
		/// way. For a tumbler the animator gets an extra Update each frame during the first 0.5
		/// seconds.
		/// </summary>
		protected IEnumerator CanNotBeAttacked(bool isShowWhenDead)
		{
			float invincible_timer = 0;
	        float alpha = 0.18f;
	        float change_timer = 0;
	        bool isHide = true;
	        this.colorBean.SetSpriteRendererAlpha_Hero(alpha);
	        
	        float temp_invincible_interval = invincible_interval;
            if(GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                temp_invincible_interval = 1.2f;
            }
	        
	        while (invincible_timer <= temp_invincible_interval)
	        {
	            invincible_timer += Time.deltaTime;
	            change_timer += Time.deltaTime;
				
				if(!isHide && change_timer >= 0.25f)
				{
					alpha = 0.18f;
					isHide = true;
					change_timer = 0;
					this.colorBean.SetSpriteRendererAlpha_Hero(alpha);
				}
				else if(isHide && change_timer >= 0.06f)
				{
					alpha = 1f;
				    isHide = false;
					change_timer = 0;
					this.colorBean.SetSpriteRendererAlpha_Hero(alpha);
				}
				
				if(!IsAlive && !isShowWhenDead)
				{
					break;
				}
				
				if(isTumbler)
				{
					if(invincible_timer <= 0.5f)
					{
						anim.animator.Update(Time.deltaTime);
					}
				}
				
	            yield return new WaitForEndOfFrame();
	        }
	        this.colorBean.RecoverSpriteRendererColor_Hero();
		}
		
		void RecoverAllSpriteRendererColor()
		{
			try
			{
				this.colorBean.RecoverSpriteRendererColor_Hero();
			}
			catch(System.Exception e)
			{
				Debug.LogError("hero base : " + e.Message);
			}
		}
		
		 //已调整 2015/6/24 ~ 2015/6/25 下
        IEnumerator DieDelay()
        {
            yield return new WaitForSeconds(floatTime);

            this.anim.SetIntParament("isDead", (IsAlive ? 1 : 2));
            die();
        }
		
		protected override void RpcBeAttackDie(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f) 
        {
            base.RpcBeAttackDie(fellDownDir, fellDownDis, hardValue, fellDownHeight);
        }
		
		//已调整 2015/6/24 ~ 2015/6/25 下
		public override void BeAttacked()
		{
			base.BeAttacked();
			anim.beAttacked(beAttackedTimes);
		}
		
		public override bool IsInBeAttackedAnim()
		{
			return anim.IsBeAttacked ();
		}
		
		/// <summary>
		/// Keeps lastAttackHero only for hero hits that come within 5 seconds of the previous hero
		/// hit. Example: hits at t=10 and t=12 keep the attacker. A hit at t=17 first clears it,
		/// since 17 - 10 is at least 5, and is not counted because 17 - 10 is not under 5; the time
		/// is then set to 17.
		/// </summary>
		public override int BeAttacked(AttackInfo atk_info , float back_dis , bool isCalculDamage)
		{
			int real_damage = base.BeAttacked(atk_info , back_dis , isCalculDamage);
		
			float curTime = Time.realtimeSinceStartup;
			if(lastBeAttackedByHeroTime > 0 && curTime - lastBeAttackedByHeroTime >= 5)
			{
				lastAttackHero = null;
			}
			
			if(null != lastAttacker && lastAttacker.GetComponent<Hero>())
			{
				Hero _hero = lastAttacker.GetComponent<Hero>();
				if(lastBeAttackedByHeroTime <= 0)
				{
					lastBeAttackedByHeroTime = curTime;
				}
				if(curTime - lastBeAttackedByHeroTime < 5)
				{
					lastAttackHero = lastAttacker;
				}
				lastBeAttackedByHeroTime = curTime;
			}
			
			return real_damage;
		}
		
		/// <summary>
		/// Passes burn, freeze and poison debuffs to the matching resistance if the hero has one;
		/// electrical and other types are ignored here.
		/// </summary>
		public override void DebuffTrigger(Debuff debuff)
		{
			
			switch(debuff.getInfo().debuffType)
			{
				case Debuff.DebuffType.Burned:
					if(null != burnedResistance)
					{
						burnedResistance.Trigger(debuff);
					}
					break;
				case Debuff.DebuffType.Freezing:
					if(null != freezingResistance)
					{
						freezingResistance.Trigger(debuff);
					}
					break;
				case Debuff.DebuffType.Poisoned:
					if(null != poisonedResistance)
					{
						poisonedResistance.Trigger(debuff);
					}
					break;
				case Debuff.DebuffType.Electrical:
					break;
				default:
					break;
			}
			
		}
		
		/// <summary>
		/// Does nothing without an imbue hand. Types stack, duplicates included, and each one is
		/// used up by one attack in DoAction_ImbueElement.
		/// </summary>
		public void imbueWeapon(WeaponImbue.WeaponImbueType type)
		{
			if(this.weaponImbue_lHand == null && this.weaponImbue_rHand == null)
			{
				return;
			}
			isImbueElement = true;
			if(this.weaponImbue_lHand != null)
			{
				this.weaponImbue_lHand.WeaponImbueOn(type);
			}
			if(this.weaponImbue_rHand != null)
			{
				this.weaponImbue_rHand.WeaponImbueOn(type);
			}
			if(null == imbueTypes)
			{
				imbueTypes = new List<WeaponImbue.WeaponImbueType>();
			}
			imbueTypes.Add(type);
		}
		
		//================ 玩家角色对于所持装备的处理 = 武器、防具相关 ==============//
		/// <summary>
		/// The initial weapon list.
		/// </summary>
		public List<string> initialWeaponList;
		
		public Equipment Weapon
		{
			get
			{
				return m_Weapon;
			}
		}
		
		protected Equipment m_Weapon;
		
		/// <summary>
		/// Action name to ActionInfo, rebuilt from the children of the weapon category node on
		/// every weapon change or EmptyHand.
		/// </summary>
		protected Dictionary<string , ActionInfo> m_attacks;
		
		public Dictionary<string , ActionInfo> AttackInfoList
		{
			get
			{
				return m_attacks;
			}
		}
		
		/// <summary>
		/// The weapon's own ActionInfo when the weapon defines a skill, otherwise null.
		/// </summary>
		protected ActionInfo m_skill;
		
		
		public ActionInfo Skill
		{
			get
			{
				return m_skill;
			}
		}
		
		public virtual void EnableAllWeaponNewSp()
		{
			isEnableNewBowSp = true;
			isEnableNewGunSp = true;
			isEnableNewTHWSp = true;
			replaceWeaponSpClip();
		}
		
		/// <summary>
		/// Returns the previous weapon. The animator is forced to idle frame 0 and evaluated before
		/// the controller is replaced, and imbue charges are dropped. The order matters:
		/// getActionInfoForWeapon sets m_skill before rectifyPropertiesInspector applies
		/// CD_Reduction to it. _lastUsedSkillTime is pushed back by the new skill's current charge.
		/// </summary>
		public virtual Equipment ChangeWeapon(Equipment newWeapon)
		{
			Equipment old_weapon = null;
			if(null != m_Weapon)
			{
				old_weapon = m_Weapon;
			}
			m_Weapon = newWeapon;

			Animator curAnimator = GetComponent<Animator> ();
			curAnimator.Play ("idle", 0, 0);
			curAnimator.Update (0);
			
			isImbueElement = false;
			if(null != imbueTypes)
			{
				imbueTypes.Clear();
			}
			//替换武器外形
			replaceWeaponSprite();
			//获取新武器的攻击动作
			getActionInfoForWeapon();
			replaceWeaponSpClip();
			
			//重新计算属性
			rectifyPropertiesInspector();
			
			if(null != m_skill)
			{
				this._lastUsedSkillTime = Time.realtimeSinceStartup - m_skill.CurChargeValue;
			}
			
			return old_weapon;
		}
		
		/// <summary>
		/// 获取新武器的攻击动作
		/// </summary>
		private void getActionInfoForWeapon()
		{
			if(null == m_Weapon)
			{
				return;
			}
			//替换攻击动作和角色动画
			Equipment.EquipCategory cat = m_Weapon.category;
			Transform category_parent = ddSystem.actionMgr.transform.Find(cat.ToString());

			AnimatorOverrideController newOvrdCtrl = Instantiate(category_parent.GetComponent<CategoryInfo>().ovrdCtrl) as AnimatorOverrideController;
			Animator animator = GetComponent<Animator>();
			animator.runtimeAnimatorController = newOvrdCtrl;

			this.m_attacks.Clear();
			
			for (int i = 0; i < category_parent.childCount; ++i)
			{
				Transform t = category_parent.GetChild(i);
				this.m_attacks.Add(t.name , t.GetComponent<ActionInfo>());
			}
			
			m_skill = null;
			
			if(" " != m_Weapon.skill && String.Empty != m_Weapon.skill)
			{
				ActionInfo info = m_Weapon.GetComponent<ActionInfo>();
				if(null != info)
				{
					m_skill = info;
					anim.ChangeStateClip("skill" , info.anim_clip);
					if(this is Hero)
					{
						UIMgr.Instance.gameUI.GetCharacterStatus(this.name).ShowSkill(info.CurChargeValue / info.MaxChargeValue);
					}
						
				}
				else
				{
					Debug.LogError(transform.name + " with error action info");
				}
			}
			else
			{
				if(IsOwner)
				{
					if(this is Hero)
					{
						UIMgr.Instance.gameUI.GetCharacterStatus(this.name).ShowSkill(0f);
					}
				}
			}
		}
		
		/// <summary>
		/// Bow is checked first; for other categories, or when the flags are off, the
		/// special-action clip from the new controller stays as it is.
		/// </summary>
		private void replaceWeaponSpClip()
		{
			if(isEnableNewBowSp && CheckWeaponCategory(Equipment.EquipCategory.Bow))
			{
				if(_newBowDodgeClip==null)
				{
					_newBowDodgeClip = Resources.Load<AnimationClip>("bow_spAction_dodge");
				}
				anim.ChangeStateClip("specialAction" , _newBowDodgeClip);
			}
			else if(isEnableNewGunSp && CheckWeaponCategory(Equipment.EquipCategory.GUN))
			{
				if(_newGunDodgeClip == null)
				{
					_newGunDodgeClip = Resources.Load<AnimationClip>("gun_spAction_dodge");
				}
				anim.ChangeStateClip("specialAction" , _newGunDodgeClip);
			}
		}
		
		/// <summary>
		/// After the sprite swap, any running hit tints are recovered and colorBean is
		/// re-initialised over the new renderers, so later tints and flicker reach the new weapon
		/// sprites.
		/// </summary>
		private void replaceWeaponSprite()
		{
			appearance.changeWeapon(m_Weapon.main_hand_prefab , m_Weapon.off_hand_prefab);
			ddSystem.beAttackedColorSys.RecoverTargetBeans(this.transform);
			colorBean.RecoverSpriteRendererColor_Hero();
			colorBean.Init(this.transform);
			Outline _outline = GetComponentInChildren<Outline>();
			if(_outline != null)
			{
				_outline.UpdateOutLineData();
			}
		}
		//根据创建角色时的参数创建不同的原始武器
		protected virtual void InitBornEquip(int equip_id)
		{
			
		}
		
		
		/// <summary>
		/// The equipment's view may not exist yet on this client, so the coroutine waits two fixed
		/// updates. It then polls every fixed update until PhotonView.Find returns the view and
		/// calls InitBornEquip.
		/// </summary>
		[PunRPC] protected void RpcFindInitEquip(int equip_id)
		{
			StartCoroutine(FindInitWeaponEquip(equip_id));
		}
		
		IEnumerator FindInitWeaponEquip(int equip_id)
		{
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			
			while(true)
			{
				PhotonView equip_view = PhotonView.Find(equip_id);
				if(null != equip_view)
				{
					InitBornEquip(equip_id);
					break;
				}
				yield return new WaitForFixedUpdate();
			}
			
		}
		
		//清空手中的装备
		public virtual void EmptyHand()
		{
			if(null != m_Weapon)
			{
				m_Weapon.Discard();
			}
			m_Weapon = null;
			m_skill = null;
			appearance.changeWeapon(null , null);
			//替换攻击动作和角色动画
			Transform category_parent = ddSystem.actionMgr.transform.Find("EMPTY_HAND");

			AnimatorOverrideController newOvrdCtrl = Instantiate(category_parent.GetComponent<CategoryInfo>().ovrdCtrl) as AnimatorOverrideController;
			Animator animator = GetComponent<Animator>();
			animator.runtimeAnimatorController = newOvrdCtrl;

			this.m_attacks.Clear();
			for (int i = 0; i < category_parent.childCount; ++i)
			{
				Transform t = category_parent.GetChild(i);
				this.m_attacks.Add(t.name , t.GetComponent<ActionInfo>());
			}

			rectifyPropertiesInspector();
		}
		
		//========================角色与防具的相关
		/// <summary>
		/// The initial armor list.
		/// </summary>
		public List<string> initialArmorList;
		
		public Equipment Armor
		{
			get
			{
				return m_Armor;
			}
		}
		
		protected Equipment m_Armor;
		
		private bool noEquipmentReset;
		
		/// <summary>
		/// Returns the previous armour. ResetHardValueByArmor runs here and again inside
		/// rectifyPropertiesInspector.
		/// </summary>
		public virtual Equipment ChangeArmor(Equipment newArmor)
		{
			Equipment old_armor = null;
			old_armor = m_Armor;
			m_Armor = newArmor;
			
			
			Animator curAnimator = GetComponent<Animator> ();
			curAnimator.Play ("idle", 0, 0);
			curAnimator.Update (0);
			ResetHardValueByArmor();
			
			//替换武器外形
			replaceArmorSprite();
			
			//重新计算属性
			rectifyPropertiesInspector();
			
			colorBean.RecoverSpriteRendererColor_Hero();
			
			ChangeheadPortrait();
			
			return old_armor;
		}
		
		/// <summary>
		/// Same speed table as ResetHardValueByArmor but with no side effects; no armour gives 5.
		/// </summary>
		public float GetArmorSpeed(Equipment armor)
		{
			float moveSpeed = 5;
			if(null != armor)
			{
				switch (armor.category)
				{
					case Equipment.EquipCategory.LIGHT:
						moveSpeed = 5;
						break;
					case Equipment.EquipCategory.NORMAL:
						moveSpeed = 4.5f;
						break;
					case Equipment.EquipCategory.HEAVY:
						if(isProHeavyArmour)
						{
							moveSpeed = 4.2f;
						}
						else
						{
							moveSpeed = 3.8f;
						}
						break;
					default:
						moveSpeed = 4.5f;
						break;
				}
			}
			
			return moveSpeed;
		}
		
		/// <summary>
		/// Starts from the base values, adds the armour bonus, then scales and rounds half up.
		/// Example: base 2 plus 4 for normal armour is 6; with factor 1.25 that is 7.5, and 7.5 +
		/// 0.5 floors to 8. Outside PVE the PVP mode then sets speed by weapon type.
		/// </summary>
		public void ResetHardValueByArmor()
		{
			 m_beAttackedHardValue = m_beAttackedHardValueBase;
			 m_FellDownHardValue = m_fellDownHadValueBase;
			//装备防具后直接的角色速度设定
			
			if(null != m_Armor)
			{
				switch (m_Armor.category)
				{
					case Equipment.EquipCategory.LIGHT:
						m_beAttackedHardValue += 1;
						m_FellDownHardValue += 10;
						MoveSpeed = 5f;
						break;
					case Equipment.EquipCategory.NORMAL:
						m_beAttackedHardValue += 4;
						m_FellDownHardValue += 12;
						MoveSpeed = 4.5f;
						break;
					case Equipment.EquipCategory.HEAVY:
						m_beAttackedHardValue += 6;
						m_FellDownHardValue += 15;
						if(isProHeavyArmour)
						{
							MoveSpeed = 4.2f;
						}
						else
						{
							MoveSpeed = 3.8f;
						}
						break;
					default:
						m_beAttackedHardValue += 1;
						m_FellDownHardValue += 10;
						MoveSpeed = 4.5f;
						break;
				}
			}
			else
			{
				MoveSpeed = 5f;
			}
			
			m_beAttackedHardValue = Mathf.FloorToInt((m_beAttackedHardValue * beAttacked_hardValue_factor) + 0.5f);
			m_FellDownHardValue = Mathf.FloorToInt((m_FellDownHardValue * fellDown_hardValue_factor) + 0.5f);
			if(GameSettingMgr.singleton.gameMode != GameMode.PVE)
			{
				ddSystem.pvpMgr.pvpMode.SetSpeedWithWeaponType(this);
			}
		}

		/// <summary>
		/// With no armour the current appearance is left unchanged.
		/// </summary>
		private void replaceArmorSprite()
		{
			if(null != m_Armor)
			{
				appearance.changeArmor(m_Armor.helmet_sprite , m_Armor.clothes_sprite 
					, m_Armor.shoulder_sprite , m_Armor.haircut_sprite, m_Armor.glove_sprite ,m_Armor.shoes_sprite);
				ddSystem.beAttackedColorSys.RecoverTargetBeans(this.transform);
				colorBean.RecoverSpriteRendererColor_Hero();
				colorBean.Init(this.transform);
				Outline _outline = GetComponentInChildren<Outline>();
				if(_outline != null)
				{
					_outline.UpdateOutLineData();
				}
			}
			
		}
		
		protected virtual void ChangeheadPortrait()
		{
			if(UIMgr.Instance.gameUI.IsHadCharacterStatus(this.name))
			{
				UIMgr.Instance.gameUI.GetCharacterStatus(this.name).ChangeheadPortrait();
			}
		}
		
		

		
		
		public void PickUpRectfyProper()
		{
			rectifyPropertiesInspector();
		}

        //已调整 2015/6/24 ~ 2015/6/25 下
        public void ResetMoveSpeedFromEquipment()
        {
        }
        //已调整 2015/6/24 ~ 2015/6/25 下
        protected virtual void ResetMoveSpeedFromEquipment(Equipment old_weapon, Equipment old_armor)
        {
            int speed_add = 0;
            if (null != old_weapon)
            {
                speed_add += old_weapon.getValueForAttrType(Equipment.EquipAttributeType.Speed, false , true);
            }
            if (null != old_armor)
            {
                speed_add += old_armor.getValueForAttrType(Equipment.EquipAttributeType.Speed, false, true);
            }
        }
		
		/*************** 玩家属性面板数值 ******************/
    	
		//已调整 2015/6/24 ~ 2015/6/25 下
		protected override void initPropertiesInspector()
		{
			base.initPropertiesInspector();
			
			
			propertiesInspector.maxHp = basicAttribute.HP;
			propertiesInspector.attack = basicAttribute.Attack;
			propertiesInspector.defence = basicAttribute.Defence;
			
			propertiesInspector.CurrentHp = propertiesInspector.maxHp;
		}
		
		//已调整 2015/6/24 ~ 2015/6/25 下
		protected override void rectifyPropertiesInspector()
		{
			base.rectifyPropertiesInspector();
			
			if(null == basicAttribute)
			{
				return;
			}
			if(null == propertiesInspector)
			{
				return ;
			}
			//记录当前生命比
			float hpPercent = (float)propertiesInspector.CurrentHp / propertiesInspector.maxHp;
			
			//重置属性面板
			propertiesInspector.maxHp = basicAttribute.HP;
			propertiesInspector.attack = basicAttribute.Attack;
			propertiesInspector.defence = basicAttribute.Defence;
			
			propertiesInspector.critical = basicAttribute.Critical;
			
			
			//装备防具后直接的角色速度设定
			ResetHardValueByArmor();
			
			// Each += goes through the CD_Reduction setter and its clamp: base 10, weapon 20 and
			// armour 15 give 30, then 45, stored as 40.
			CD_Reduction = base_cd_reduction;
			int decrease_speed = 0;
			
			if(null != m_Weapon)
			{ 
				//装备武器加成玩家生命
				if(!noEquipmentReset)
				{
					propertiesInspector.maxHp += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.HP , false , true);
					propertiesInspector.attack += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.ATTACK , false , true);
					propertiesInspector.defence += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE , false , true);
				}
				
				propertiesInspector.critical += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.CRITICAL , false , true);
				CD_Reduction += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.ReductionOfCD , false , true);
				
				decrease_speed += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.Speed , false , true);
			}
			
			if(null != m_Armor)
			{
				//装备护甲加成玩家生命
				if(!noEquipmentReset)
				{
					propertiesInspector.maxHp += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.HP , false , true);
					propertiesInspector.attack += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.ATTACK , false , true);
					propertiesInspector.defence += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE , false , true);
				}
				
				propertiesInspector.critical += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.CRITICAL , false , true);
				CD_Reduction += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.ReductionOfCD , false , true);
				
				decrease_speed += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.Speed , false , true);
			}
			
			if(null != ddSystem && null != ddSystem.bagMgr)
			{
				propertiesInspector.maxHp += ddSystem.bagMgr.GetValueForAttrType(this.NetId , Equipment.EquipAttributeType.HP);
				propertiesInspector.attack += ddSystem.bagMgr.GetValueForAttrType(this.NetId , Equipment.EquipAttributeType.ATTACK);
				propertiesInspector.defence += ddSystem.bagMgr.GetValueForAttrType(this.NetId , Equipment.EquipAttributeType.DEFENCE);
				propertiesInspector.critical += ddSystem.bagMgr.GetValueForAttrType(this.NetId , Equipment.EquipAttributeType.CRITICAL);
			}
			
			// HP, attack and defence never drop below 1 from negative bonuses.
			if(propertiesInspector.maxHp <= 0)
			{
				propertiesInspector.maxHp = 1;
			}
			if(propertiesInspector.attack <= 0)
			{
				propertiesInspector.attack = 1;
			}
			if(propertiesInspector.defence <= 0)
			{
				propertiesInspector.defence = 1;
			}
			// The curse halves max HP, rounding up, and doubles attack: 141 HP becomes 71.
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.BloodthirstyCurse))
			{
				propertiesInspector.maxHp = (int)Mathf.Ceil(propertiesInspector.maxHp * 0.5f);
				propertiesInspector.attack = (int)Mathf.Ceil(propertiesInspector.attack * 2);
			}
			propertiesInspector.CurrentHp = (Mathf.RoundToInt(propertiesInspector.maxHp * hpPercent));

            // Speed bonuses are in tenths: a summed Speed of -5 changes base move speed by -0.5.
            m_baseMoveSpeed = m_baseMoveSpeed + (Mathf.Round(decrease_speed / 1.0f) / 10);
			
			if(null != isHeroProof)
			{
				isHeroProof.TriggerEffect();
			}
			
			if(null != isZealotProof)
			{
				isZealotProof.TriggerEffect();
			}
			
			// Potions in use are triggered again so their effects sit on top of the rebuilt
			// values.
			if(ddSystem != null && ddSystem.bagMgr != null && ddSystem.bagMgr.GetBagSystem(NetId) != null)
			{
				ddSystem.bagMgr.GetBagSystem(NetId).ReTriggerUsingPotion();
			}
			
			if(this is Hero)
			{
				DailyTaskSacrifice();
			}
		}
		
		/// <summary>
		/// Adds attack in proportion to missing HP: attack 50 at 40 of 100 HP is 60% missing, so
		/// round(50 * 0.6 * 2) = 60 and attack becomes 110.
		/// </summary>
		private void DailyTaskSacrifice()
		{
			if(!(this is Hero))
			{
				return;
			}
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Sacrifice))
			{
				float lost_hp = (propertiesInspector.maxHp - propertiesInspector.CurrentHp)*1.0f / propertiesInspector.maxHp;
				var v = Mathf.RoundToInt(propertiesInspector.attack * lost_hp * 2);
				propertiesInspector.attack += v;
			}
		}

		/// <summary>
		/// Works once: it sets fixed basics, heals fully and makes later rebuilds ignore equipment
		/// HP, attack and defence.
		/// </summary>
		public void ReSetWithoutEquipment(int newHp , int newAttack , int newDefence)
		{
			if(noEquipmentReset)
			{
				return;
			}
			noEquipmentReset = true;
			basicAttribute.HP = newHp;
			propertiesInspector.maxHp = basicAttribute.HP;
			propertiesInspector.CurrentHp = propertiesInspector.maxHp;
			
			basicAttribute.Attack = newAttack;
			propertiesInspector.attack = basicAttribute.Attack;
			
			basicAttribute.Defence = newDefence;
			propertiesInspector.defence = basicAttribute.Defence;
		}
		
		public void HeroDoAction(String action_name)
		{
			DoAction(action_name);
		}
		
		
		//已调整 2015/6/26 下
		public bool CheckWeaponCategory(Equipment.EquipCategory category)
		{
			if(Weapon != null)
			{
				if(Weapon.category == category)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 角色攻击动作
		/// </summary>
		/// <param name="str_temp">Action_name.</param>
		public void DoAction(string str_temp)
		{
			string action_name = str_temp;
			
			ActionInfo info = null;
			
			info = DoAction_GetActionInfo(action_name);
			extraDamageObject.fly_angle = 0;
			if(null == info)
			{
				return;
			}
			
			DamageInfo damageInfo = DoAction_GetDamageInfo(info,action_name);
			
			DoAction_Props(damageInfo,action_name,info);
	
			DoAction_spAction2_THW(damageInfo,action_name);
			DoAction_Process(info);
			
			CharacterDoActionEndSub.GetInstance().DoActionEnd(transform , action_name);
		}
		
		/// <summary>
		/// Both modifiers last for the length of the action's clip.
		/// </summary>
		void DoAction_Process(ActionInfo info)
		{

			if(info != null && info.anim_clip != null)
			{
				if(info.isNotCalculHardValue)
				{
					StartCoroutine(NotCalculHardValue_Process(info.anim_clip.length));
				}
				if(info.Damage_Factor != 1)
				{
					StartCoroutine(ModifyDamageFactor_Process(info.Damage_Factor , info.anim_clip.length));
				}
			}
		}
		
		/// <summary>
		/// Overlapping runs share one flag, so the first to finish turns hard value on again.
		/// </summary>
		protected IEnumerator NotCalculHardValue_Process(float time)
		{
			m_isCalculHardValue = false;
			yield return new WaitForSeconds(time);
			m_isCalculHardValue = true;
		}
		
		/// <summary>
		/// 0 becomes 0.01 so the later division undoes the multiply. Example: 1.5 for 0.8 seconds
		/// raises damage_factor by half, then restores it.
		/// </summary>
		protected IEnumerator ModifyDamageFactor_Process(float value , float time)
		{
			if(value == 0)
			{
				value = 0.01f;
			}
			damage_factor *= value;
			yield return new WaitForSeconds(time);
			damage_factor /= value;
		}
		
		/// <summary>
		/// Suffixes are tested in order. spAction applies to bow and spear, dogeShoot to bow, dodge
		/// yields info only for guns, and spAction3 to two-handed melee. Other names are looked up
		/// in m_attacks and, if absent, fall back to the skill. A suffix match with the wrong
		/// weapon returns null.
		/// </summary>
		private ActionInfo DoAction_GetActionInfo(string action_name)
		{
			ActionInfo info = null;
			
			if(action_name.EndsWith("spAction"))
			{
				if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
				{
					info = DoAction_spAction_Bow_GetInfo(action_name);	
				}
				else if(CheckWeaponCategory(Equipment.EquipCategory.SPEAR))
				{
					info = DoAction_spAction_SPEAR_GetInfo(action_name);	
				}
			}
			else if(action_name.EndsWith("dogeShoot"))
			{
				if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
				{
					info = DoAction_spAction_Bow_GetInfo(action_name);	
				}
			}
			else if(action_name.EndsWith("dodge"))
			{
				if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
				{
				}
				else if(CheckWeaponCategory(Equipment.EquipCategory.GUN))
				{
					info = m_attacks[action_name];
					extraDamageObject.Extra_damageObject_inNet = info.fly_prefab_inNet;
				}
			}
			else if(action_name.EndsWith("spAction3"))
			{
				if(CheckWeaponCategory(Equipment.EquipCategory.TWO_HANDED_MELEE))
				{
					info = DoAction_spAction2_THW_GetInfo(action_name);
				}
			}
			else if(m_attacks.ContainsKey(action_name))
			{
				info = DoAction_Attack_GetInfo(action_name);	
			}
			else if(null != m_skill)
			{
				info = DoAction_Skill_GetInfo();	
			}
			return info;
		}
		
		private ActionInfo DoAction_spAction_Bow_GetInfo(string action_name)
		{
			isCanChargeAttackValue = true;
			// Indexing throws KeyNotFoundException if the controller's action list lacks this
			// name.
			ActionInfo info = m_attacks[action_name];
			extraDamageObject.extra_damageObject = info.fly_prefab;
			extraDamageObject.fly_Dist = info.damage_size.x;
			
			//伤害计算
			return info;
		}
		
		private ActionInfo DoAction_spAction_SPEAR_GetInfo(string action_name)
		{
			isCanChargeAttackValue = true;
			ActionInfo info = m_attacks[action_name];
			
			//伤害计算
			return info;
		}
		
		private ActionInfo DoAction_spAction2_THW_GetInfo(string action_name)
		{
			isCanChargeAttackValue = true;
			ActionInfo info = m_attacks[action_name];
			extraDamageObject.extra_damageObject = info.fly_prefab;
			extraDamageObject.fly_Dist = info.damage_size.x;
			
			//伤害计算
			return info;
		}
		
		/// <summary>
		/// Specific action names choose their projectile, the staff ones from the weapon's special
		/// prefab; otherwise the weapon's own projectile is used. If no case applies,
		/// extraDamageObject keeps the projectile from the previous action.
		/// </summary>
		private ActionInfo DoAction_Attack_GetInfo(string action_name)
		{
			isCanChargeAttackValue = true;
			ActionInfo info = m_attacks[action_name];
			if(action_name == "bow_dashAttack" && null != info.fly_prefab)
			{
				extraDamageObject.extra_damageObject = info.fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			else if(action_name == "bow_jumpAtk" && null != info.fly_prefab)
			{
				extraDamageObject.extra_damageObject = info.fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			else if(action_name == "staff_attackAAA" && null != m_Weapon.special_fly_prefab)
			{
				extraDamageObject.extra_damageObject = m_Weapon.special_fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			else if(action_name == "staff_dashAttack" && null != m_Weapon.special_fly_prefab)
			{
				extraDamageObject.extra_damageObject = m_Weapon.special_fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			else if(action_name == "SHW_attack_counterAtkAA" && null != info.fly_prefab)
			{
				extraDamageObject.extra_damageObject = info.fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			else if(null != m_Weapon && null != m_Weapon.fly_prefab && null != extraDamageObject)
			{
				extraDamageObject.extra_damageObject = m_Weapon.fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			
			return info;
		}
		
		/// <summary>
		/// A skill may set both a local and a networked projectile, each with the same travel
		/// distance.
		/// </summary>
		private ActionInfo DoAction_Skill_GetInfo()
		{
			isCanChargeAttackValue = true;
			ActionInfo info = m_skill;
			if(null != info.fly_prefab && null != extraDamageObject)
			{
				extraDamageObject.extra_damageObject = info.fly_prefab;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			
			if(null != info.fly_prefab_inNet && null != extraDamageObject)
			{
				extraDamageObject.Extra_damageObject_inNet = info.fly_prefab_inNet;
				extraDamageObject.fly_Dist = info.damage_size.x;
			}
			
			return info;
		}
		
		/// <summary>
		/// Example: attack 40, Damage 1.5 and factor 1 give 60. Hard value 3 with factor 1.2 gives
		/// 3.6, plus 0.5 floored, which is 4. Width comes from damage_size.y, or from body depth
		/// when that is 0.
		/// </summary>
		private DamageInfo DoAction_GetDamageInfo(ActionInfo info , string action_name)
		{
			DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
			
			damageInfo.action_name = action_name;
			//攻击伤害
			damageInfo.damage = (int)(propertiesInspector.attack * info.Damage * attack_damage_factor);
			
			//僵直值
			damageInfo.hard_value = Mathf.FloorToInt(info.hard_value * attack_hardValue_factor + 0.5f);
			
			//攻击力暴击几率
			damageInfo.critical = propertiesInspector.critical;
			
			//效果
			damageInfo.attack_effect = info.attack_effect;
			
			
			damageInfo.attacker_team_type = m_teamType;
			damageInfo.creature = transform;
			//攻击范围
			if(info.damage_size.y != 0)
			{
				damageInfo.damage_width = info.damage_size.y;
			}
			else
			{
				damageInfo.damage_width = BodySize.z;
			}
			
			// In PVP, non-skill actions get 15% more width, and bow hits are scaled by 1.2 and
			// rounded up: 60 becomes 72.
			if(ddSystem.pvpMgr.getIsPVPMode && info != m_skill)
			{
				damageInfo.damage_width *= 1.15f;
				if(null != Weapon && Weapon.category == Equipment.EquipCategory.Bow)
				{
					damageInfo.damage = Mathf.CeilToInt(damageInfo.damage * 1.2f);
				}
			
				
			}
			
			//击退位移			
			damageInfo.back_dis = info.back_dis;
			
			//可击飞的力度
			damageInfo.fell_dowm_dis = info.fell_dwon_dis;
			
			//击飞高度
			damageInfo.fell_down_height = info.fell_down_height;
			
			//攻击效果是否叠加
			damageInfo.isEffectMoreThanOnce = info.isEffectMoreThanOnce;
			
			damageInfo.atk_dir = info.attackDir;
			
			damageInfo.debuff_obj = null;
			
			return damageInfo;
		}
		
		/// <summary>
		/// Skills and special actions skip demon strength, imbue and scabbard effects. Demon
		/// strength is used up by one hit: damage is multiplied by 1.2 and truncated, and critical
		/// is set to 100. The scabbard makes every attackA or dashAttack a critical hit. Projectile
		/// targeting runs for all actions.
		/// </summary>
		private void DoAction_Props(DamageInfo damageInfo , string action_name , ActionInfo info)
		{
			if(info != m_skill && !action_name.EndsWith("spAction") && !action_name.EndsWith("spAction2")
			   && !action_name.EndsWith("spAction3"))
			{	
				if(isGainDemonStrength)
				{
					isGainDemonStrength = false;
					damageInfo.damage = (int)(damageInfo.damage *1.2f);
					damageInfo.critical = 100;
					damageInfo.attack_effect = "beSlashed_DemonStrength";
				}
				
				DoAction_ImbueElement(damageInfo);
				
				if(null != scabbard)
				{
					if(action_name.EndsWith("attackA") || action_name.EndsWith("dashAttack"))
					{
						damageInfo.critical = 100;
						scabbard.Trigger();
					}
				}
			}
			DoAction_SetFlyFollow(info);
		}
		
		/// <summary>
		/// Uses only the first pending type, turns it off on both hands and removes one matching
		/// entry; the flag clears when the list is empty. If the list is null, an empty one is
		/// created and the flag is cleared.
		/// </summary>
		private void DoAction_ImbueElement(DamageInfo damageInfo)
		{
			if(isImbueElement)
			{
				if(weaponImbue_lHand != null || weaponImbue_rHand != null)
				{
					
					if(null == imbueTypes)
					{
						imbueTypes = new  List<WeaponImbue.WeaponImbueType>();
						isImbueElement = false;
					}
					if(imbueTypes.Count > 0)
					{
						Debuff.DebuffInfo debuff;
						
						WeaponImbue.WeaponImbueType type = imbueTypes[0];
						
						switch(type)
						{
							case WeaponImbue.WeaponImbueType.fire:
								debuff = DoAction_ImbueElement_Fire(damageInfo);
								break;
							case WeaponImbue.WeaponImbueType.ice:
								debuff = DoAction_ImbueElement_Ice(damageInfo);
								break;
							case WeaponImbue.WeaponImbueType.poison:
								debuff = DoAction_ImbueElement_Poison(damageInfo);
								break;
							case WeaponImbue.WeaponImbueType.electricity:
								debuff = DoAction_ImbueElement_Eelectricity(damageInfo);
								break;
						
							default : break;
						}
						
						if(weaponImbue_lHand != null)
						{
							weaponImbue_lHand.WeaponImbueOff(type);
						}
						if(weaponImbue_rHand != null)
						{
							weaponImbue_rHand.WeaponImbueOff(type);
						}
						
						imbueTypes.Remove(type);
						if(imbueTypes.Count == 0)
						{
							isImbueElement = false;
						}
					}
					
				}
			}
		}
		
		/// <summary>
		/// Debuff damage is integer damage / 6 + 2, so 60 gives 12; duration and interval are
		/// passed as -1. Only bows and staves get the element projectile.
		/// </summary>
		private Debuff.DebuffInfo DoAction_ImbueElement_Fire(DamageInfo damageInfo)
		{
			Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Burned , damageInfo.damage / 6 + 2 , -1 , -1);
			damageInfo.attack_effect = "atkWith_fireElementForce";
			damageInfo.debuff_obj = debuff;
			
			if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
			{
				extraDamageObject.extra_damageObject = ddSystem.prefabsNotInNet.ImbueFireArrow_prefab;
			}
			else if(CheckWeaponCategory(Equipment.EquipCategory.STAFF))
			{
				extraDamageObject.extra_damageObject  = ddSystem.prefabsNotInNet.ImbueFireBall_prefab;
			}
			
			return debuff;
		}
		
		private Debuff.DebuffInfo DoAction_ImbueElement_Ice(DamageInfo damageInfo)
		{
			Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Freezing , damageInfo.damage / 6 + 2, -1 , -1);
			damageInfo.attack_effect = "atkWith_IceElementForce";
			damageInfo.debuff_obj = debuff;
			if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
			{
				extraDamageObject.extra_damageObject = ddSystem.prefabsNotInNet.ImbueIceArrow_prefab;
			}
			else if(CheckWeaponCategory(Equipment.EquipCategory.STAFF))
			{
				extraDamageObject.extra_damageObject  = ddSystem.prefabsNotInNet.ImbueIceBall_prefab;
			}
			return debuff;
		}
		
		private Debuff.DebuffInfo DoAction_ImbueElement_Poison(DamageInfo damageInfo)
		{
			Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Poisoned , damageInfo.damage / 6 + 2, -1 , -1);
			damageInfo.attack_effect = "atkWith_PoisonElementForce";
			damageInfo.debuff_obj = debuff;
			if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
			{
				extraDamageObject.extra_damageObject = ddSystem.prefabsNotInNet.ImbuePoisonArrow_prefab;
			}
			else if(CheckWeaponCategory(Equipment.EquipCategory.STAFF))
			{
				extraDamageObject.extra_damageObject  = ddSystem.prefabsNotInNet.ImbuePoisonBall_prefab;
			}
			return debuff;
		}
		
		private Debuff.DebuffInfo DoAction_ImbueElement_Eelectricity(DamageInfo damageInfo)
		{
			Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Electrical , damageInfo.damage / 6 + 2, -1 , -1);
			damageInfo.attack_effect = "atkWith_electricElementForce";
			damageInfo.debuff_obj = debuff;
			if(CheckWeaponCategory(Equipment.EquipCategory.Bow))
			{
				extraDamageObject.extra_damageObject = ddSystem.prefabsNotInNet.ImbueElectricArrow_prefab;
			}
			else if(CheckWeaponCategory(Equipment.EquipCategory.STAFF))
			{
				extraDamageObject.extra_damageObject  = ddSystem.prefabsNotInNet.ImbueElectricBall_prefab;
			}
			return debuff;
		}
		
		/// <summary>
		/// For actions with a projectile, the target is the transform MyAI.getLeastYDiffTransform
		/// picks within 6.5 on the monster layer; otherwise any previous target is cleared.
		/// </summary>
		private void DoAction_SetFlyFollow(ActionInfo info)
		{
			if(info.fly_prefab != null || info.fly_prefab_inNet != null)
			{
				Transform t = MyAI.getLeastYDiffTransform(ddSystem.stageCtrl.cur_stage.monster_layer , transform , 6.5f);
				
				if(t != null)
				{
					extraDamageObject.MsgSetupAttackTarget(t);
				}
				else
				{
					extraDamageObject.MsgSetupAttackTarget(null);
				}
			}
			else
			{
				extraDamageObject.MsgSetupAttackTarget(null);
			}
		}
		
		private void DoAction_spAction2_THW(DamageInfo damageInfo,string action_name)
		{
			if(action_name.EndsWith("spAction3") && CheckWeaponCategory(Equipment.EquipCategory.TWO_HANDED_MELEE))
			{
				damageInfo.damage = (int) (damageInfo.damage * thwChargeDamageFactor);
			}
		}
		
		
		//观察者实现 ：
		public virtual void onNotify(ObEvent obEvent)
		{
			switch(obEvent.type)
			{
			case ObEventType.MonsterKilled:
				needResetDir();
				break;
			case ObEventType.CharacterAttack:
				AttackInfo _attackInfo = (AttackInfo)obEvent.obj;
				if(null!=_attackInfo.attacker && _attackInfo.attacker.name.Equals(this.transform.name))
				{
					if(!anim.IsDoingSkill() && null != this.m_skill && !m_skill.IsCanUsed)
					{
						int damage_value = _attackInfo.real_damage;
						if(null != _attackInfo.injurer)
						{
							Monster m = _attackInfo.injurer.GetComponent<Monster>();
							if(null != m)
							{
								if(m.m_isBoss)
								{
									damage_value *= 3;
								}
							}
						}
						
						Skill.DamageChargeCalculate(damage_value);
						
						if(IsOwner && this is Hero)
						{
							UIMgr.Instance.gameUI.GetCharacterStatus(this.name).UpdateSkillCD(m_skill.CurChargeValue / m_skill.MaxChargeValue);
						}			
					}
					
					skillCombatTimer = skillConbatInterval;
					
					
					
					if(isCanChargeAttackValue && _attackInfo.action_name != null)
					{
						if(_attackInfo.action_name.Contains("attack") || _attackInfo.action_name.Contains("jumpAtk")
							|| _attackInfo.action_name.Contains("spAction") || _attackInfo.action_name.Contains("Attack") )
						{
							if(null != this.m_skill && !m_skill.IsCanUsed)
							{
								isCanChargeAttackValue = false;
								int value = Mathf.CeilToInt(_attackInfo.origin_damage  * 1.0f / propertiesInspector.attack * 100);
								this.Skill.AttackValueCalculate(value);
								if(IsOwner && this is Hero)
								{
									UIMgr.Instance.gameUI.GetCharacterStatus(this.name).UpdateSkillCD(m_skill.CurChargeValue / m_skill.MaxChargeValue);
								}
							}
						
						}
					}
					
				}
				
				break;
				
			case  ObEventType.CharacterBeAttacked:
				AttackInfo _attackInfo2 = (AttackInfo)obEvent.obj;
				
				if(null!=_attackInfo2.injurer && _attackInfo2.injurer.name.Equals(this.transform.name))
				{
					if(null != m_skill && !m_skill.IsCanUsed)
					{
						Skill.DamageChargeCalculate(_attackInfo2.real_damage * 2);
						if(IsOwner && this is Hero)
						{
							UIMgr.Instance.gameUI.GetCharacterStatus(this.name).UpdateSkillCD(m_skill.CurChargeValue / m_skill.MaxChargeValue);
						}
					}
                    skillCombatTimer = skillConbatInterval;
				}
				break;
			}
			
		}
		
		protected override void  OnDestroy()
		{
			base.OnDestroy();
		
			ClearSelfFromSub();
		}
		
		//历史遗留问题，很多人暂时无法调整此方法，建议使用OnDestory
		public virtual void ClearSelfFromSub()
		{
			// Must match the registrations made in Start.
			EnemyKilledSub.getSingleton().removeObserver(this);
			CharacterAttackSub.GetInstance().removeObserver(this);
			CharacterBeAttackedSub.GetInstance().removeObserver(this);
		}
		
		
		/// <summary>
		/// When true, input goes back to the GAME layer once the walk ends.
		/// </summary>
		bool to_next_stage_isNeedRecoverInput;
		bool update_to_next_stage = false;
		float to_next_stage_timer = 0;

        Vector3 to_next_stage_speed = Vector3.zero;
		
	    /// <summary>
	    /// Clears focus targets and turns off the shadow collider for the walk, then places the
	    /// hero at the last activated stage way, or the entry when none is active, with a small
	    /// random offset. The hero walks away from that side: coming from LEFT it faces right and
	    /// moves at 3 units per second for 0.8 seconds.
	    /// </summary>
	    public void toNextStage()
        {
			EndTalking();
			if(GetComponent<Hero>() != null)
			{
				Hero _hero = (Hero)this;
				_hero.FocusSceneItem = null;
				_hero.FocusItemOnGround = null;
				_hero.FocusNpc = null;
				anim.animator.Play("idle" , 0);
				_hero.HideDialogMsgUI();
			}
            to_next_stage_isNeedRecoverInput = true;
            transform.Find("shadow").GetComponent<BoxCollider2D>().enabled = false;
            transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;

            if (null == ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay)
            {
				to_pos = ddSystem.stageCtrl.cur_stage.entry_way.transform.position;
				hero_come_from_dir = ddSystem.stageCtrl.cur_stage.entry_way.inputToMove;
            }
            else
            {
				to_pos = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
            	hero_come_from_dir = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.inputToMove;
            }
			
			if(hero_come_from_dir == DIR.LEFT)
            {
				to_next_stage_speed = new Vector3(3f, 0f, 0f);
                changeDir(1);
				
				to_pos.x += UnityEngine.Random.Range(-0.1f, FloatDefautTime);
				to_pos.y += UnityEngine.Random.Range(-0.3f, FloatDefautTime);

            }
            else if (hero_come_from_dir == DIR.UP)
            {
				to_next_stage_speed = new Vector3(0f , -2 , 0f);
				to_pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
				to_pos.y += UnityEngine.Random.Range(-0.1f, LastFlyEndInertia_time);
            }
            else if (hero_come_from_dir == DIR.DOWN)
            {
				to_next_stage_speed = new Vector3(0f , 2 , 0f);
				to_pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
				to_pos.y += UnityEngine.Random.Range(-0.1f, LastFlyEndInertia_time);
            }
            else if (hero_come_from_dir == DIR.RIGHT)
            {
				to_next_stage_speed = new Vector3(-3f , 0f , 0f);
                changeDir(-1);
				to_pos.x += UnityEngine.Random.Range(-0.3f, LastFlyEndInertia_time);
				to_pos.y += UnityEngine.Random.Range(-0.3f, FloatDefautTime);
            } 
			transform.position = to_pos;
			
            update_to_next_stage = true;
			to_next_stage_timer = 0.8f;
        }
		DIR hero_come_from_dir = DIR.NULL;
		/// <summary>
		/// Call after toNextStage, which sets the timer to 0.8 and would overwrite these values.
		/// </summary>
		public void setToNextStageParam( float to_next_stage_time , Vector3 to_next_stage_speed , bool isNeedRecoverInput)
		{
			this.to_next_stage_timer = to_next_stage_time;
			this.to_next_stage_speed = to_next_stage_speed;
			this.to_next_stage_isNeedRecoverInput = isNeedRecoverInput;
		}
		Vector3 to_pos ;
		
		public bool Update_To_Next_Stage
		{
			get { return update_to_next_stage; }
		}
		
		/// <summary>
		/// Moves localPosition by the walk speed each frame until the timer goes below zero.
		/// </summary>
		void UpdateToNextStage()
		{
			to_next_stage_timer -= Time.deltaTime;
			if(to_next_stage_timer < 0)
			{
				ToNextStageOver();
			}
			else
			{
				anim.move();
				
				Vector3 _pos = transform.localPosition;
				_pos += to_next_stage_speed * Time.deltaTime;
				
				transform.localPosition = _pos;
			}
			
		}
		
		/// <summary>
		/// Ends in idle or the death pose depending on HP, resets movement, clears focus and turns
		/// the shadow collider back on.
		/// </summary>
		protected virtual void ToNextStageOver()
		{
            update_to_next_stage = false;
            if (propertiesInspector.CurrentHp > 0)
            {
                anim.idle();
            }
            else
            {
                anim.die();
            }
            moveHandler.needResetDir = true;
            moveHandler.reset();

            if(GetComponent<Hero>() != null)
            {
                Hero _hero = (Hero)this;

                _hero.focusStageWay = null;
                if (_hero.FocusSceneItem != null)
                {
                    _hero.FocusSceneItem = null;
                }
                if (_hero.FocusItemOnGround != null)
                {
                    _hero.FocusItemOnGround = null;
                }
                if (_hero.FocusNpc != null)
                {
                    _hero.FocusNpc = null;
                }
            }
			
            if (IsOwner && to_next_stage_isNeedRecoverInput)
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            }
			
			
            m_shadowTransform.GetComponent<BoxCollider2D>().enabled = true;
		}

        /// <summary>
        /// Example: "3_0.2" starts three effect bursts at 0, 0.2 and 0.4 seconds; numbers are
        /// parsed with the invariant culture.
        /// </summary>
        [DoNotRename]
        void EventCreateFog(string fog_info)
        {
            //cp <times> <interval>
            var v0 = fog_info.Split('_');
            var times = float.Parse(v0[0], System.Globalization.CultureInfo.InvariantCulture);
            var interval = float.Parse(v0[1], System.Globalization.CultureInfo.InvariantCulture);
            for (var i = 0; i < times; i++)
            {
                StartCoroutine(DelayCreateFog(interval*i));
            }
        }

        /// <summary>
        /// Spawns running smoke and a small stone effect at the hero's position, with the stone
        /// parented to the current stage.
        /// </summary>
        private IEnumerator DelayCreateFog(float delay_time)
        {
            yield return new WaitForSeconds(delay_time);
            var smoke = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);
            smoke.transform.localPosition = transform.localPosition;
            var smallStone = ddSystem.effectsMgr.getEffectByName("smallStoneEffect");
            smallStone.transform.localPosition = transform.localPosition;
            smallStone.transform.parent = ddSystem.stageCtrl.cur_stage.transform;
            smallStone.GetComponent<SmallStoneEffect>().SetupStone(2f);
        }

        [DoNotRename]
	    void ResetPos(string isReset)
        {
          var a =  bool.Parse(isReset);
            m_shadowTransform.GetComponent<MoveCollideDetector>().ResetPos(a);
            
        }

        /**
         * 剑士痛点产生变形武器
         */
        [DoNotRename]
        void EvtWeaponTransformerTrigger()
        {
            if(photonView.isMine && IsAlive)
            {
                photonView.RPC("OnEventWeaponTransformerTrigger", PhotonTargets.All);
            }
        }
        [PunRPC]
        protected void OnEventWeaponTransformerTrigger()
        {
            var weaponMorph = Weapon.GetComponent<WeaponTransformer>();
            if (weaponMorph && IsAlive)
            {
                weaponMorph.TransformerTrigger();
                WeaponTransformerTrigger();
                rectifyPropertiesInspector();
            }
        }

        private void WeaponTransformerTrigger()
        {
            anim.animator.Play("idle", 0, 0f);
            anim.animator.Update(Time.deltaTime);
            replaceWeaponSprite();
            getActionInfoForWeapon();
            replaceWeaponSpClip();
        }

		//枪NB II
		public void RecordGunPowder(Skill_GunPowder powder)
        {
            if (gunPowders.Contains(powder))
            {
                return;
            }
            if (gunPowders.Count >= maxGunPowderCount)
            {
                while (gunPowders.Count >= maxGunPowderCount - 1)
                {
                    Skill_GunPowder p = gunPowders.Dequeue();
                    if (p != null)
                        p.Disappear();
                }

            }
            gunPowders.Enqueue(powder);
        }
    }
}
