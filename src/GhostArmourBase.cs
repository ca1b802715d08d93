/*
 * Spawns a ghost companion bound to a hero and runs its shared AI loop on the master client. Start
 * reads the owner's view id from the instantiation data, copies the owner's team and subscribes to
 * stage changes. Each Update passes a chain of guards, waits out the birth delay and the born
 * animation, clears a dead target, calls ResetTarget once per reset_target_time and Move every
 * frame; subclasses supply both. A stage change or Reborn runs NewStage, which moves the ghost
 * back to its owner and replays its birth if it was dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class GhostArmourBase : Creature, Observer
	{
		/// <summary>
		/// Set in Start from the photon view named by the instantiation data; Update and NewStage
		/// do nothing while it is null.
		/// </summary>
		[System.NonSerialized] public Hero owner;
		/// <summary>
		/// Read in born with the current game language as key, and only when it has at least one
		/// entry.
		/// </summary>
		public DictionaryOfGameLanguageAndString bornDialog;

		protected Transform monster_layer;
		protected float reset_target_timer;
		protected Transform target;
		protected Transform hero_layer;
		protected Animator animator;
		/// <summary>
		/// Lower bound used by subclass Move code: closer than this, the ghost stops steering.
		/// </summary>
		protected float min_dist_to_target = 1.2f;
		public float speed = 3f;
		/// <summary>
		/// Where Hide parks the ghost two seconds after death, in the parent layer's local space.
		/// </summary>
		protected Vector3 farPos = new Vector3(100f, 100f, 0f);
		protected Vector3 to_pos = Vector3.zero;
		/// <summary>
		/// Seconds between ResetTarget calls; Update reloads reset_target_timer with it.
		/// </summary>
		protected float reset_target_time = 1f;
		/// <summary>
		/// Delay before any AI runs; it only counts down on master-client frames that pass the
		/// earlier guards.
		/// </summary>
		float born_anim_timer = 0.5f;

		protected override void Start()
		{
			base.Start();
			StageChangedSub.getSingleton().addObserver(this);
			animator = GetComponent<Animator>();
			// Unlike ResetOwner, this lookup assumes the owner's view exists.
			EntityToken entityToken = new EntityToken(photonView.instantiationData);
			owner = PhotonView.Find(entityToken.sync_view_id).GetComponent<Hero>();
			m_teamType = owner.MyTeamType;
			SyncNoumenonPosLerpFactor = 9f;
			// In PVP mode the body gets an outline whose colour is the owner's team value cast to
			// the outline colour enum.
			if (ddSystem.pvpMgr.getIsPVPMode == true)
			{
				if (null != NoumenonTransform)
				{
					Outline outline = NoumenonTransform.gameObject.AddComponent<Outline>();
					outline.color = (Outline.OutlineColorType)owner.MyTeamType;
					outline.owner_photonview = owner.photonView;
				}
				else
				{
					Debug.LogError(gameObject.name+" noumenon is empty");
				}
			}
		}

		public override void born()
		{
			base.born();
			if (bornDialog.Count > 0)
			{
				Talking(bornDialog[GameSettingMgr.singleton.language]);
			}
		}

		protected override void Update()
		{
			base.Update();
			// Only the master client steers the ghost; other clients skip the AI.
			if (isWatingDestroySelf == true)
			{
				return;
			}
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			if (!photonView.isActived)
			{
				return;
			}
			if (owner == null)
			{
				return;
			}
			if (!IsAlive)
			{
				return;
			}

			if (null == ddSystem.stageCtrl.cur_stage)
			{
				return;
			}
			monster_layer = ddSystem.stageCtrl.cur_stage.monster_layer;
			hero_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
			if (born_anim_timer > 0f)
			{
				born_anim_timer -= Time.deltaTime;
				return;
			}

			// While the born state plays, no targeting or movement happens.
			if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.born"))
			{
				return;
			}

			if (target != null)
			{
				// Zeroing the timer makes the next frame's countdown drop to zero or below, so
				// ResetTarget runs at once instead of up to a second later.
				if (!target.GetComponent<Creature>().IsAlive)
				{
					target = null;
					reset_target_timer = 0f;
					return;
				}
			}

			// With reset_target_time at 1, targeting is refreshed about once a second, while Move
			// still runs every frame.
			reset_target_timer -= Time.deltaTime;
			if (reset_target_timer <= 0f)
			{
				reset_target_timer = reset_target_time;

				ResetTarget();
			}
			Move();
		}

		public void onNotify(ObEvent obEvent)
		{
			switch (obEvent.type)
			{
				case ObEventType.StageChanged:
					// Both stage changes and Reborn set ResetSyncPosTimer before NewStage moves
					// the body.
					ResetSyncPosTimer = LastFlyEndInertia_time;
					NewStage();
					break;
				default:
					break;
			}
		}

		public override void BeAttacked()
		{
			base.BeAttacked();
			animator.CrossFade("beAttackedA", LastFlyEndInertia_time);
		}

		public override void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage, float fellDownHeight = 0.8F)
		{
			// A hit on a ghost that is already dead goes straight to die, skipping the base
			// hard-value handling.
			if (IsAlive)
			{
				base.HardValueHandle(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
			}
			else
			{
				die();
			}
		}

		/// <summary>
		/// Knockdowns are replaced by the plain hit reaction, so the ghost never falls over.
		/// </summary>
		protected override void FellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8F)
		{
			BeAttacked();
		}

		public override void die()
		{
			base.die();
			animator.CrossFade("die", LastFlyEndInertia_time);
			// Hide runs after the die animation starts and moves the body out of view after two
			// seconds.
			StartCoroutine(Hide());
		}

		IEnumerator Hide()
		{
			yield return new WaitForSeconds(2.0F);
			transform.localPosition = farPos;
		}

		/// <summary>
		/// Empty hooks; Update calls them, and subclasses define the behaviour.
		/// </summary>
		protected virtual void Move()
		{
		}

		protected virtual void ResetTarget()
		{
		}

		/// <summary>
		/// Subclasses call this first, then restore their stats. If the ghost was dead, born
		/// restarts from frame 0 and the collider is re-enabled; on the owning client the
		/// GhostArmour treasure from the owner's bag is reported as triggered.
		/// </summary>
		protected virtual void NewStage()
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			if (owner == null)
			{
				return;
			}
			transform.position = owner.transform.position;
			changeDir(owner.getDir());
			if (!IsAlive)
			{
				GetComponent<Animator>().Play("born", 0, 0);
				m_NoumenonTransform.GetComponent<Collider2D>().enabled = true;
				if (owner.IsOwner)
				{
					BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger((Props)bagSystem.GetTreasureByType(Props.TreasureCategory.GhostArmour));
				}
			}
		}

		public void Reborn()
		{
			ResetSyncPosTimer = LastFlyEndInertia_time;
			NewStage();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ClearSelfFromSub();
		}

		protected void ChangeOwnerToNull()
		{
			owner = null;
		}

		/// <summary>
		/// Assigns the owner only when the view can still be found, so a failed lookup leaves owner
		/// as it was.
		/// </summary>
		protected void ResetOwner()
		{
			EntityToken entityToken = new EntityToken(photonView.instantiationData);
			if (PhotonView.Find(entityToken.sync_view_id) != null)
			{
				owner = PhotonView.Find(entityToken.sync_view_id).GetComponent<Hero>();
			}
		}

		/// <summary>
		/// Also called from OnDestroy, so the stage-change subject stops notifying a destroyed
		/// ghost.
		/// </summary>
		public void ClearSelfFromSub()
		{
			StageChangedSub.getSingleton().removeObserver(this);
		}
	}
}
