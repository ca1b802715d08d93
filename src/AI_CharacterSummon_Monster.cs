using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Base of the creatures a hero summons. They think as monsters do, but for their master: they
	/// join the master's team, hunt the monster layer (monster_layer) and go after exist_duration
	/// seconds. The summons test only whether they are free to choose a move (MOVE_TYPE.NONE).
	/// </summary>
	public class AI_CharacterSummon_Monster : MonsterAI
	{
		public enum MOVE_TYPE
		{
			NONE,
			MOVING,
		}

		/// <summary>
		/// The move types by the summons' other names: the free state, in which the summon is not
		/// moving after its target and chooses its next move.
		/// </summary>
		protected static class kMoveType
		{
			public const MOVE_TYPE kLoverTargetDistance = MOVE_TYPE.NONE;
		}

		[System.NonSerialized]
		public Creature master;
		public float exist_duration = 20f;
		protected float exist_duration_timer;
		[System.NonSerialized]
		public bool isNeedBorn;

		protected Transform monster_layer;

		protected MonsterAnim anim
		{
			get { return monsterAnim; }
		}

		/// <summary>
		/// NONE while the summon is free to choose its next move.
		/// </summary>
		protected new MOVE_TYPE m_moveType
		{
			get
			{
				MonsterMoveType type = base.m_moveType;
				if (type == MonsterMoveType.None || type == MonsterMoveType.Stand || type == MonsterMoveType.PauseAndAttack)
				{
					return MOVE_TYPE.NONE;
				}
				return MOVE_TYPE.MOVING;
			}
		}

		protected override void Start()
		{
			base.Start();
			if (ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
			{
				monster_layer = ddSystem.stageCtrl.cur_stage.monster_layer;
			}
			if (master == null && photonView != null && photonView.instantiationData != null)
			{
				EntityToken token = new EntityToken(photonView.instantiationData);
				PhotonView master_view = PhotonView.Find(token.sync_view_id);
				if (master_view != null)
				{
					master = master_view.GetComponent<Creature>();
				}
			}
			if (master != null && monster != null)
			{
				monster.MyTeamType = master.MyTeamType;
				monster.MyCreateureType = master.MyCreateureType;
			}
			if (isNeedBorn && monsterAnim != null)
			{
				monsterAnim.born();
			}
		}

		protected override void Update()
		{
			base.Update();
			if (monster == null || !monster.IsOwner || !monster.IsAlive)
			{
				return;
			}
			exist_duration_timer += Time.deltaTime;
			if (exist_duration_timer >= exist_duration)
			{
				exist_duration_timer = float.MinValue;
				monster.DestorySelf();
			}
		}

		/// <summary>
		/// The master left (the bag's owner changed): the summon stays, masterless.
		/// </summary>
		public void ChangeOwnerToNull()
		{
			master = null;
		}
	}
}
