/*
 * Shows demon wings on the owner during flight. Pickup registers the component as
 * owner.demonWings. Trigger, or the matching OnEventTriggerOn, creates the wing object once under
 * the owner's NoumenonTransform and plays openWing. They also fire the passive trigger and award
 * the See_me_fly achievement to the local owner. TriggerEnd sends a Photon RPC that blends every
 * client to closeWing, and Update also forces closeWing about once a second while the owner is not
 * jumping.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class DemonWings : PropTreasure
	{
		public GameObject wings_obj_preafb;

		private Animator wings_anim;

		public float jumpHeight_percent = 1.5f;

		/// <summary>
		/// Starts at zero, so the first Update after pickup checks at once.
		/// </summary>
		private float check_close_anim_timer;

		private void Update()
		{
			if (!this.props.isPickup)
			{
				return;
			}
			if (this.props.owner == null)
			{
				return;
			}
			this.check_close_anim_timer -= Time.deltaTime;
			// Checks once per second, so the wings can stay open up to about a second after
			// landing.
			if (this.check_close_anim_timer < 0f)
			{
				this.check_close_anim_timer = 1f;
				if (!this.props.owner.IsJumping && this.wings_anim != null)
				{
					this.wings_anim.Play("closeWing");
				}
			}
		}

		protected override void PickUp()
		{
			base.PickUp();
			this.props.owner.demonWings = this;
		}

		public void Trigger()
		{
			if (this.props.owner == null)
			{
				return;
			}
			// The wing object is created on the first call and reused after that; the prefab must
			// carry Entity and Animator components.
			if (this.wings_anim == null)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(this.wings_obj_preafb);
				gameObject2.transform.parent = this.props.owner.NoumenonTransform;
				gameObject2.transform.localPosition = new Vector3(-0.31f, -0.31f, 0f);
				gameObject2.GetComponent<Entity>().changeDir(1);
				this.wings_anim = gameObject2.GetComponent<Animator>();
			}
			this.wings_anim.gameObject.SetActive(true);
			this.wings_anim.Play("openWing");
			// trigger anim
			if (this.props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
			}
			if (this.props.owner.IsOwner)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.See_me_fly);
			}
		}

		/// <summary>
		/// Performs the same steps as Trigger.
		/// </summary>
		protected void OnEventTriggerOn()
		{
			if (this.props.owner == null)
			{
				return;
			}
			// instantiate wings
			if (this.wings_anim == null)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(this.wings_obj_preafb);
				gameObject2.transform.parent = this.props.owner.NoumenonTransform;
				gameObject2.transform.localPosition = new Vector3(-0.31f, -0.31f, 0f);
				gameObject2.GetComponent<Entity>().changeDir(1);
				this.wings_anim = gameObject2.GetComponent<Animator>();
			}
			this.wings_anim.gameObject.SetActive(true);
			this.wings_anim.Play("openWing");
			// trigger anim
			if (this.props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
			}
			if (this.props.owner.IsOwner)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.See_me_fly);
			}
		}

		public void TriggerEnd()
		{
			// PhotonTargets.All runs the close on every client, including this one.
			this.photonView.RPC("OnEventTriggerEnd", PhotonTargets.All, new object[0]);
		}

		[PunRPC]
		protected void OnEventTriggerEnd()
		{
			if (this.wings_anim != null)
			{
				// Blends over 0.1 seconds, whereas Update switches with Play.
				this.wings_anim.CrossFade("closeWing", 0.1f);
			}
		}
	}
}
