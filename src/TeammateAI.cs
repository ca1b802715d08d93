using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Plays a teammate hero against the monsters. Only the master client thinks (StartAI). Each
	/// frame it keeps a target among the monsters (ResetTarget on a timer), measures the distances,
	/// runs the move routine in progress and lets Move choose the next one and Attack strike. While
	/// it has no target it keeps near the heroes. Movement goes through the teammate's move handler
	/// and only while its animation lets it walk.
	/// </summary>
	public class TeammateAI : Photon.MonoBehaviour
	{
		public enum AnimalType
		{
			Frog,
			Dog,
		}

		public enum MoveType
		{
			NONE,
			REST,
			BLOCK,
			TO_TARGET,
			RUN_TO_TARGET,
			AWAY_X,
			AWAY_Y,
			TO_POS,
		}

		protected Teammate teammate;
		protected HeroAnim anim;
		protected DDSystem ddSystem;
		protected Transform monster_layer;

		protected Transform attack_target;
		protected float dist_2_target;
		protected float diff_x;
		protected float diff_x_abs;
		protected float diff_y_abs;

		protected bool isInit;
		protected bool doAttack;
		protected bool doSkill;
		protected bool doSpAttack;
		protected float attack_rate = 1.5f;
		protected float skill_rate = 8f;
		protected float spAttack_rate = 6f;
		protected float doSpAttackPreparedTimer;
		protected float doSkillPrepared_Timer;
		/// <summary>
		/// Reach of the normal attack (x ahead, y band) and of the dash attack.
		/// </summary>
		protected Vector2 attack_size = new Vector2(1.5f, 0.5f);
		protected Vector2 dashAttack_size = new Vector2(2.5f, 0.5f);
		protected bool isMeelWeapon = true;
		/// <summary>
		/// How many blows of the combo the teammate strikes in a row.
		/// </summary>
		protected int max_comboTime = 2;
		/// <summary>
		/// How close to the heroes it keeps while it has no target.
		/// </summary>
		protected float notFoundTarget_stopDist = 2f;
		protected float reset_target_time = 1f;

		protected MoveType m_moveType = MoveType.NONE;

		private bool isStartAI;
		private float attack_timer;
		private float skill_timer;
		private float spAttack_timer;
		private float reset_target_timer;
		private int comboTime;
		private float stop_timer;

		// routine state
		private float move_timer;
		private int move_y_factor;
		private float move_stop_dist;
		private float move_speed_factor = 1f;
		private Vector3 move_to_pos;
		private Vector2 move_dir;

		public TeammateAI()
		{
		}

		public virtual void Start()
		{
			ddSystem = DDSystem.Instance;
			teammate = GetComponent<Teammate>();
			anim = GetComponent<HeroAnim>();
			if (ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
			{
				monster_layer = ddSystem.stageCtrl.cur_stage.monster_layer;
			}
			if (PhotonNetwork.isMasterClient)
			{
				StartAI();
			}
		}

		/// <summary>
		/// The teammate starts (again) to think.
		/// </summary>
		public void StartAI()
		{
			if (ddSystem == null)
			{
				ddSystem = DDSystem.Instance;
			}
			if (!isInit)
			{
				Init();
			}
			isStartAI = true;
			enabled = true;
			m_moveType = MoveType.NONE;
		}

		public virtual void StopAI()
		{
			isStartAI = false;
			m_moveType = MoveType.NONE;
		}

		/// <summary>
		/// The rates and reaches of the teammate's fighting; set once, before it first thinks.
		/// </summary>
		protected virtual void Init()
		{
			isInit = true;
			attack_timer = attack_rate;
			skill_timer = skill_rate;
			spAttack_timer = spAttack_rate;
		}

		public virtual void Update()
		{
			if (!isStartAI || teammate == null || anim == null || !teammate.IsAlive)
			{
				return;
			}
			if (monster_layer == null && ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
			{
				monster_layer = ddSystem.stageCtrl.cur_stage.monster_layer;
			}
			if (stop_timer > 0f)
			{
				stop_timer -= Time.deltaTime;
				return;
			}
			updateTimers();

			reset_target_timer -= Time.deltaTime;
			if (reset_target_timer < 0f || !isTargetAlive())
			{
				reset_target_timer = reset_target_time;
				ResetTarget();
			}
			if (!isTargetAlive())
			{
				attack_target = null;
				followHeroes();
				return;
			}
			Vector3 target_pos = attack_target.position;
			diff_x = target_pos.x - transform.position.x;
			diff_x_abs = Mathf.Abs(diff_x);
			diff_y_abs = Mathf.Abs(target_pos.y - transform.position.y);
			dist_2_target = Vector2.Distance(target_pos, transform.position);
			Move();
			Attack();
		}

		void updateTimers()
		{
			if (doSpAttackPreparedTimer > 0f)
			{
				doSpAttackPreparedTimer -= Time.deltaTime;
			}
			if (doSkillPrepared_Timer > 0f)
			{
				doSkillPrepared_Timer -= Time.deltaTime;
			}
			if (!doAttack)
			{
				attack_timer -= Time.deltaTime;
				if (attack_timer <= 0f)
				{
					doAttack = true;
					comboTime = 0;
					attack_timer = attack_rate;
				}
			}
			if (!doSkill)
			{
				skill_timer -= Time.deltaTime;
				if (skill_timer <= 0f)
				{
					doSkill = true;
					skill_timer = skill_rate;
				}
			}
		}

		bool isTargetAlive()
		{
			if (attack_target == null || !attack_target.gameObject.activeInHierarchy)
			{
				return false;
			}
			Creature creature = attack_target.GetComponent<Creature>();
			return creature == null || creature.IsAlive;
		}

		/// <summary>
		/// With no monster to fight the teammate walks back to the nearest hero and waits within
		/// notFoundTarget_stopDist of them.
		/// </summary>
		void followHeroes()
		{
			Transform hero = null;
			float best = float.MaxValue;
			if (ddSystem != null && ddSystem.heros != null)
			{
				foreach (Hero h in ddSystem.heros)
				{
					if (h == null || !h.IsAlive)
					{
						continue;
					}
					float dist = Vector2.Distance(h.transform.position, transform.position);
					if (dist < best)
					{
						best = dist;
						hero = h.transform;
					}
				}
			}
			if (hero == null || best < notFoundTarget_stopDist)
			{
				anim.idle();
				return;
			}
			walk((Vector2)(hero.position - transform.position).normalized * teammate.MoveSpeed, false);
		}

		#region virtuals of the teammates

		/// <summary>
		/// Drops a target that died or left; the subclass then picks one.
		/// </summary>
		public virtual void ResetTarget()
		{
			if (!isTargetAlive())
			{
				attack_target = null;
			}
		}

		/// <summary>
		/// Runs the move routine in progress; the subclass chooses a new one when it is NONE.
		/// </summary>
		public virtual void Move()
		{
			if (!IsCanMove())
			{
				return;
			}
			switch (m_moveType)
			{
				case MoveType.NONE:
					break;
				case MoveType.REST:
					move_timer -= Time.deltaTime;
					anim.idle();
					if (move_timer < 0f)
					{
						m_moveType = MoveType.NONE;
					}
					break;
				case MoveType.TO_TARGET:
				case MoveType.RUN_TO_TARGET:
					move_timer -= Time.deltaTime;
					if (move_timer < 0f || dist_2_target < move_stop_dist)
					{
						m_moveType = MoveType.NONE;
						break;
					}
					walk(MyAI.moveToTargetYPreferred(attack_target.position, transform.position, teammate.MoveSpeed * move_speed_factor, move_y_factor), m_moveType == MoveType.RUN_TO_TARGET);
					break;
				case MoveType.BLOCK:
				case MoveType.AWAY_X:
				case MoveType.AWAY_Y:
					move_timer -= Time.deltaTime;
					if (move_timer < 0f)
					{
						m_moveType = MoveType.NONE;
						break;
					}
					walk(move_dir, false);
					break;
				default:
					move_timer -= Time.deltaTime;
					Vector2 diff = move_to_pos - transform.position;
					if (move_timer < 0f || diff.magnitude < 0.2f)
					{
						m_moveType = MoveType.NONE;
						break;
					}
					walk(diff.normalized * teammate.MoveSpeed, false);
					break;
			}
		}

		/// <summary>
		/// Strikes the combo, up to max_comboTime blows, while the target stands in reach; then
		/// waits attack_rate. The special attack is readied every spAttack_rate.
		/// </summary>
		public virtual void Attack()
		{
			if (!doAttack || attack_target == null)
			{
				return;
			}
			if (diff_y_abs < attack_size.y / 2f && diff_x_abs < attack_size.x && anim.attackA())
			{
				TurnToTarget();
				comboTime++;
				if (comboTime >= max_comboTime)
				{
					doAttack = false;
				}
			}
		}

		protected virtual void SpecialAttack()
		{
			if (doSpAttack)
			{
				return;
			}
			spAttack_timer -= Time.deltaTime;
			if (spAttack_timer <= 0f)
			{
				spAttack_timer = spAttack_rate;
				doSpAttack = true;
			}
		}

		/// <summary>
		/// Whether the teammate may walk now: standing, walking or running.
		/// </summary>
		protected virtual bool IsCanMove()
		{
			return anim.IsCanMove();
		}

		/// <summary>
		/// Sent by Creature after a run of hits.
		/// </summary>
		protected virtual void BeAttackedManyTimes()
		{
		}

		#endregion

		#region calls from outside

		/// <summary>
		/// Turns the teammate into an animal for a while (TeammateAnimal takes it over).
		/// </summary>
		public void becomeAnimals(AnimalType animalType)
		{
			if (teammate == null || !teammate.IsAlive || teammate.IsAnimal || ddSystem == null)
			{
				return;
			}
			string prefab_name = animalType == AnimalType.Dog ? ddSystem.prefabsInNet.teammate_dog_prefab_name : ddSystem.prefabsInNet.teammate_frog_prefab_name;
			GameObject animal = PhotonNetwork.Instantiate(prefab_name, transform.position, Quaternion.identity, 0);
			animal.GetComponent<TeammateAnimal>().setup(teammate);
		}

		/// <summary>
		/// Turns the teammate into a wolf for a while (TeammateWereWolfAI takes it over).
		/// </summary>
		public void BecomeWolf()
		{
			if (teammate == null || !teammate.IsAlive || teammate.IsAnimal || ddSystem == null)
			{
				return;
			}
			GameObject wolf = PhotonNetwork.Instantiate(ddSystem.prefabsInNet.teammate_werewolf_prefab_name, transform.position, Quaternion.identity, 0);
			wolf.GetComponent<TeammateWereWolfAI>().Setup(teammate);
		}

		#endregion

		#region movement routines

		/// <summary>
		/// How many living monsters of the layer are within dist.
		/// </summary>
		protected int AroundEnemyNum(Transform layer, float dist)
		{
			return MyAI.getAllInAreaTransform(layer, transform, dist).Count;
		}

		protected void TurnToTarget()
		{
			if (attack_target != null && (attack_target.position.x - transform.position.x) * teammate.getDir() < 0f)
			{
				teammate.moveHandler.needTurn = true;
			}
		}

		bool walk(Vector2 offset, bool isRun)
		{
			if (isRun)
			{
				anim.run();
			}
			if (!isRun && !anim.move())
			{
				return false;
			}
			teammate.moveHandler.offset_x = offset.x;
			teammate.moveHandler.offset_y = offset.y;
			if (offset.x * teammate.getDir() < 0f)
			{
				teammate.moveHandler.needTurn = true;
			}
			return true;
		}

		protected void beginRest(float time)
		{
			m_moveType = MoveType.REST;
			move_timer = time;
		}

		/// <summary>
		/// Slides free of what blocks it for time seconds, toward the target's side.
		/// </summary>
		protected void beginBlockMove(float time)
		{
			if (m_moveType == MoveType.BLOCK)
			{
				return;
			}
			m_moveType = MoveType.BLOCK;
			move_timer = time;
			Vector2 dir = Vector2.zero;
			Entity.MoveHandler handler = teammate.moveHandler;
			float to_y = attack_target != null ? attack_target.position.y - transform.position.y : 1f;
			float to_x = attack_target != null ? attack_target.position.x - transform.position.x : teammate.getDir();
			if (!handler.canLeft || !handler.canRight)
			{
				dir.y = to_y >= 0f ? 1f : -1f;
			}
			else
			{
				dir.x = to_x >= 0f ? 1f : -1f;
			}
			move_dir = dir * teammate.MoveSpeed;
		}

		protected void beginMoveToTargetYPrefered(float time, int y_factor, float stop_dist)
		{
			m_moveType = MoveType.TO_TARGET;
			move_timer = time;
			move_y_factor = y_factor;
			move_stop_dist = stop_dist;
			move_speed_factor = 1f;
		}

		protected void beginRunToTargetYPrefered(float time, float stop_dist, int y_factor)
		{
			m_moveType = MoveType.RUN_TO_TARGET;
			move_timer = time;
			move_y_factor = y_factor;
			move_stop_dist = stop_dist;
			move_speed_factor = 2f;
		}

		/// <summary>
		/// Backs off to a point away_dist from the target on this side, or round to the far side
		/// when there is no room behind (toOtherSide).
		/// </summary>
		protected void beginMoveAwayForTarget(float time, float away_dist, float angle, bool toOtherSide)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MoveType.TO_POS;
			move_timer = time;
			move_to_pos = toOtherSide
				? MyAI.getAroundForTargetAnotherSide(attack_target, transform, away_dist, angle)
				: MyAI.getAroundForTargetOneSide(attack_target, transform, away_dist, angle);
		}

		/// <summary>
		/// Steps back from the target in x while closing in on its height.
		/// </summary>
		protected void beginMoveAwayTargetXAwayYNear(float time)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MoveType.AWAY_X;
			move_timer = time;
			Vector2 dir = new Vector2(attack_target.position.x >= transform.position.x ? -1f : 1f, 0f);
			float dy = attack_target.position.y - transform.position.y;
			if (Mathf.Abs(dy) > 0.1f)
			{
				dir.y = Mathf.Sign(dy);
			}
			move_dir = dir.normalized * teammate.MoveSpeed;
		}

		/// <summary>
		/// Steps out of the target's row while keeping within x_dist of it in x.
		/// </summary>
		protected void beginMoveAwayTargetYAwayXNear(float time, float x_dist)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MoveType.AWAY_Y;
			move_timer = time;
			float dy = transform.position.y - attack_target.position.y;
			Vector2 dir = new Vector2(0f, dy >= 0f ? 1f : -1f);
			float dx = attack_target.position.x - transform.position.x;
			if (Mathf.Abs(dx) > x_dist)
			{
				dir.x = Mathf.Sign(dx);
			}
			move_dir = dir.normalized * teammate.MoveSpeed;
		}

		protected void beginMoveAroundForTargetOneSideAnotherWay(float time, float away_dist, float angle)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MoveType.TO_POS;
			move_timer = time;
			move_to_pos = MyAI.getAroundForTargetOneSideAnotherWay(attack_target, transform, away_dist, angle);
		}

		/// <summary>
		/// Comes to the target's row, x_dist from it on this side, straight or round by a point
		/// above or below the way.
		/// </summary>
		protected void beginMoveToTargetThreeWay(float time, float x_dist)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MoveType.TO_POS;
			move_timer = time;
			move_to_pos = attack_target.position;
			move_to_pos.x += transform.position.x >= attack_target.position.x ? x_dist : -x_dist;
			int way = Random.Range(0, 3);
			if (way != 0)
			{
				move_to_pos = (move_to_pos + transform.position) * 0.5f;
				move_to_pos.y += way == 1 ? 1f : -1f;
			}
		}

		#endregion
	}
}
