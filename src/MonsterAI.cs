using System.Collections;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Base AI of the ordinary monsters. Only the owner of the monster thinks. Each frame it keeps
	/// a target (resetTarget on a timer), measures the distances to it, runs the move routine in
	/// progress and lets the subclass choose the next one (move) and its attacks (attack). Every
	/// routine moves the monster only through Monster.moveHandler and only while the MonsterAnim
	/// lets it walk, so that attack and hit animations are never slid across the floor.
	/// </summary>
	public class MonsterAI : Photon.MonoBehaviour, Observer
	{
		/// <summary>
		/// None, Stand and PauseAndAttack are the free states in which the subclass picks its next
		/// routine (some monsters choose theirs while they rest); the others name the routine in
		/// progress.
		/// </summary>
		public enum MonsterMoveType
		{
			None,
			Normal,
			Stand,
			Rest,
			PauseAndAttack,
			BlockMove,
			MoveToTargetYPrefered,
			RunToTargetYPrefered,
			RunWithOtherAtkToTargetYPrefered,
			MoveAwayForTarget,
			MoveAwayTargetXAwayYNear,
			MoveToTargetThreeWay,
			MoveAroundTargetThreeWay,
			MoveToAround,
			MoveAroundForTargetOneSideAnotherWay,
			MoveAroundForTargetAnotherSide,
			RunToTargetAndForward,
			NotFoundTarget,
		}

		public enum AnimalType
		{
			Frog,
		}

		protected Monster monster;
		protected MonsterAnim monsterAnim;
		protected DDSystem ddSystem;
		protected Transform hero_layer;

		protected Transform attack_target;
		protected float dist_2_target;
		protected float diff_x;
		protected float diff_x_abs;
		protected float diff_y_abs;
		/// <summary>
		/// True while the target lies stunned on the ground.
		/// </summary>
		protected bool isTargetMuzzy;

		protected bool doAttack;
		protected bool doSkill;
		protected float attack_rate = 2f;
		protected float skill_rate = 5f;
		protected float attack_timer;
		protected float skill_timer;

		/// <summary>
		/// Seconds between two target searches.
		/// </summary>
		protected float reset_target_time = 1f;
		protected float reset_target_timer;

		protected MonsterMoveType m_moveType = MonsterMoveType.None;

		/// <summary>
		/// Set on the soul-eroded variants of a monster, whose attacks spawn extra evil effects.
		/// </summary>
		public bool m_isSoulErosion;
		/// <summary>
		/// Lets the monster strike back as soon as it recovers from a hit.
		/// </summary>
		protected bool isNeedAtkAfterHardValue;
		/// <summary>
		/// Whether the monster wanders while it has no target.
		/// </summary>
		protected bool needNotFoundTargetMove = true;
		/// <summary>
		/// True once a RunToTargetAndForward run has passed its target and carries on forward.
		/// </summary>
		protected bool RunToTargetAndForward_isForward;

		/// <summary>
		/// Whether the monster has noticed a hero yet; setting it from outside skips the
		/// discover step.
		/// </summary>
		public bool IsDiscover;

		private float stop_ai_timer;
		private bool isAnimalChanged;
		private bool wasBeAttacked;
		private MonsterMoveType lastFrame_moveType = MonsterMoveType.NotFoundTarget;

		// routine state
		private float move_timer;
		private Vector3 move_to_pos;
		private int move_y_factor;
		private float move_stop_dist;
		private int move_side;
		private bool has_waypoint;
		private float move_speed_factor = 1f;
		private string move_other_state;
		private Vector2 move_dir;
		private float move_dir_timer;
		private DIR blockMove_target_dir_in_x;
		private DIR blockMove_target_dir_in_y;
		private float forward_dist;
		private float forward_y_limit;
		private float forward_rest_time;
		private bool forward_unstopable;
		private float forward_start_x;

		protected virtual void Start()
		{
			monster = GetComponent<Monster>();
			monsterAnim = GetComponent<MonsterAnim>();
			ddSystem = DDSystem.Instance;
			if (ddSystem == null)
			{
				GameObject sys = GameObject.Find("system");
				if (sys != null)
				{
					ddSystem = sys.GetComponent<DDSystem>();
				}
			}
			if (ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
			{
				hero_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
			}
			if (monster != null && !(monster.moveHandler is MonsterMoveHandler))
			{
				monster.moveHandler = new MonsterMoveHandler(monster.moveHandler);
			}
			attack_timer = attack_rate * Random.Range(0.5f, 1f);
			skill_timer = skill_rate;
		}

		protected virtual void Update()
		{
			if (monster == null || monsterAnim == null)
			{
				return;
			}
			if (!monster.IsOwner || !monster.IsAlive)
			{
				return;
			}
			if (monster.IsAnimal)
			{
				isAnimalChanged = true;
				return;
			}
			if (isAnimalChanged)
			{
				isAnimalChanged = false;
				AnimalChangeToMonsterInit();
			}
			if (stop_ai_timer > 0f)
			{
				stop_ai_timer -= Time.deltaTime;
				return;
			}
			if (hero_layer == null && ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
			{
				hero_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
			}

			updateTimers();

			reset_target_timer -= Time.deltaTime;
			if (reset_target_timer < 0f || !isTargetAlive())
			{
				reset_target_timer = reset_target_time;
				resetTarget();
			}

			if (!isTargetAlive())
			{
				attack_target = null;
				notFoundTarget();
				return;
			}

			if (!IsDiscover)
			{
				IsDiscover = true;
				discoverTarget();
			}
			if (m_moveType == MonsterMoveType.NotFoundTarget)
			{
				m_moveType = MonsterMoveType.None;
			}

			measureTarget();
			move();
			attack();
		}

		void updateTimers()
		{
			if (!doAttack)
			{
				attack_timer -= Time.deltaTime;
				if (attack_timer <= 0f)
				{
					doAttack = true;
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
			bool isBeAttacked = monsterAnim.isBeAttacked();
			if (wasBeAttacked && !isBeAttacked && isNeedAtkAfterHardValue)
			{
				doAttack = true;
			}
			wasBeAttacked = isBeAttacked;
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

		void measureTarget()
		{
			Vector3 target_pos = attack_target.position;
			Vector3 pos = transform.position;
			diff_x = target_pos.x - pos.x;
			diff_x_abs = Mathf.Abs(diff_x);
			diff_y_abs = Mathf.Abs(target_pos.y - pos.y);
			dist_2_target = Vector2.Distance(target_pos, pos);
			Creature creature = attack_target.GetComponent<Creature>();
			isTargetMuzzy = creature != null && creature.IsFellDown;
		}

		#region virtuals the monsters override

		/// <summary>
		/// Drops a target that died or left; the subclass then picks one.
		/// </summary>
		protected virtual void resetTarget()
		{
			if (!isTargetAlive())
			{
				attack_target = null;
			}
		}

		/// <summary>
		/// Called once, the first time the monster has a target.
		/// </summary>
		protected virtual void discoverTarget()
		{
		}

		/// <summary>
		/// Runs the routine in progress. A free state that the subclass left untaken for a frame
		/// passes on to the next free state (None, Stand, PauseAndAttack, Rest), so that each
		/// monster meets the one it chooses its routines in; on that frame nothing else runs.
		/// </summary>
		protected virtual void move()
		{
			if (isFree(m_moveType) && lastFrame_moveType == m_moveType)
			{
				if (m_moveType == MonsterMoveType.None)
				{
					m_moveType = MonsterMoveType.Stand;
				}
				else if (m_moveType == MonsterMoveType.Stand)
				{
					m_moveType = MonsterMoveType.PauseAndAttack;
				}
				else
				{
					// a rest that is over at once: the next frame goes on to None
					m_moveType = MonsterMoveType.Rest;
					move_timer = 0f;
				}
				monsterAnim.idle();
				lastFrame_moveType = m_moveType;
				return;
			}
			switch (m_moveType)
			{
				case MonsterMoveType.None:
				case MonsterMoveType.Stand:
				case MonsterMoveType.PauseAndAttack:
				case MonsterMoveType.NotFoundTarget:
					monsterAnim.idle();
					break;
				case MonsterMoveType.Rest:
					updateRest();
					break;
				case MonsterMoveType.BlockMove:
					updateBlockMove();
					break;
				case MonsterMoveType.MoveToTargetYPrefered:
					updateToTargetYPrefered(false);
					break;
				case MonsterMoveType.RunToTargetYPrefered:
				case MonsterMoveType.RunWithOtherAtkToTargetYPrefered:
					updateToTargetYPrefered(true);
					break;
				case MonsterMoveType.MoveAwayTargetXAwayYNear:
					updateMoveInDir();
					break;
				case MonsterMoveType.RunToTargetAndForward:
					updateRunToTargetAndForward();
					break;
				case MonsterMoveType.MoveToTargetThreeWay:
					updateMoveToTargetThreeWay();
					break;
				default:
					updateMoveToPos();
					break;
			}
			lastFrame_moveType = m_moveType;
		}

		protected virtual void attack()
		{
		}

		/// <summary>
		/// With no target the monster wanders a little, unless it waits dormant.
		/// </summary>
		protected virtual void notFoundTarget()
		{
			if (needNotFoundTargetMove)
			{
				notFoundTargetMove();
			}
		}

		protected virtual void notFoundTargetMove()
		{
			if (m_moveType != MonsterMoveType.NotFoundTarget && m_moveType != MonsterMoveType.Rest)
			{
				m_moveType = MonsterMoveType.NotFoundTarget;
				move_timer = Random.Range(1f, 3f);
				float angle = Random.Range(0f, Mathf.PI * 2f);
				move_dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * monster.MoveSpeed * 0.5f;
			}
			move_timer -= Time.deltaTime;
			if (m_moveType == MonsterMoveType.Rest)
			{
				updateRest();
				if (m_moveType == MonsterMoveType.None)
				{
					m_moveType = MonsterMoveType.NotFoundTarget;
				}
				return;
			}
			if (move_timer < 0f)
			{
				beginRest(Random.Range(1f, 3f));
				return;
			}
			walk(move_dir, false);
		}

		/// <summary>
		/// Projectiles and others that share this hook answer a collision of their damage box.
		/// </summary>
		protected virtual void attackCollided()
		{
		}

		/// <summary>
		/// Wakes a monster that waits to be spawned in.
		/// </summary>
		public virtual void StartBorn()
		{
			monsterAnim = GetComponent<MonsterAnim>();
			if (monsterAnim != null)
			{
				monsterAnim.born();
			}
		}

		protected virtual void monsterBeAttackedBefore(AttackInfo attackInfo)
		{
		}

		/// <summary>
		/// Sent by Creature after a run of hits: the monster backs off from its target.
		/// </summary>
		protected virtual void BeAttackedManyTimes()
		{
			if (attack_target != null && monster != null && monster.IsAlive)
			{
				beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 1f));
			}
		}

		/// <summary>
		/// Back from an animal form: the monster starts over from idle.
		/// </summary>
		protected virtual void AnimalChangeToMonsterInit()
		{
			m_moveType = MonsterMoveType.None;
			doAttack = false;
			attack_timer = attack_rate;
		}

		#endregion

		#region calls from outside

		public void setAttackTarget(Transform target)
		{
			attack_target = target;
			reset_target_timer = reset_target_time;
		}

		public Transform getAttackTarget()
		{
			return attack_target;
		}

		/// <summary>
		/// Stops thinking for stopTime seconds (frozen, caught, waiting behind a gate).
		/// </summary>
		public void stopAI(float stopTime)
		{
			stop_ai_timer = stopTime;
			m_moveType = MonsterMoveType.None;
		}

		/// <summary>
		/// Thinks again after delay seconds.
		/// </summary>
		public void resumeAI(float delay)
		{
			stop_ai_timer = delay;
			if (monster != null)
			{
				monster.moveHandler.needResetDir = true;
			}
		}

		/// <summary>
		/// Under ground or still dormant: out of reach of ground attacks.
		/// </summary>
		public bool IsHiding
		{
			get
			{
				if (monsterAnim == null)
				{
					monsterAnim = GetComponent<MonsterAnim>();
				}
				return monsterAnim != null && !monsterAnim.isNotInState("unactivated");
			}
		}

		/// <summary>
		/// Turns the monster into an animal for a while: the network animal takes the monster
		/// over (MonsterAnimal) and hands it back, after which AnimalChangeToMonsterInit runs.
		/// </summary>
		public void becomeAnimals(AnimalType animalType)
		{
			if (monster == null || !monster.IsOwner || !monster.IsAlive || monster.IsAnimal)
			{
				return;
			}
			monsterAnim.idle();
			EntityToken entityToken = new EntityToken();
			entityToken.sync_view_id = monster.NetId;
			if (animalType == AnimalType.Frog)
			{
				PhotonNetwork.Instantiate(ddSystem.prefabsInNet.monster_frog_prefab_name, transform.position, Quaternion.identity, 0, entityToken.data);
			}
			isAnimalChanged = true;
		}

		public void onNotify(ObEvent obEvent)
		{
			if (this == null)
			{
				return;
			}
			if (obEvent.type == ObEventType.MonsterBeAttackedBefore)
			{
				AttackInfo info = (AttackInfo)obEvent.obj;
				if (info != null && info.injurer == transform)
				{
					monsterBeAttackedBefore(info);
				}
			}
		}

		public void ClearSelfFromSub()
		{
			MonsterBeAttackedSub.Instance.removeObserver(this);
		}

		#endregion

		#region movement routines

		static bool isFree(MonsterMoveType type)
		{
			return type == MonsterMoveType.None || type == MonsterMoveType.Stand || type == MonsterMoveType.PauseAndAttack;
		}

		/// <summary>
		/// Faces the target; a turn the walk asked for this frame gives way to it.
		/// </summary>
		protected void turnToTarget()
		{
			if (attack_target == null)
			{
				return;
			}
			float dx = attack_target.position.x - transform.position.x;
			monster.moveHandler.needTurn = dx * monster.getDir() < 0f;
		}

		/// <summary>
		/// Moves by offset this frame if the animation lets the monster walk (or run), facing the
		/// way it goes.
		/// </summary>
		bool walk(Vector2 offset, bool isRun)
		{
			bool canMove;
			if (move_other_state != null && m_moveType == MonsterMoveType.RunWithOtherAtkToTargetYPrefered)
			{
				canMove = monsterAnim.otherAttack(move_other_state);
			}
			else
			{
				canMove = isRun ? monsterAnim.run() : monsterAnim.move();
			}
			if (!canMove)
			{
				return false;
			}
			monster.moveHandler.offset_x = offset.x;
			monster.moveHandler.offset_y = offset.y;
			if (offset.x * monster.getDir() < 0f)
			{
				monster.moveHandler.needTurn = true;
			}
			return true;
		}

		void endMove()
		{
			m_moveType = MonsterMoveType.None;
			move_other_state = null;
		}

		protected void beginRest(float time)
		{
			m_moveType = MonsterMoveType.Rest;
			move_timer = time;
		}

		void updateRest()
		{
			monsterAnim.idle();
			move_timer -= Time.deltaTime;
			if (move_timer < 0f)
			{
				endMove();
			}
		}

		/// <summary>
		/// Gets free of what blocks the way for time seconds: slides along the obstacle toward the
		/// target's side. The side is taken once at the start.
		/// </summary>
		protected void beginBlockMove(float time)
		{
			if (m_moveType == MonsterMoveType.BlockMove || attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.BlockMove;
			move_timer = time;
			move_dir_timer = 0f;
			blockMove_target_dir_in_y = attack_target.position.y > transform.position.y ? DIR.UP : DIR.DOWN;
			blockMove_target_dir_in_x = attack_target.position.x > transform.position.x ? DIR.RIGHT : DIR.LEFT;
		}

		void updateBlockMove()
		{
			move_timer -= Time.deltaTime;
			if (move_timer < 0f)
			{
				endMove();
				return;
			}
			Entity.MoveHandler handler = monster.moveHandler;
			move_dir_timer -= Time.deltaTime;
			if (move_dir_timer < 0f)
			{
				move_dir_timer = 0.5f;
				Vector2 dir = Vector2.zero;
				if (!handler.canLeft || !handler.canRight)
				{
					dir.y = blockMove_target_dir_in_y == DIR.UP ? 1 : -1;
				}
				else if (!handler.canUp || !handler.canDown)
				{
					dir.x = blockMove_target_dir_in_x == DIR.RIGHT ? 1 : -1;
				}
				else
				{
					dir = attack_target.position - transform.position;
				}
				move_dir = dir.normalized * monster.MoveSpeed;
			}
			walk(move_dir, false);
		}

		/// <summary>
		/// Walks toward the target for time seconds, lining up in height first (y_factor weights
		/// the vertical part), until within stop_dist.
		/// </summary>
		protected void beginMoveToTargetYPrefered(float time, int y_factor, float stop_dist)
		{
			m_moveType = MonsterMoveType.MoveToTargetYPrefered;
			move_timer = time;
			move_y_factor = y_factor;
			move_stop_dist = stop_dist;
			move_speed_factor = 1f;
		}

		/// <summary>
		/// Runs toward the target, as beginMoveToTargetYPrefered at twice the speed.
		/// </summary>
		protected void beginRunToTargetYPrefered(float time, float stop_dist, int y_factor)
		{
			m_moveType = MonsterMoveType.RunToTargetYPrefered;
			move_timer = time;
			move_y_factor = y_factor;
			move_stop_dist = stop_dist;
			move_speed_factor = 2f;
		}

		/// <summary>
		/// Runs toward the target while playing another attack state (other_state) instead of run.
		/// </summary>
		protected void beginRunWithOtherAtkToTargetYPrefered(float time, float stop_dist, float y_factor, string other_state)
		{
			m_moveType = MonsterMoveType.RunWithOtherAtkToTargetYPrefered;
			move_timer = time;
			move_y_factor = (int)y_factor;
			move_stop_dist = stop_dist;
			move_speed_factor = 2f;
			move_other_state = other_state;
		}

		void updateToTargetYPrefered(bool isRun)
		{
			move_timer -= Time.deltaTime;
			if (move_timer < 0f || dist_2_target < move_stop_dist)
			{
				endMove();
				return;
			}
			Vector2 offset = MyAI.moveToTargetYPreferred(attack_target.position, transform.position, monster.MoveSpeed * move_speed_factor, move_y_factor);
			walk(offset, isRun);
		}

		/// <summary>
		/// Backs off from the target to a point away_dist from it on this side, raised or lowered by
		/// up to angle (a fraction of half a turn). toOtherSide goes round to the far side instead,
		/// for when there is no room left behind.
		/// </summary>
		protected void beginMoveAwayForTarget(float time, float away_dist, float angle, bool toOtherSide = false)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveAwayForTarget;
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
			m_moveType = MonsterMoveType.MoveAwayTargetXAwayYNear;
			move_timer = time;
		}

		void updateMoveInDir()
		{
			move_timer -= Time.deltaTime;
			if (move_timer < 0f)
			{
				endMove();
				return;
			}
			Vector2 dir = Vector2.zero;
			dir.x = diff_x >= 0f ? -1f : 1f;
			float diff_y = attack_target.position.y - transform.position.y;
			if (Mathf.Abs(diff_y) > 0.1f)
			{
				dir.y = Mathf.Sign(diff_y);
			}
			walk(dir.normalized * monster.MoveSpeed, false);
		}

		/// <summary>
		/// Comes to the target's row, x_dist from it on this side, by one of three ways: straight,
		/// or round by a point above or below the way.
		/// </summary>
		protected void beginMoveToTargetThreeWay(float time, float x_dist)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveToTargetThreeWay;
			move_timer = time;
			move_stop_dist = x_dist;
			move_side = transform.position.x >= attack_target.position.x ? 1 : -1;
			int way = Random.Range(0, 3);
			has_waypoint = way != 0;
			if (has_waypoint)
			{
				move_to_pos = (transform.position + threeWayDestination()) * 0.5f;
				move_to_pos.y += way == 1 ? 1f : -1f;
			}
		}

		Vector3 threeWayDestination()
		{
			Vector3 dest = attack_target.position;
			dest.x += move_side * move_stop_dist;
			return dest;
		}

		void updateMoveToTargetThreeWay()
		{
			move_timer -= Time.deltaTime;
			if (move_timer < 0f)
			{
				endMove();
				return;
			}
			Vector3 to = has_waypoint ? move_to_pos : threeWayDestination();
			Vector2 diff = to - transform.position;
			if (diff.magnitude < 0.2f)
			{
				if (has_waypoint)
				{
					has_waypoint = false;
					return;
				}
				endMove();
				turnToTarget();
				return;
			}
			walk(diff.normalized * monster.MoveSpeed, false);
		}

		/// <summary>
		/// Goes round the target for time seconds, to a point between min_dist and max_dist from
		/// it: on this side, on the far side, or above or below it.
		/// </summary>
		protected void beginMoveAroundTargetThreeWay(float time, float min_dist, float max_dist)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveAroundTargetThreeWay;
			move_timer = time;
			move_stop_dist = 0f;
			float dist = Random.Range(Mathf.Min(min_dist, max_dist), Mathf.Max(min_dist, max_dist));
			int way = Random.Range(0, 3);
			if (way == 0)
			{
				move_to_pos = MyAI.getAroundForTargetOneSide(attack_target, transform, dist, 0.12f);
			}
			else if (way == 1)
			{
				move_to_pos = MyAI.getAroundForTargetAnotherSide(attack_target, transform, dist, 0.12f);
			}
			else
			{
				move_to_pos = MyAI.getAroundForTargetOneSideAnotherWay(attack_target, transform, dist, 0.25f);
			}
		}

		/// <summary>
		/// Walks to a random point near the target, within around_x of it sideways and a quarter
		/// of around_y in height.
		/// </summary>
		protected void beginMoveToAround(float time, float around_x, float around_y)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveToAround;
			move_timer = time;
			move_stop_dist = 0f;
			move_to_pos = attack_target.position;
			move_to_pos.x += Random.Range(-around_x, around_x);
			move_to_pos.y += Random.Range(-around_y, around_y) * 0.25f;
		}

		protected void beginMoveAroundForTargetOneSideAnotherWay(float time, float away_dist, float angle)
		{
			if (m_moveType == MonsterMoveType.MoveAroundForTargetOneSideAnotherWay || attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveAroundForTargetOneSideAnotherWay;
			move_timer = time;
			move_stop_dist = 0f;
			move_to_pos = MyAI.getAroundForTargetOneSideAnotherWay(attack_target, transform, away_dist, angle);
		}

		protected void beginMoveAroundForTargetAnotherSide(float time, float away_dist, float angle)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveAroundForTargetAnotherSide;
			move_timer = time;
			move_stop_dist = 0f;
			move_to_pos = MyAI.getAroundForTargetAnotherSide(attack_target, transform, away_dist, angle);
		}

		void updateMoveToPos()
		{
			move_timer -= Time.deltaTime;
			if (move_timer < 0f)
			{
				endMove();
				return;
			}
			Vector2 diff = move_to_pos - transform.position;
			if (diff.magnitude < 0.2f)
			{
				endMove();
				return;
			}
			walk(diff.normalized * monster.MoveSpeed, false);
		}

		/// <summary>
		/// Charges at the target at speed_factor times the walking speed and carries on forward_dist
		/// past it; it steers in height (weighted by y_factor) only while the height differs by more
		/// than y_limit and until it has passed the target. Afterward it rests rest_time seconds.
		/// </summary>
		protected void beginRunToTargetAndForward(float time, float forward_dist, float speed_factor, float y_factor, float y_limit, float rest_time)
		{
			if (attack_target == null)
			{
				return;
			}
			m_moveType = MonsterMoveType.RunToTargetAndForward;
			move_timer = time;
			this.forward_dist = forward_dist;
			move_speed_factor = speed_factor;
			move_y_factor = Mathf.Max(1, (int)y_factor);
			forward_y_limit = y_limit;
			forward_rest_time = rest_time;
			forward_unstopable = false;
			RunToTargetAndForward_isForward = false;
			move_dir = new Vector2(attack_target.position.x >= transform.position.x ? 1f : -1f, 0f);
		}

		/// <summary>
		/// As beginRunToTargetAndForward, in the way the monster faces, and not ended by blocks.
		/// </summary>
		protected void beginRunToTargetAndForwardUnStopable(float time, float forward_dist, float speed_factor, float y_factor, float y_limit, float rest_time)
		{
			beginRunToTargetAndForward(time, forward_dist, speed_factor, y_factor, y_limit, rest_time);
			if (m_moveType != MonsterMoveType.RunToTargetAndForward)
			{
				return;
			}
			forward_unstopable = true;
			move_dir = new Vector2(monster.getDir(), 0f);
		}

		void updateRunToTargetAndForward()
		{
			move_timer -= Time.deltaTime;
			bool isBlocked = !forward_unstopable && monster.moveHandler.isBlock();
			if (move_timer < 0f || isBlocked)
			{
				endMove();
				beginRest(forward_rest_time);
				return;
			}
			float dx = attack_target.position.x - transform.position.x;
			if (!RunToTargetAndForward_isForward && dx * move_dir.x <= 0f)
			{
				RunToTargetAndForward_isForward = true;
				forward_start_x = transform.position.x;
			}
			Vector2 offset = new Vector2(move_dir.x, 0f);
			if (!RunToTargetAndForward_isForward)
			{
				float dy = attack_target.position.y - transform.position.y;
				if (Mathf.Abs(dy) > forward_y_limit)
				{
					offset.y = Mathf.Sign(dy) * move_y_factor * 0.5f;
				}
			}
			else if (Mathf.Abs(transform.position.x - forward_start_x) > forward_dist)
			{
				endMove();
				beginRest(forward_rest_time);
				return;
			}
			walk(offset.normalized * monster.MoveSpeed * move_speed_factor, true);
		}

		/// <summary>
		/// Moves the monster to the stage's other layer after delay seconds (things rooted in the
		/// scenery, like plants and eggs, are not counted among the monsters). Monster puts every
		/// new monster into the monster layer half a second after it is born, so this waits for
		/// that placement (at most a second and a half) before moving it on.
		/// </summary>
		protected IEnumerator toOtherLayer(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (ddSystem == null || ddSystem.stageCtrl == null || ddSystem.stageCtrl.cur_stage == null)
			{
				yield break;
			}
			GameStage stage = ddSystem.stageCtrl.cur_stage;
			float wait = 1.5f;
			while (wait > 0f && transform.parent != stage.monster_layer && transform.parent != stage.hero_layer)
			{
				wait -= Time.deltaTime;
				yield return null;
			}
			transform.parent = stage.other_layer;
		}

		#endregion
	}
}
