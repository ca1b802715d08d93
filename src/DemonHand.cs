/*
 * Charges up demon strength on the owner's hands. Update waits until all clients have loaded, the
 * photonView is active, and the prop is picked up and owned. While the owner lacks the state, is
 * alive and is not attacking, a timer fills; past cd_time it grants the state, attaches a
 * devilPower_prefab copy to each hand and shows the hand effects. When the owner's flag turns from
 * true to false, the copies are destroyed and the effects are hidden.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class DemonHand : PropTreasure
	{
		public GameObject devilPower_prefab;

		private GameObject devilPower_obj_rhand;

		private GameObject devilPower_obj_lhand;

		/// <summary>
		/// Value of the flag on the previous frame; comparing it with the current one detects when
		/// the flag turns from true to false.
		/// </summary>
		private bool lastFrame_hero_isDemonStrength;

		private HeroAnim heroAnim;

		private Transform owner_lHand_effect;

		private Transform owner_rHand_effect;

		private float cd_time = 3f;

		/// <summary>
		/// Starts equal to cd_time, so the first eligible frame already passes the check and grants
		/// strength right after pickup.
		/// </summary>
		private float cd_timer = 3f;

		protected override void Start()
		{
			base.Start();
		}

		private void Update()
		{
			// requires prop to be owned and enabled
			if (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
			{
				return;
			}
			if (!this.photonView.isActived)
			{
				return;
			}
			if (!this.props.isPickup)
			{
				return;
			}
			if (this.props.owner == null)
			{
				return;
			}
			// if lost IsGainDemonStrength
			if (!this.props.owner.IsGainDemonStrength && this.lastFrame_hero_isDemonStrength)
			{
				// Runs only on the frame the flag turns false; clearing the flag is done outside
				// this class.
				this.OnEventLoseDemonStrength();
			}
			this.lastFrame_hero_isDemonStrength = this.props.owner.IsGainDemonStrength;
			// The timer pauses rather than resets while the owner is attacking or dead; for
			// example 2 seconds of charge are kept through an attack.
			if (!this.props.owner.IsGainDemonStrength && this.props.owner.IsAlive && !this.heroAnim.isCommonAttack() && !this.heroAnim.isJumpAttack())
			{
				this.cd_timer += Time.deltaTime;
				if (this.cd_timer > this.cd_time)
				{
					this.cd_timer = 0f;
					this.OnEventGainDemonStrength();
				}
			}
		}

		[PunRPC]
		protected void OnEventLoseDemonStrength()
		{
			if (this.devilPower_obj_rhand != null)
			{
				UnityEngine.Object.Destroy(this.devilPower_obj_rhand);
			}
			if (this.devilPower_obj_lhand != null)
			{
				UnityEngine.Object.Destroy(this.devilPower_obj_lhand);
			}
			if (this.owner_lHand_effect != null)
			{
				this.owner_lHand_effect.gameObject.SetActive(false);
			}
			if (this.owner_rHand_effect != null)
			{
				this.owner_rHand_effect.gameObject.SetActive(false);
			}
		}

		[PunRPC]
		protected void OnEventGainDemonStrength()
		{
			// Setting the flag here stops Update from charging, and lastFrame records true on the
			// next frame.
			this.props.owner.IsGainDemonStrength = true;
			this.devilPower_obj_rhand = UnityEngine.Object.Instantiate(this.devilPower_prefab);
			// The owner needs noumenon/Rhand and noumenon/Lhand children, because the parenting
			// lines use what Find returns.
			Transform transform = this.props.owner.transform.Find("noumenon/Rhand");
			this.devilPower_obj_rhand.transform.parent = transform.transform;
			Vector3 localPosition = Vector3.zero;
			// Both copies sit at the hand origin, offset 0.1 back on z.
			localPosition.z = -0.1f;
			this.devilPower_obj_rhand.transform.localPosition = localPosition;
			
			this.devilPower_obj_lhand = UnityEngine.Object.Instantiate(this.devilPower_prefab);
			Transform transform2 = this.props.owner.transform.Find("noumenon/Lhand");
			this.devilPower_obj_lhand.transform.parent = transform2.transform;
			localPosition = Vector3.zero;
			localPosition.z = -0.1f;
			this.devilPower_obj_lhand.transform.localPosition = localPosition;
			if (this.owner_lHand_effect != null)
			{
				this.owner_lHand_effect.gameObject.SetActive(true);
			}
			if (this.owner_rHand_effect != null)
			{
				this.owner_rHand_effect.gameObject.SetActive(true);
			}
			if (this.props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
			}
		}

		protected override void PickUp()
		{
			base.PickUp();
			// These cached references are used by Update and by both event methods, so PickUp must
			// run before Update gets past its owner checks.
			this.heroAnim = this.props.owner.GetComponent<HeroAnim>();
			this.owner_lHand_effect = this.props.owner.transform.Find("noumenon/Lhand/spEffectLhand");
			this.owner_rHand_effect = this.props.owner.transform.Find("noumenon/Rhand/spEffectRhand");
		}
	}
}
