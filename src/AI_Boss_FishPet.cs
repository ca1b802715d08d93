/*
 * Once DoGoBack is called, the pet steers itself each frame toward the princess it found among its
 * parent's children at Start. It stops when it is within one unit of her horizontally, when it
 * dies, or when it has no princess. Both public checks share isReady, so the pet accepts an order
 * only while it is alive, not already returning, and its animator allows an attack.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// The fish princess's pet. The princess decides; the pet attacks when told and swims back to
	/// her side when called. Its own fighting beyond that is not among these files.
	/// </summary>
	public class AI_Boss_FishPet : BossAI
	{
		[System.NonSerialized]
		public Creature creature;

		private MonsterAnim monsterAnim;
		private Transform princess;
		private bool isGoingBack;

		protected override void Start()
		{
			base.Start();
			creature = GetComponent<Creature>();
			monsterAnim = GetComponent<MonsterAnim>();
			if (transform.parent != null)
			{
				AI_Boss_FishPrincess fishPrincess = transform.parent.GetComponentInChildren<AI_Boss_FishPrincess>();
				if (fishPrincess != null)
				{
					princess = fishPrincess.transform;
				}
			}
		}

		void Update()
		{
			if (!isGoingBack || creature == null)
			{
				return;
			}
			if (princess == null || !creature.IsAlive || Mathf.Abs(princess.position.x - transform.position.x) < 1f)
			{
				isGoingBack = false;
				return;
			}
			if (monsterAnim == null || monsterAnim.move())
			{
				// The offset points toward the princess at twice MoveSpeed: with MoveSpeed 3 and
				// the princess due left, it is (-6, 0).
				Vector2 offset = (princess.position - transform.position).normalized * creature.MoveSpeed * 2f;
				creature.moveHandler.offset_x = offset.x;
				creature.moveHandler.offset_y = offset.y;
				// A negative product means the pet faces away from where it is heading, so it is
				// asked to turn.
				if (offset.x * creature.getDir() < 0f)
				{
					creature.moveHandler.needTurn = true;
				}
			}
		}

		bool isReady()
		{
			return creature != null && creature.IsAlive && !isGoingBack && (monsterAnim == null || monsterAnim.isCanAtk());
		}

		public bool IsCanGoBack()
		{
			return isReady();
		}

		public void DoGoBack()
		{
			isGoingBack = true;
		}

		public bool IsCanPetAttack()
		{
			return isReady();
		}

		public void DoPetAttack()
		{
			if (monsterAnim != null)
			{
				monsterAnim.attack0();
			}
		}
	}
}
