using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Base of the bosses. Each boss runs its own AI and keeps its own references; the base gives
	/// the hooks of the boss stage (entrance, painting, death), the freeze timer its AI honours
	/// (delay_ai_timer) and the choice of the hero who is reviving a fallen teammate.
	/// </summary>
	public class BossAI : Photon.MonoBehaviour
	{
		/// <summary>
		/// While above zero the boss's AI waits; it counts down in the boss's own Update.
		/// </summary>
		protected float delay_ai_timer;

		private Monster boss;
		private bool isBossDie;

		protected void Awake()
		{
		}

		protected virtual void Start()
		{
			boss = GetComponent<Monster>();
		}

		/// <summary>
		/// Called on every client when the boss dies (Monster.MonsterDie and its RPC, or the boss
		/// itself). The boss is marked dead, so that BossStageCtrl sees it fall and hands out the
		/// chest, the boss's items and its achievement; the boss-kill observers are told; its AI
		/// stops, and the local death work runs.
		/// </summary>
		public virtual void BossDie()
		{
			if (isBossDie)
			{
				return;
			}
			isBossDie = true;
			if (boss == null)
			{
				boss = GetComponent<Monster>();
			}
			if (boss != null)
			{
				boss.IsAlive = false;
				// Before the boss drops its souls: the geniuses that react to a boss kill (more
				// souls, life stolen) hear of it here.
				BossKilledSub.GetInstance().BossKilled(boss);
			}
			delay_ai_timer = int.MaxValue;
			OnEventBossDieOnLocal();
		}

		/// <summary>
		/// The death work of this client: the boss enters the monster manual.
		/// </summary>
		protected virtual void OnEventBossDieOnLocal()
		{
			if (boss == null || DDSystem.Instance == null || DDSystem.Instance.manualDataMgr == null)
			{
				return;
			}
			MonsterData data = boss.GetComponent<MonsterData>();
			if (data != null && !string.IsNullOrEmpty(data.Manual_Name))
			{
				DDSystem.Instance.manualDataMgr.AddKilledMonster(data.Manual_Name);
			}
		}

		/// <summary>
		/// The boss stage starts the boss's entrance.
		/// </summary>
		public virtual void StartAnim()
		{
		}

		/// <summary>
		/// The boss stage skipped the entrance and the painting.
		/// </summary>
		public virtual void StopPainting()
		{
		}

		/// <summary>
		/// The boss painting is over: the fight begins.
		/// </summary>
		public virtual void PaintingEnd()
		{
		}

		/// <summary>
		/// Sent by Creature after a run of hits.
		/// </summary>
		protected virtual void BeAttackedManyTimes()
		{
		}

		/// <summary>
		/// Freezes the boss's AI for stopTime seconds.
		/// </summary>
		public virtual void StopAI(float stopTime = int.MaxValue)
		{
			if (isBossDie)
			{
				return;
			}
			delay_ai_timer = stopTime;
		}

		/// <summary>
		/// Lets the boss's AI go on after delay seconds.
		/// </summary>
		public virtual void ResumeAI(float delay = 0)
		{
			if (isBossDie)
			{
				return;
			}
			delay_ai_timer = delay;
		}

		/// <summary>
		/// The living hero who is praying over a fallen teammate to revive them, if any: bosses go
		/// for the rescuer first.
		/// </summary>
		protected Transform GetHelpingHero()
		{
			if (DDSystem.Instance == null || DDSystem.Instance.heros == null)
			{
				return null;
			}
			foreach (Hero hero in DDSystem.Instance.heros)
			{
				if (hero == null || !hero.IsAlive || hero.AnotherDyingHero == null)
				{
					continue;
				}
				Animator animator = hero.GetComponent<Animator>();
				if (animator != null && animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.pray"))
				{
					return hero.transform;
				}
			}
			return null;
		}
	}
}
