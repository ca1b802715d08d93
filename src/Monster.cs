/*
 * Drives an enemy creature over the network. Start reads MonsterData and calls init, which scales
 * HP and attack by difficulty, round and hero count, while born tags the damage box and a delayed
 * coroutine reparents the object into the stage's monster or hero layer. Hits flow through
 * HardValueHandle, FellDown and the Lie or DieDelay coroutines until MonsterDie, which latches
 * isHadDead, tells other clients through RpcMonsterDie and ends in die, where kill statistics,
 * drops, souls, unlocks and achievements are recorded. Attack and effect methods act only on the
 * owner and broadcast a Photon RPC, so every client, owner included, applies the same result.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Solvenex{
	/// <summary>
	/// This Class is for Monster which is different from Hero,and We could use AI to control them"
	/// </summary>
	public class Monster : Creature , Observer {
		protected MonsterAnim anim;
		/// <summary>
		/// Drop and kill record handed to EnemyKilledSub in die; init fills its drop chances and
		/// name, die fills position and attacker.
		/// </summary>
		private MonsterValue mv;
		/// <summary>
		/// Per-action damage settings; starts empty, is replaced by MonsterData's list in init, and
		/// grows when GetActionDataByAction is asked for an unknown action.
		/// </summary>
		private List<MonsterData.ActionData> m_attackData;
		/// <summary>
		/// Set true only at the end of init, once HP, attack and the properties inspector hold
		/// their scaled values.
		/// </summary>
		private bool isInitData = false;
		[NonSerialized]
		public bool isSetToMonsterLayer = true;
		public bool m_isEffectByDebuff = true;
		/// <summary>
		/// The boss flag changes many paths: stronger difficulty scaling, wider soul scatter,
		/// shorter knockback, death through BossAI, and Update skipping the dead-body check.
		/// </summary>
		public bool m_isBoss = false;
		public bool m_isCanKonckBack = false;
		public bool m_isCanFellDown = true;
        /// <summary>
        /// When false, die skips EnemyKilledSub, so no drop event is raised for this monster.
        /// </summary>
        public bool m_isDropThings = true;
        /// <summary>
        /// Small souls spawned by SoulDrop, each gated by m_dropSoulProb; m_dropBigSoulNum below
        /// spawns big souls with no roll.
        /// </summary>
        public int m_dropSoulNum;
        public int m_dropBigSoulNum;
        public bool m_isFlyingCreature = false;
        /// <summary>
        /// Latch so SoulDrop spawns souls at most once per instance.
        /// </summary>
        private bool isDropSoul = false;
        /// <summary>
        /// Latch for ItemUnLock and ItemUnLockWithOutAnim; once true, both return immediately.
        /// </summary>
        private bool isUnLockItem = false;
        /// <summary>
        /// Percent chance per small soul, compared with an integer roll of 0 to 99; init multiplies
        /// it by 1.1, so the default 100 becomes 110 and every small soul drops.
        /// </summary>
        public float m_dropSoulProb = 100f;
        /// <summary>
        /// Set once Update has moved a long-dead body away, so that move happens only once.
        /// </summary>
        private bool isDie;
        private const float backDisHardValue = 2f;
        /// <summary>
        /// Fly distance passed to HardValueHandle when a flying entity hits this monster.
        /// </summary>
        private float beAttackedOtherMonsterFlyDis = 0.4f;

		/// <summary>
		/// Sets team and creature type at construction, before Awake and Start, so the monster
		/// counts as an enemy from the start.
		/// </summary>
		public Monster() {
			mv = new MonsterValue ();
			m_creatureType = CreatureType.Enemy;
			m_teamType = TeamType.Enemy;
			m_attackData = new List<MonsterData.ActionData> ();
		}

		public bool IsInitData {
			get {
				return isInitData;
			}
		}

		/// <summary>
		/// That is Remote Procedure Call , Client1(Owner) will tell Client2 by this.
		/// In s single game, owner is --- yourself ; In a multiple game, owner is who creates the monster.
		/// regarding debuff is made because, when you keep debuff points constant, even if the game main body moved, the points will also move. 因为如果你保持一直点存在，即使游戏主体移动了，点也会随着一起移动。
		/// </summary>
		/// <param name="debuff_type">Debuff type.</param>
		/// <param name="damage">Damage.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="interval">Interval.</param>
		[PunRPC]
		protected void RpcOtherGetDebuff(Debuff.DebuffType debuff_type, int damage, float duration, float interval) {
			// The owner has already applied the debuff locally; only remote copies apply it here,
			// with no source object.
			if (IsOwner) {
				return;
			}
			GetDebuff (debuff_type, damage, duration, interval, null);
		}

		/// <summary>
		/// Runs on the owner at a remote client's request: if the owner's body has no child named
		/// after this debuff, the sender is told to end its own copy, keeping the two clients'
		/// debuff states in step.
		/// </summary>
		[PunRPC]
		protected void RpcCheckOwnerIsHadDebuff(Debuff.DebuffType debuff_type, PhotonMessageInfo info){
			if (!IsOwner) {
				return;
			}
			string debuffName = ddSystem.debuffMgr.GetDebuffName(debuff_type);
			if(NoumenonTransform.Find (debuffName) == null) {
				photonView.RPC ("OnwerWithoutDebuffAndDestroySlef", info.sender, debuff_type);
			}
		}

		/// <summary>
		/// Runs on the client that asked; ends its local debuff object if that object still exists.
		/// </summary>
		[PunRPC]
		protected void OnwerWithoutDebuffAndDestroySlef(Debuff.DebuffType debuff_type) {
			string debuffName = ddSystem.debuffMgr.GetDebuffName (debuff_type);
			if(NoumenonTransform.Find (debuffName) != null) {
				Transform trans = NoumenonTransform.Find (debuffName);
				trans.GetComponent<Debuff> ().debuffOver ();
			}
		}

		/// <summary>
		/// Tags the damage box with this monster's team so its hits resolve as coming from that
		/// team, then starts the delayed reparenting.
		/// </summary>
		public override void born() {
			base.born ();
			if (null != damageObject) {
				DamageInfo inof = damageObject.GetComponent<DamageInfo> ();
				inof.attacker_team_type = MyTeamType;
			}
            StartCoroutine(toMonsterLayerDelay());
            Extra_DamageObject extraDamageObject = GetComponent<Extra_DamageObject>();
            if (null != extraDamageObject) {
                // The extra damage object travels the same distance as the monster's attack reach.
                extraDamageObject.fly_Dist = AttackDis;
            }
        }

        /// <summary>
        /// 让场景处理完怪物需要处理的效果后，再将怪物移动到怪物层中
        /// </summary>
        /// <returns></returns>
		private IEnumerator toMonsterLayerDelay(){
			// Waiting one frame and then half a second lets the stage finish its own setup for the
			// new monster before it is moved.
			yield return new WaitForEndOfFrame();
            //延长时间，让场景处理他相关的数据
            yield return new WaitForSeconds(0.5f);
            // Monsters without the summon AI go to the monster layer; summoned ones, and any
            // monster with isSetToMonsterLayer false, go to the hero layer.
            if (GetComponent<AI_CharacterSummon_Monster>() == null&&isSetToMonsterLayer == true){
                var possibleObj = ddSystem.stageCtrl.cur_stage.GetComponentInChildren<PossibleChoiceObject>();
                while (possibleObj != null&&!possibleObj.IsComplete)//当怪物层有怪物出身动画时，不移动层级怪物出生动画播放完毕，位置不会重排
                {
                    yield return new WaitForEndOfFrame();
                }
                transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
			}else{
				//召唤的怪物
				transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
			}
		}

		/// <summary>
		/// Reached once per death through MonsterDie. Records the killer and the killing action for
		/// the drop system, updates per-player statistics when a hero made the kill, raises drops,
		/// spawns souls outside PvP, unlocks items, records manual entries, disables the body
		/// collider and adds achievement progress.
		/// </summary>
		public override void die () {
			base.die ();
			anim.die ();
			mv.position = transform.position;
			// Filled before EnemyKilledSub reads mv, so the drop event carries where the monster
			// died and by which action.
			mv.attacker_action_name = last_beAttackedAction_name;
			if (lastAttacker != null) {
				mv.attaker_name = lastAttacker.name;
				Hero hero = lastAttacker.GetComponent<Hero>();
				if(hero != null){
					//造成击杀的是英雄
					if(isFlyingObj){
						//击杀是通过远程武器
                        StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).kill_monster_with_prop++;
					}
					if(m_isBoss){
						//击杀Boss返回
                        StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).kill_boss_num++;
					}else{
        				//计算击杀怪物数量
                        StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).kill_monster_num++;
						// Non-boss monsters killed by a hero need a MonsterData component here,
						// since its Name is read directly.
						MonsterData data = GetComponent<MonsterData>();
                        StatisticsData.Instance.AddDefeatMonster(data.Name);
					}
				}
			} else {
				// With no attacker recorded, the drop record gets an empty attacker name.
				mv.attaker_name = string.Empty;
			}
			if(m_isDropThings) {
				EnemyKilledSub.getSingleton().monsterKilled (mv);
			}
			// Souls spawn only when a PvP manager exists and PvP mode is off.
			if (null != ddSystem.pvpMgr) {
				if(!ddSystem.pvpMgr.getIsPVPMode) {
					SoulDrop ();
				}
			}
			ItemUnLock ();
			if (m_isBoss){
			}else{
				//怪物图鉴数据
				MonsterData manualData = GetComponent<MonsterData>();
                if(manualData != null && !string.IsNullOrEmpty(manualData.Manual_Name)) {
                    ddSystem.manualDataMgr.AddKilledMonster(manualData.Manual_Name);
				}
			}
			// Disabling the body collider stops further hits and contacts on the corpse.
			if (m_NoumenonTransform != null) {
				BoxCollider2D col = m_NoumenonTransform.GetComponent<BoxCollider2D> ();
				if (col != null) {
					col.enabled = false;
					col.isTrigger = false;
				}
			}
			// Every kill adds one to these two achievements, whoever the killer was.
			ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Purification_of_Evil, 1);
			ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Embodiment_of_Justice, 1);

			// 根据在场英雄使用武器类型的不同，设定成就
			for (int i = 0; i < ddSystem.heros.Count; ++i) {
				Hero hero = ddSystem.heros [i];
				if (hero.Weapon != null) {
					switch (hero.Weapon.category) {
						case Equipment.EquipCategory.TWO_HANDED_MELEE:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Warrior, 1);
                            break;
						case Equipment.EquipCategory.SINGLE_HANDED_MELEE:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Guardian, 1);
							break;
						case Equipment.EquipCategory.SPEAR:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Lancer, 1);
							break;
						case Equipment.EquipCategory.GUN:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Rifleman, 1);
							break;
						case Equipment.EquipCategory.STAFF:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Magician, 1);
							break;
						case Equipment.EquipCategory.Dual_Sword:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Assassin, 1);
							break;
						case Equipment.EquipCategory.Bow:
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Ranger, 1);
							break;
						default:
							break;
					}
				}
			}
		}
        /// <summary>
        /// 随着玩家科技提高降低掉落的灵魂数量
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private int GetDiscountDropSoulNum(int num)
        {
            // Returns the count unchanged, so both soul loops use the configured numbers as they
            // are.
            return num;
        }
        /// <summary>
        /// Guarded by isDropSoul so a second call spawns nothing; only the owner spawns souls.
        /// </summary>
        public void SoulDrop()
        {
            if (isDropSoul) return;
            isDropSoul = true;
            //-------------掉落灵魂-------------->>         
            int soul_num = GetDiscountDropSoulNum(m_dropSoulNum);
            // Each small soul rolls separately, so with 5 souls and m_dropSoulProb at 60 about
            // three drop on average.
            if (IsOwner&&soul_num!=0)
            {
                for (int i = 0; i < soul_num; i++)
                {
                    // Random.Range with ints excludes the upper bound, so the roll is 0 to 99 and
                    // a probability of 100 or more always passes.
                    int probability = UnityEngine.Random.Range(0, 100);
                    if (probability < m_dropSoulProb)
                    {
                        Soul substanceSoul = ddSystem.soulMgr.GetSoul();
                        substanceSoul.transform.position = transform.position;
                        substanceSoul.gameObject.SetActive(true);
                        DropEntity dropComponent = substanceSoul.GetComponent<DropEntity>();
                        // Normal monsters scatter souls up to 3 units sideways and 2 vertically;
                        // bosses get twice the sideways range, 1.5 times the height and a jittered
                        // start point.
                        float dropMarginDis = UnityEngine.Random.Range(-3f, 3f);
                        float dropMarginHeight = UnityEngine.Random.Range(-2f, 2f);
                        if (m_isBoss)
                        {
                            dropMarginDis = UnityEngine.Random.Range(-6f, 6f);
                            dropMarginHeight = UnityEngine.Random.Range(-3f, 3f);
                            Vector3 pos = substanceSoul.transform.position;
                            pos.x += UnityEngine.Random.Range(-1f, 1f);
                            pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                            substanceSoul.transform.position = pos;
                        }
                        // Drop takes the offsets and the start position, so the position must be
                        // set before this call.
                        dropComponent.Drop(dropMarginDis, dropMarginHeight, substanceSoul.transform.position);
                    }
                }
            }//<<-----------------------end
            // Big souls reuse the same counter and skip the probability roll, so every configured
            // big soul drops.
            soul_num = GetDiscountDropSoulNum(m_dropBigSoulNum);
            if (IsOwner&&soul_num!=0)
            {
                for (int i = 0; i < soul_num; i++)
                {
                    Soul substanceSoul = ddSystem.soulMgr.GetBigSoul();
                    substanceSoul.transform.position = transform.position;
                    substanceSoul.gameObject.SetActive(true);
                    DropEntity dropComponent = substanceSoul.GetComponent<DropEntity>();
                    float dropMarginDis = UnityEngine.Random.Range(-3f, 3f);
                    float dropMarginHeight = UnityEngine.Random.Range(-2f, 2f);
                    if (m_isBoss)
                    {
                        dropMarginDis = UnityEngine.Random.Range(-6f, 6f);
                        dropMarginHeight = UnityEngine.Random.Range(-3f, 3f);
                        Vector3 pos = substanceSoul.transform.position;
                        pos.x += UnityEngine.Random.Range(-1f, 1f);
                        pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                        substanceSoul.transform.position = pos;
                    }
                    dropComponent.Drop(dropMarginDis, dropMarginHeight, substanceSoul.transform.position);
                }
            }
        }
        /// <summary>
        /// Unlocks the monster's props and equipment on a kill. If the monster entity is not yet
        /// recorded as unlocked, it is recorded, the lists are unlocked and the popup is scheduled;
        /// if it already is, the lists are unlocked again with no popup.
        /// </summary>
        public void ItemUnLock()
        {
            if (m_isBoss && isReturnUnlock) return;//Boss须播放完动画后展示解锁蓝图
            if (isUnLockItem) return;
            if (GameSettingMgr.singleton.isGameOver) return;//游戏结束时不相应道具解锁，以免影响游戏当前状况
            if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0)
            {
                //Boss解锁分为Boss物件与Boss本体两种
                if (m_isBoss && !name.Equals("Goblin_Fortress_ChineseNewYear") && name.Contains("Goblin"))
                {
                    isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockContainsEntity("Goblin");
                }
                else
                {
                    isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockEntity(monsterData.Name);
                }

                //已经解锁怪物
                if (isUnLockItem)
                {
                    // This repeats the outer check and always holds here.
                    if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0)
                    {
                        ddSystem.propsMgr.UnLockProps(unLockPropsList);
                        ddSystem.equipMgr.UnLockEquipAndSave(unLockEquipList);
                    }
                    return;
                }
                else   //没有解锁怪物
                {
                    //解锁物品
                    isUnLockItem = true;
                    // The entity is recorded first, so the next kill of this monster takes the
                    // already-unlocked branch and shows no popup.
                    ddSystem.gameDataMgr.UnLockEntity(monsterData.Name);
                    ddSystem.propsMgr.UnLockProps(unLockPropsList);
                    ddSystem.equipMgr.UnLockEquipAndSave(unLockEquipList);
                    // DelayShowAnim waits one second before showing the unlock popup.
                    StartCoroutine(DelayShowAnim());
                }
              
            }
        }

        /// <summary>
        /// Same unlock as ItemUnLock, but without the boss delay check, the fortress exception or
        /// the popup; it keys on the transform name instead of MonsterData.Name.
        /// </summary>
        public void ItemUnLockWithOutAnim() {
            if (isUnLockItem) return;
            if (GameSettingMgr.singleton.isGameOver) return;//游戏结束时不相应道具解锁，以免影响游戏当前状况
            if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0) {
                if (m_isBoss && name.Contains("Goblin")) {
                    isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockContainsEntity ("Goblin");
                } else {
                    isUnLockItem = ddSystem.gameDataMgr.GetIsHadUnLockEntity (transform.name);
                }
                if (isUnLockItem)  {
                    if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0)
                    {
                        ddSystem.propsMgr.UnLockProps(unLockPropsList);
                        ddSystem.equipMgr.UnLockEquipAndSave(unLockEquipList);
                    }
                    return;
                }
                else  {
                    isUnLockItem = true;
                    ddSystem.gameDataMgr.UnLockEntity (transform.name);
                    ddSystem.propsMgr.UnLockProps(unLockPropsList);
                    ddSystem.equipMgr.UnLockEquipAndSave(unLockEquipList);
                }
            }
        }

        public GameObject unLockAnimPrefab;
        /// <summary>
        /// Items this monster unlocks; both lists must be non-null for the unlock methods, which
        /// read their Count directly.
        /// </summary>
        public List<Equipment> unLockEquipList;
		public List<Props> unLockPropsList;
        IEnumerator DelayShowAnim()
        {
			yield return new WaitForSeconds(1f);
			if (unLockPropsList.Count > 0 || unLockEquipList.Count > 0) {
				// The popup prefab is loaded from the Resources folder by name each time.
				GameObject animPrefab = (GameObject)Resources.Load ("UnlockAnim");
				GameObject ins = GameObject.Instantiate (animPrefab) as GameObject;
				Vector3 previous_pos = DDSystem.MainCamera.transform.localPosition;
				// The popup is placed at the camera's local position pushed 10 units along z.
				previous_pos.z += 10f;
				ins.transform.localPosition = previous_pos;
				ins.GetComponent<UnLockItemEvent> ().Show (unLockPropsList, unLockEquipList);
				ins.GetComponent<Animator> ().Play ("unlock");
			}
        }

        /// <summary>
        /// Called from Start. Copies drop settings and movement from MonsterData, then builds HP
        /// and attack in order: difficulty factors, regular-monster and attack cuts, daily task
        /// boost, Nightmare boost, Easy cut and round scaling. Finally it copies the result into
        /// the properties inspector and the damage box.
        /// </summary>
        public void init(MonsterData data){
            mv.equipDropProp = data.Equip_Drop;
            mv.potionDropProp = data.potionDropProp;
            mv.coinDropNum = data.coinDropNum;
            mv.coinDropProp = data.coinDropProp;
            mv.supplyDropProp = data.supplyDropProp;
            mv.commonPropsDropProp = data.commonPropsDropProp;
            mv.name = data.name;
			// MonsterData stores speed and reach in hundredths: a Speed of 250 gives a MoveSpeed
			// of 2.5.
			MoveSpeed = data.Speed/100f;
			AttackDis = data.Attack_Dis/100f;
			m_attackData = data.Attack_Data;
            // attackTimePro ends up scaling HP and speedPro scaling attack, as the assignments
            // further down show.
            float attackTimePro = 1f;
            float speedPro = 1f;
            // Bosses gain more per difficulty level: at difficulty 2 a boss has an HP factor of
            // 1.5, against 1.4 for other monsters.
            if (m_isBoss)
            {
                if (DDSystem.GameDifficulty >= 2)
                {
                    attackTimePro += 0.5f;
                    speedPro += 0.2f;
                }
                if (DDSystem.GameDifficulty >= 3)
                {
                    attackTimePro += 0.4f;
                    speedPro += LastFlyEndInertia_time;
                }
                if (DDSystem.GameDifficulty >= 4)
                {
                    attackTimePro += FloatDefautTime;
                    speedPro += LastFlyEndInertia_time;
                }
                // With hard value add-up on, boss stagger resistance grows with hero count: a base
                // of 10 with three heroes gives a factor of 2.3 and a result of 23.
                if (m_isHardValueAddUp)
                {
                    float hardValuePro = 1f;
                    if (ddSystem.heros.Count >= 2) hardValuePro += 0.8f;
                    if (ddSystem.heros.Count >= 3) hardValuePro += 0.5f;
                    if (ddSystem.heros.Count >= 4) hardValuePro += FloatDefautTime;
                    m_beAttackedHardValueBase = (int)(m_beAttackedHardValueBase * hardValuePro);
                }
            }
            else
            {
                if (DDSystem.GameDifficulty >= 2)
                {
                    attackTimePro += 0.4f;
                    speedPro += 0.2f;
                }
                if (DDSystem.GameDifficulty >= 3)
                {
                    attackTimePro += FloatDefautTime;
                    speedPro += LastFlyEndInertia_time;
                }
                if(DDSystem.GameDifficulty >= 4)
                {
                    attackTimePro += 0.2f;
                    speedPro += LastFlyEndInertia_time;
                }
			}
            // Each init call multiplies the chance by 1.1 again.
            m_dropSoulProb *= 1.1f;
            if (!m_isBoss)
            {
                // Regular monsters lose 20 percent of their HP factor and all monsters lose 10
                // percent of attack: at difficulty 2 a regular monster ends with 1.4 × 0.8 = 1.12
                // for HP and 1.2 × 0.9 = 1.08 for attack, while a boss keeps 1.5 for HP.
                attackTimePro *= 0.8f;
            }
            speedPro *= 0.9f;
			// 完成每日任务传家宝后加强敌人
			if (DailyTaskMgr.Instance.CheckDailyTask (DailyTaskMgr.DailyTaskType.FamilyTreasure)) {
				attackTimePro *= 1.2f;
				speedPro *= 1.2f;
			}
            // Integer casts truncate: hp 100 with a factor of 1.12 gives 112, and hp 95 gives 106.
            basicAttribute.HP = (int)(data.hp * attackTimePro);
            basicAttribute.Attack = (int)(data.attack * speedPro);
            basicAttribute.Defence = data.defence;
            // Nightmare multiplies the already scaled values; monsters whose name contains
            // "Beettarius" get only 1.2 times attack and keep their HP and speed.
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                if (!transform.name.Contains("Beettarius"))
                {
                    if (m_isBoss)
                    {
                        basicAttribute.HP = (int)(basicAttribute.HP * 1.75f);
                    }
                    else
                    { 
                        basicAttribute.HP = (int)(basicAttribute.HP * 1.35f);
                    }
                    basicAttribute.Attack = (int)(basicAttribute.Attack * 1.6f);
                    MoveSpeed = MoveSpeed * 1.2f;
                }
                else
                {
                    basicAttribute.HP = (int)(basicAttribute.HP * 1f);
                    basicAttribute.Attack = (int)(basicAttribute.Attack * 1.2f);
                }
            }
			// Easy mode then cuts both values to 80 percent.
			SetEasyDifficultyValue ();
			// 2017-4-7 添加关卡越到后面，怪物越强的Buff 
				int gameRound = ddSystem.gameDataMgr.GetGameRound();
				// Early rounds trim HP: round 1 uses 0.85 and round 3 uses 0.85 + 0.15 × 2/5 =
				// 0.91. From round 6 on, attack gains instead: 2 at round 7, at most 5 from round
				// 10.
				if (gameRound <= 5) {
					float previous_hpRate = 0.85f + 0.15f * ((gameRound-1) /5f);// 1-5关卡，生命上升基数  增加0.12
					basicAttribute.HP = (int)(basicAttribute.HP * previous_hpRate);
				} else {
					int previous_AttackAdd = 0;
					if (gameRound < 10) {
						previous_AttackAdd = gameRound - 5;
					} else {
						previous_AttackAdd = 5;
					}
					basicAttribute.Attack = basicAttribute.Attack + previous_AttackAdd;// 5-10关卡  怪物攻击上升基数增加5
				}
				// Every round also adds flat HP, twice the round number capped at 20: round 3 adds
				// 6 and round 12 adds 20.
				int previous_lifeAdd = 0;
				if(gameRound < 10) {
					previous_lifeAdd = gameRound * 2;
				} else {
					previous_lifeAdd = 20;
				}
				basicAttribute.HP = basicAttribute.HP + previous_lifeAdd;
			
            init_HotFix();
            // Copies the final values into the properties inspector, which RpcDoAttack and the
            // damage box read from.
            initPropertiesInspector();
            isInitData = true;
            //根据Monster's attack property init DamageObject
            if (null != damageObject)
            {
                DamageInfo info = damageObject.GetComponent<DamageInfo>();
                if (null != info)
                {
                    // Default action and raw attack stay here until RpcDoAttack overwrites them
                    // with the action's data.
                    info.action_name = "attack0";
                    info.damage = propertiesInspector.attack;
                }
            }

            // With more than one hero, the current stagger and fall thresholds are doubled,
            // separately from the boss scaling of the base value above.
            if (ddSystem.heros.Count > 1 && m_isHardValueAddUp)
            {
                m_beAttackedHardValue *= 2;
                m_FellDownHardValue *= 2;
            }
        }

		//简单模式
		private void SetEasyDifficultyValue ()
		{
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Easy) {
				basicAttribute.HP = (int)(basicAttribute.HP * 0.8f);
				basicAttribute.Attack = (int)(basicAttribute.Attack*0.8f );
			}
		}

        private void init_HotFix () {
        }

        /// <summary>
        /// Starts the monster at full health with the scaled stats; init must set basicAttribute
        /// before this runs.
        /// </summary>
        protected override void initPropertiesInspector()
        {
            base.initPropertiesInspector();
            propertiesInspector.maxHp = basicAttribute.HP;
            propertiesInspector.CurrentHp = basicAttribute.HP;
            propertiesInspector.attack = basicAttribute.Attack;
            propertiesInspector.defence = basicAttribute.Defence;
        }

        /// <summary>
        /// Wraps the inherited network state in MonsterStatePun, which RpcDoAttack later casts back
        /// to.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            anim = GetComponent<MonsterAnim>();
            entity_state = new MonsterStatePun(entity_state);
        }

        private MonsterData _monsterData;
        public MonsterData monsterData
        {
            get { return _monsterData; }
        }

        /// <summary>
        /// MonsterData is read here, after Awake, so init and the scaled stats exist only from the
        /// first Start on.
        /// </summary>
        protected override void Start(){
            base.Start();
            _monsterData = GetComponent<MonsterData>();
            init(monsterData);
            
        }

		/// <summary>
		/// Once a second, sizes the buffer of past network positions from the server ping and pads
		/// the queue with copies of the current state when it is short.
		/// </summary>
		IEnumerator GetPingTimer()
		{
			while (true)
			{
				int ping = ddSystem.GetServerPing();
				int last_size = m_OldNetworkPositions_size;

				//调整记录个数
				if (ping <= 50) m_OldNetworkPositions_size = 1;
				else if (ping <= 100) m_OldNetworkPositions_size = 2;
				else if (ping <= 150) m_OldNetworkPositions_size = 3;
				else if (ping <= 200) m_OldNetworkPositions_size = 4;
				else if (ping <= 250) m_OldNetworkPositions_size = 6;
				else if (ping <= hardValueFrameLimit) m_OldNetworkPositions_size = 7;
				else if (ping <= 400) m_OldNetworkPositions_size = 9;
				else if (ping <= 500) m_OldNetworkPositions_size = 10;
				else m_OldNetworkPositions_size = 12;
				// Large jumps are halved: going from 1 to 7 entries gives (1 + 7) / 2 = 4, which
				// smooths sudden ping spikes.
				if (Mathf.Abs(last_size - m_OldNetworkPositions_size) >= 3)
					m_OldNetworkPositions_size = (last_size + m_OldNetworkPositions_size) / 2;

				//补充缺少的
				if (m_OldNetworkPositions.Count < m_OldNetworkPositions_size)
				{
					int add_count = m_OldNetworkPositions_size - m_OldNetworkPositions.Count;
					for (int i = 0; i < add_count; ++i)
					{
						EstimateSpeedData tmp_data = new EstimateSpeedData(entity_state.ent_pos
							, entity_state.time
							, entity_state.ent_speed);
						m_OldNetworkPositions.Enqueue(tmp_data);
					}
				}

				yield return new WaitForSeconds(1f);
			}
		}

		public override int SelfPing { get { return ddSystem.GetServerPing(); } }

        /// <summary>
        /// A dead monster that is neither knocked down nor playing its die animation for more than
        /// three seconds is unparented and moved 100 units along x, once. Bosses and monsters
        /// waiting for destruction skip this check.
        /// </summary>
        protected override void Update(){
            base.Update();
            if (isWatingDestroySelf || m_isBoss) return;
            //播长眠动画
            if(anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.beKnockedDown") 
                &&anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.die")
                && !IsAlive)
            {
                if(!isDie)
                {
                    idle_dead_time += Time.deltaTime;
                    if (idle_dead_time > 3f)
                    {
                        isDie = true;
                        transform.parent = null;
                        Vector3 previous_pos = transform.localPosition;
                        previous_pos.x += 100f;
                        transform.localPosition = previous_pos;
                    }
                }
            }
            else
            {
                // Clamping the -1 start value to 0 means the timer counts a full three seconds
                // after a live or falling frame; a monster dead from its first frame needs four.
                if (idle_dead_time < 0)
                    idle_dead_time = 0;
            }
        }

		/// <summary>
		/// While true, ItemUnLock returns at once for bosses.
		/// </summary>
		private bool isReturnUnlock = true;
		/// <summary>
		/// Starts at -1; Update raises it to 0 on the first frame the monster is alive or in a
		/// knockdown or die state.
		/// </summary>
		private float idle_dead_time = -1;//误判标志
        public void onNotify(ObEvent obEvent)
        {
        }

        public override void EndTalking()
        {
            base.EndTalking();
            // Uses LastFlyEndInertia_time as the cross-fade duration back to idle.
            anim.animator.CrossFade("idle", LastFlyEndInertia_time);
        }

        public void ClearSelfFromSub()
        {
        }

        public bool IsUsingSkill()
        {
          return false;
        }

        /// <summary>
        /// Set by SetMonsterAnimal and cleared by AnimalOver; ShowTransform returns its transform
        /// while IsAnimal is true.
        /// </summary>
        private MonsterAnimal _monsterAnimal = null;
        /// <summary>
        /// Latch shared by MonsterDie, RpcMonsterDie and HardValueHandle, so the death path runs
        /// once per client.
        /// </summary>
        [NonSerialized]
        public bool isHadDead = false;

        public bool IsAnimal { get; protected set; }
        public void SetMonsterAnimal(MonsterAnimal animal)
        {
            _monsterAnimal = animal;
            IsAnimal = true;
        }
        public void AnimalOver()
        {
            IsAnimal = false;
            _monsterAnimal = null;
        }

        /// <summary>
        /// IsAnimal is true only while _monsterAnimal is set; the two methods above change them
        /// together.
        /// </summary>
        public Transform ShowTransform
        {
            get
            {
                if(IsAnimal)
                {
                    return _monsterAnimal.transform;
                }
                else
                {
                    return transform;
                }
            }
        }

        /// <summary>
        /// Bosses and animal forms always sync position; other monsters stop syncing while in the
        /// knockdown animation without a fall, or while idle.
        /// </summary>
        public override bool IsCanSyncPos()
        { 
            if(m_isBoss)
                return true;
            if(IsAnimal)
                return true;
            if(!IsFellDown&&anim.isBeKnockedDown())
                return false;
            if(anim.IsIdle())
                return false;
            else
                return true;
        }
        public override void ToMoveAnim()
        {
            anim.SyncToMove();
        }
        public override void ToIdleAnim()
        {
            anim.SyncToIdle();
        }
        public override bool IsInIdle()
        {
            return anim.IsIdle();
        }
        /// <summary>
        /// Applies a hit's stagger. A living monster accumulates hard value and, once it falls,
        /// tells all clients to start the fall. A dead one finishes dying if it is already down,
        /// falls as a corpse, or dies at once when it cannot fall.
        /// </summary>
        public override void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage = 10, float fellDownHeight = 0.8f)
        {
            if (isHadDead) return;
            m_isBeAttacked = false;
            if (IsAlive)
            {
                // Hard value is ignored between FellDown, which turns it off, and Lie, which turns
                // it back on.
                if (!m_isCalculHardValue) return;
                if (hardValue > 0&& m_isCalculHardValue)
                {
                    base.HardValueHandle(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
                    HardValueCalculate(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
                    if (m_isFellDown)
                        photonView.RPC("RpcMonsterFellDown", PhotonTargets.All, fellDownDir, fellDownDis, hardValue, fellDownHeight);
                }
                else
                {
                    // A hit with no hard value on a monster that is not down calls ToJumping
                    // instead.
                    if (!m_isFellDown)
                    {
                        ToJumping();
                    }
                }
            }
            else
            {
                if(m_isCanFellDown)
                {
                    if (anim.isBeKnockedDown())
                    {
                        MonsterDie();
                        return;
                    }
                    // Weak finishing hits push the corpse a mass-based distance: a mass_base of 2
                    // gives 0.8.
                    if (hardValue <= 1) fellDownDis = 0.4f * mass_base;
                    BreakableEntity breakableObj = GetComponent<BreakableEntity>();
                    // Monsters with a breakable component that can break are not knocked down
                    // here.
                    if (breakableObj == null || !breakableObj.m_isCanBreaken)
                    {
                        // FellDown runs locally and again through the RPC sent to all; its
                        // m_isFellDown check turns the second call into a refresh of fly height,
                        // distance and direction.
                        FellDown(fellDownDir, fellDownDis, hardValue);
                        photonView.RPC("RpcMonsterFellDown", PhotonTargets.All, fellDownDir, fellDownDis, hardValue, fellDownHeight);
                    }
                }
                else
                {
                    anim.SetIntParament("isDead", 2);
                    MonsterDie();
                }
            }
        }
        protected override bool IsBeAttackedOrFellDown()
        {
            return anim.isBeAttacked() || m_isFellDown;
        }
        /// <summary>
        /// Same corpse handling as the dead branch of HardValueHandle, but it passes fellDownHeight
        /// to the local FellDown.
        /// </summary>
        protected override void RpcBeAttackDie(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
            base.RpcBeAttackDie(fellDownDir, fellDownDis, hardValue,fellDownHeight);
            if (m_isCanFellDown)
            {
                if(anim.isBeKnockedDown())
                {
                    MonsterDie();
                    return;
                }
                if (hardValue <= 1) fellDownDis = 0.4f * mass_base;
                BreakableEntity breakableObj = GetComponent<BreakableEntity>();
                if (breakableObj == null || !breakableObj.m_isCanBreaken)
                {
                    FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
                    photonView.RPC("RpcMonsterFellDown", PhotonTargets.All, fellDownDir, fellDownDis, hardValue, fellDownHeight);
                }
            }
            else
            {
                anim.SetIntParament("isDead", 2);
                MonsterDie();
            }
        }
        /// <summary>
        /// Clears hit counts and pending hard values, then starts the knockdown once; later calls
        /// while still down only replace fly height, distance and direction, so the body keeps
        /// flying with the new hit. Monsters that cannot fall play the hit animation instead.
        /// </summary>
        protected override void FellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
            if (m_isCanFellDown)
            {
                beAttackedTimes = 0;
                frame_hardValuePair.Clear();
                if (!m_isFellDown) //关键逻辑：帧同步，一次怪物FellDown中只执行一次；否则再次执行重置状态，动画加载。
                {
                    base.FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
                    // Hard value stays off until Lie restores it after landing.
                    m_isCalculHardValue = false;
                    m_isFellDown = true;
                    isFlyEndInertia = false;
                    flyTimer = 0f;
                    touchWall = false;
                    anim.SetIntParament("isDead", 0);
                    anim.beKnockedDown();
                }
                else //当异常状态在进行中时，重置飞行时间和惯性等数据
                {
                    flyHeight = fellDownHeight;
                    m_flyDis = fellDownDis;
                    flyDir = fellDownDir;
                }
            }
            else
            {
                anim.SetIntParament("isDead", 1);
                anim.beAttackedA(beAttackedTimes);
            }
        }
        /// <summary>
        /// Receives the fall broadcast from HardValueHandle and RpcBeAttackDie on every client.
        /// </summary>
        [PunRPC]
        protected void RpcMonsterFellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight)
        {
            FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
        }
        protected override void LieOnGround()
        {
            base.LieOnGround();
            StartCoroutine(Lie());
        }
        protected override void DieOnGround()
        {
            base.DieOnGround();
            // Position sync is turned off before the corpse waits floatTime and dies.
            IsSyncPos = false;
            StartCoroutine(DieDelay());
        }
        /// <summary>
        /// After 0.7 seconds on the ground, a dead monster finishes dying, while a living one is
        /// lifted back to bodyHeight and can be staggered again.
        /// </summary>
        IEnumerator Lie()
        {
            yield return new WaitForSeconds(0.7f);
            anim.SetIntParament("isDead", IsAlive?1:2);
            if (!IsAlive)
            {
                MonsterDie();
            }
            else
            {
                Vector3 pos = m_NoumenonTransform.localPosition;
                pos.y = bodyHeight;
                m_NoumenonTransform.localPosition = pos;
                m_isCalculHardValue = true;
            }
        }
        IEnumerator DieDelay()
        {
            yield return new WaitForSeconds(floatTime);
            // Bosses skip the animator parameter; their death goes through BossAI in MonsterDie.
            if(!m_isBoss)
                anim.SetIntParament("isDead", IsAlive?1:2);
            MonsterDie();
        }
        protected override void BeAttackedByWall(int dir, Vector3 damage_pos)
        {
            base.BeAttackedByWall(dir, damage_pos);
            // Notifies components on this object and its children of the wall hit; receivers are
            // optional.
            gameObject.BroadcastMessage("CreatureBeAttacked", dir, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// 侦测无敌盾牌被怪物飞行碰撞时
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="damage_pos"></param>
        public void AttackedOther(int dir , Vector3 damage_pos)
        {
            // isAttackWall latches after the first hit, so repeated contacts deal no more damage
            // until it is cleared.
            if ( !IsAlive )
                return;
            if(!(bool) m_isCanBeAttacked)
                return;
            if (isAttackWall) return;
            isAttackWall = true;
            // Integer math: a percent of 50 and wall damage of 30 give 50 × 30 / 100 = 15.
            int attackTime = attackByWallDamgePercent * attackByWallDamge / 100; 
            DamageCalculate(attackTime, dir, false, damage_pos);
            gameObject.BroadcastMessage("CreatureBeAttacked", dir, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// 飞剑攻击
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="dir"></param>
        /// <param name="damage_pos"></param>
        public void BeAttackedByFlyingEntity(int damage,Vector3 dir, Vector3 damage_pos)
        {
            if (!IsAlive)
                return;
            if (!(bool)m_isCanBeAttacked)
                return;
            // Fallen monsters are not hit by flying entities.
            if (m_isFellDown)
                return;
            if (isAttackWall) return;
            isAttackWall = true;
            int attackTime =attackByWallDamgePercent* damage / 100;
            // Only the sign of dir.x is kept, and 0 counts as -1.
            int attackDir = dir.x > 0?1:-1;
            DamageCalculate(attackTime, attackDir, false, damage_pos);
            //击飞
            HardValueHandle(10, 0.7f, dir, beAttackedOtherMonsterFlyDis, attackTime);
            gameObject.BroadcastMessage("CreatureBeAttacked", attackDir, SendMessageOptions.DontRequireReceiver);
        }
        public override void BeAttacked()
        {
            base.BeAttacked();
            // Plays the hit animation indexed by the number of hits since the last fall, which
            // FellDown resets.
            anim.beAttackedA(beAttackedTimes);
        }
        public override bool IsInBeAttackedAnim()
        {
            return anim.IsBeAttacked();
        }
        /// <summary>
        /// Monsters that cannot be knocked back shake in place; bosses travel 70 percent of the
        /// distance, so 2 becomes 1.4.
        /// </summary>
        protected override void KnockBack(float backDis)
        {
            if (!m_isCanKonckBack)
            {
                ToShaking();
                return;
            }
            if (m_isBoss)
                backDis *= 0.7f;
            base.KnockBack(backDis);
        }
        /// <summary>
        /// 死亡信息 不统一化
        /// 1）解除绑定
        /// 2）设置物理系统
        /// </summary>
        void MonsterDie()
        {
            // isHadDead makes this run once; the RPC goes to the other clients only, because this
            // client carries on locally below.
            if (isHadDead) return;
            isHadDead = true;
            photonView.RPC("RpcMonsterDie", PhotonTargets.Others);
            // Bats and bosses use their own death routines; a boss without BossAI does nothing
            // more here.
            if (GetComponent<AI_Bat>() != null) GetComponent<AI_Bat>().bat_die();
            else if (m_isBoss)
            {
                if (GetComponent<BossAI>() != null) GetComponent<BossAI>().BossDie();
            }
            else
            {
                die();
            }
        }
        [PunRPC]
        protected void RpcMonsterDie()
        {
            // Same branch as MonsterDie without rebroadcasting, so the death spreads a single hop.
            if (isHadDead) return;
            isHadDead = true;
            if (GetComponent<AI_Bat>() != null) GetComponent<AI_Bat>().bat_die();
            else if (m_isBoss)
            {
                if (GetComponent<BossAI>() != null) GetComponent<BossAI>().BossDie();
            }
            else
            {
                die();
            }
        }
        /// <summary>
        /// Only the owner starts an attack; every client then fills its own damage box from the
        /// same action name.
        /// </summary>
        public void DoAttack(string action_name, bool isIgnoreProtect = false){
            if (IsOwner)
            {
                photonView.RPC("RpcDoAttack", PhotonTargets.All, action_name, isIgnoreProtect);
            }
        }

        /// <summary>
        /// 基本攻击方法
        /// 1）由动画事件触发，发起攻击，同时在伤害盒子上储存相关的属性信息
        /// </summary>
        /// <param name="action_name"></param>
		[PunRPC]
        public void RpcDoAttack(string action_name, bool isIgnoreProtect = false){
			if (null == damageObject) {
				return;
			}
            MonsterStatePun pun = (MonsterStatePun)entity_state;
            DamageInfo info = damageObject.GetComponent<DamageInfo>();
            info.action_name = action_name;
            MonsterData.ActionData attackData = GetActionDataByAction(action_name);
            // Damage is attack × action factor × attack_damage_factor, truncated: attack 20 with
            // factors 1.5 and 1.0 gives 30.
            info.damage = (int)(propertiesInspector.attack*attackData.damage_factor*attack_damage_factor);
            info.attacker_team_type = m_teamType;
            info.critical = propertiesInspector.critical;
            info.hard_value = attackData.hardValue;
            info.back_dis = attackData.back_dis;
            info.fell_dowm_dis = attackData.fell_down_dis;
            info.damage_width = attackData.damage_width;
            info.fell_down_height = attackData.fell_down_height;
            info.isEffectMoreThanOnce = attackData.isEffectMoreThanOnce;
            info.isForceAttack = false;
            info.isIgnoreProtect = isIgnoreProtect;
            // An empty attack_effect leaves the previous effect on the damage box.
            if(!attackData.attack_effect.Equals(string.Empty))
                info.attack_effect = attackData.attack_effect;
        }

        /// <summary>
        /// 根据拥有的伤害数据处理方法
        /// 1）由动作数据动作名称获得伤害数据，怪物不存在伤害数据则创建默认数据并加载进入动作数据组
        /// <param name="action_name"></param>
        /// <returns></returns>
        public MonsterData.ActionData GetActionDataByAction(string action_name){
			// Linear search by action name; on a miss a default entry is added, so later lookups
			// return that same object with its default values.
			for (int i = 0; i < m_attackData.Count; i++) {
				if (m_attackData[i].action.Equals(action_name)) {
					return m_attackData[i];
				}
			}
			MonsterData.ActionData data = new MonsterData.ActionData ();
			data.action = action_name;
			m_attackData.Add (data);
			return data;
		}

        /// <summary>
        /// GM工具通过怪物信息面板更替怪物伤害组
        /// <param name="datas"></param>
        public void SetActionDatas(List<MonsterData.ActionData> datas){
			// Replaces the list reference; entries that GetActionDataByAction adds later go into
			// the caller's list.
			m_attackData = datas;
		}

        /// <summary>
        /// monster快速路跑燃烧烟雾
        /// </summary>
        public void BornSmoke(Vector3 pos){
			if (!IsOwner) {
				return;
			}
			photonView.RPC ("RpcBornSmoke", PhotonTargets.All, pos);
		}
		[PunRPC]
		protected void RpcBornSmoke(Vector3 pos){
			if (ddSystem == null) {
				return;
			}
			// The effect is created at the monster's position and then moved to pos.
			GameObject effectName = ddSystem.effectsMgr.getEffectByName("runningEffect",transform.localPosition, 5);
			effectName.transform.localPosition = pos;
		}

		/// <summary>
		/// Borns the small stone.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="num">Number.</param>
		/// <param name="stone_speed">Stone speed.</param>
		public void BornSmallStone(Vector3 pos, int num, float stone_speed){
			if (!IsOwner) {
				return;
			}
			photonView.RPC ("RpcBornSmallStone", PhotonTargets.All, pos, num, stone_speed);
		}
		[PunRPC]
		protected void RpcBornSmallStone(Vector3 pos, int num, float stone_speed){
			// Each client spawns num stones locally with the same speed and parents them to the
			// stage's temporary layer.
			for (int i = 0; i < num; ++i) {
				GameObject stone = ddSystem.effectsMgr.getEffectByName ("smallStoneEffect");
                stone.GetComponent<SmallStoneEffect>().SetupStone(stone_speed);
				stone.transform.localPosition = pos;
				stone.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer.transform;
			}
		}

		/// <summary>
		/// Borns the summon effect.
		/// </summary>
		/// <param name="pos">Position.</param>
		public void BornSummonEffect(Vector3 pos){
			if (!IsOwner) {
				return;
			}
			photonView.RPC ("RpcBornSummonEffect", PhotonTargets.All, pos);
		}
		[PunRPC]
		protected void RpcBornSummonEffect(Vector3 pos){
			GameObject eff = ddSystem.effectsMgr.getEffectByName("summon_effect");
			eff.transform.position = pos;
		}

        /// <summary>
        /// 召唤爆炸特效
        /// </summary>
        /// <param name="explosion_name"></param>
        /// <param name="pos"></param>
        /// <param name="damage"></param>
        public void BornExplosion(string explosion_name, Vector3 pos, int damage = -1){
			if (!IsOwner) {
				return;
			}
			// -1 means use the damage already stored on this monster's damage box, so the value
			// sent is the owner's.
			if (damage == -1) {
				damage = damageObject.GetComponent<DamageInfo> ().damage;
			}
			photonView.RPC ("RpcBornExplosion", PhotonTargets.All, explosion_name, pos, damage);
		}
		[PunRPC]
		protected void RpcBornExplosion(string explosion_name, Vector3 pos, int damage){
			GameObject eff = ddSystem.effectsMgr.getEffectByName (explosion_name);
			eff.transform.position = pos;
			DamageInfo info = eff.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			DamageInfo myInfo = transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			info.damage = damage;
			// Copies this monster's damage box tag to the explosion, so both damage boxes carry
			// the same tag.
			info.tag = myInfo.tag;
		}

		public void BornEffect(string effectName, Vector3 position, int damage = 0, int dir = 0){
			if (!IsOwner) {
				return;
			}
			DDSystem.FuncRpcEffect func = new DDSystem.FuncRpcEffect(RpcBornEffect);
			// Arguments go in the order effect, position, dir, damage, matching RpcBornEffect,
			// which differs from BornEffect's own parameter order.
			ddSystem.CallRpcByViewID(PhotonTargets.All, func, photonView.viewID, effectName,position, dir, damage);
		}
		protected void RpcBornEffect(string effectName, Vector3 position, int dir, int damage){
			if (ddSystem == null) {
				return;
			}
			GameObject eff = ddSystem.effectsMgr.getEffectByName(effectName);
			eff.transform.position = position;
			int effectDir = 0;
			// A dir of 0 means face where the monster faces; the sign of the effect's x scale is
			// set from it and its size is kept.
			if (dir == 0) {
				effectDir = getDir ();
			} else {
				effectDir = dir;
			}
			eff.transform.SetLocalScaleX(effectDir * Mathf.Abs (eff.transform.localScale.x));
			// Damage is applied only when positive.
			if (damage > 0) {
				DamageInfo info = eff.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
				DamageInfo myInfo = transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
				if (info != null) {
					info.damage = damage;
					if (myInfo != null) {
						info.tag = myInfo.tag;
					}
				}
			}
		}

		/// <summary>
		/// Spawns a prefab held in a public field of one of this monster's components, picked by
		/// type name and field name, so each client instantiates the same prefab locally.
		/// </summary>
		public void BornCreature(string componentName, string prefabColumnName, Vector2 position, int damage = 0, int dir = 0){
			if (!IsOwner) {
				return;
			}
            DDSystem.FuncRpcCreature func = new DDSystem.FuncRpcCreature(RpcBornCreature);
			ddSystem.CallRpcByViewID(PhotonTargets.All, func, photonView.viewID,componentName, prefabColumnName, position, dir, damage);
		}
		protected void RpcBornCreature(string componentName, string prefabColumnName, Vector2 position, int dir, int damage){
			if (ddSystem == null) {
				return;
			}
			// A missing component or field ends the call quietly on that client.
			Component component = this.GetComponent (componentName);
			if (component == null) {
				return;
			}
			// GetField with no binding flags finds only public fields, so the prefab field must be
			// public.
			System.Reflection.FieldInfo field = component.GetType().GetField(prefabColumnName);
			if (field == null) {
				return;
			}
			GameObject go = (GameObject)field.GetValue(component);
			GameObject eff = (GameObject)GameObject.Instantiate(go);
			eff.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			eff.transform.position = position;
			int effectDir = 0;
			if (dir == 0) {
				effectDir = getDir ();
			} else {
				effectDir = dir;
			}
			eff.transform.SetLocalScaleX(effectDir * Mathf.Abs (eff.transform.localScale.x));
			DamageInfo info = eff.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			if (info != null) {
				info.damage = damage;
			}
			Animator animator = eff.GetComponent<Animator> ();
			// Prefabs with an activate state cross-fade into it over 0.25 seconds; others keep
			// their default state.
			if (animator.HasState (0, Animator.StringToHash ("Base Layer.activate"))) {
				animator.CrossFade ("activate", 0.25f);
			}
		}
	}
}
