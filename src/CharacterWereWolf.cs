/*
 * Turns a networked hero into a werewolf for a set time: the wolf object finds its hero through
 * instantiation data, hides the hero's sprites and follows the hero each frame, and takes over the
 * hero's input. On the owning client, Update mirrors the hero's animator into the wolf animator,
 * picks move or run speed, and counts down `duration` until an RPC tells all clients to restore
 * the hero. `OnPhotonSerializeView` sends the owner's current wolf animator state, and other
 * clients cross-fade to it. Changes of animation state refill the attack's DamageInfo. Attack,
 * stage-change and stage-changed subjects notify the object, which unsubscribes on recovery and on
 * destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class CharacterWereWolf : Entity, Observer
	{
		public CharacterWereWolf()
		{
		}

		/// <summary>
		/// Reports the linked hero's ping once the hero is known, and the Entity's own value before
		/// that.
		/// </summary>
		public override int SelfPing
		{
			get
			{
				if (this.hero != null)
				{
					return this.hero.SelfPing;
				}
				return base.SelfPing;
			}
		}

		/// <summary>
		/// Wraps the base entity_state in a CreatureAnimalStatePun. Update and
		/// OnPhotonSerializeView cast entity_state to that type, so this must run first.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.entity_state = new CreatureAnimalStatePun(this.entity_state);
		}

		/// <summary>
		/// Parents the wolf under the current stage's other_layer, caches the wolf animator and its
		/// first state for change detection, takes the first pick-up dialog entry, and subscribes
		/// to the three subjects that onNotify handles. Linking to the hero is left to a coroutine
		/// because the hero's view may not exist yet.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			base.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
			this.wolf_animator = base.GetComponent<Animator>();
			this.lastFrame_wolf_animState = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			this.pickUpDialog = NpcDialogCtrl.Instance.wolf_pick_dialog[0];
			CharacterAttackSub.GetInstance().addObserver(this);
			BeforeStageChangeSub.getInstance().addObserver(this);
			StageChangedSub.getSingleton().addObserver(this);
			base.StartCoroutine(this.DelayToGetPhotonView());
		}

		/// <summary>
		/// Reads the hero's view id from this object's instantiation data, then polls once per
		/// frame until that PhotonView can be found. Only after that are setup, the PvP outline and
		/// the blink sprite list done, and isInit set, which lets Update destroy the wolf if the
		/// hero later disappears.
		/// </summary>
		private IEnumerator DelayToGetPhotonView()
		{
			EntityToken entity_token = new EntityToken(this.photonView.instantiationData);
			PhotonView p_view = PhotonView.Find(entity_token.sync_view_id);
			while (null == p_view)
			{
				yield return new WaitForEndOfFrame();
				p_view = PhotonView.Find(entity_token.sync_view_id);
			}
			this.hero = p_view.GetComponent<Hero>();
			this.hero.SetCharacterWerewolf(base.gameObject);
			this.setup(this.hero);
			if (ddSystem.pvpMgr.getIsPVPMode)
			{
				if (null != this.NoumenonTransform)
				{
					Outline s = this.NoumenonTransform.gameObject.AddComponent<Outline>();
					s.color = (Outline.OutlineColorType)this.hero.MyTeamType;
					s.owner_photonview = this.hero.photonView;
				}
				else
				{
					Debug.LogError(base.gameObject.name + " noumenon is empty");
				}
			}
			this.GetSpriteRender();
			this.isInit = true;
			yield break;
		}

		/// <summary>
		/// Links the wolf to hero h. It records every SpriteRenderer under the hero, and separately
		/// the ones enabled now, so that recovery re-enables only those. It places the wolf on the
		/// hero, matches facing, spawns a summon effect just below, hides the weapon and grants an
		/// achievement to the owner. Setting isWolfStart is what turns on following, input and
		/// sprite hiding.
		/// </summary>
		public void setup(Hero h)
		{
			this.hero = h;
			this.hero_animator = h.GetComponent<Animator>();
			this.heroAnim = h.GetComponent<HeroAnim>();
			this.sr_list = new List<SpriteRenderer>();
			this.sr_all_list = new List<SpriteRenderer>();
			this.setup_sr_list(h.transform);
			this.isWolfStart = true;
			base.transform.position = this.hero.transform.position;
			this.changeDir(this.hero.getDir());
			DDSystem component = GameObject.Find("system").GetComponent<DDSystem>();
			GameObject effectByName = component.effectsMgr.getEffectByName("summon_effect");
			Vector3 position = base.transform.position;
			position.y -= 0.1f;
			effectByName.transform.position = position;
			this.hero.GetComponent<HumanAppearance>().HideWeapon();
			if (this.IsOwner)
			{
				component.achievementMgr.GainAchievement(AchievementType.Full_Moon);
			}
		}

		/// <summary>
		/// Runs every frame on all clients. Order matters here: following the hero comes first,
		/// then owner-only animation and timer logic, then smoke effects. State-change detection
		/// for damage comes next, then the to_move reset, and syncing of the animator state comes
		/// last.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			// A null hero before isInit means the link is not made yet. After isInit it means the
			// hero is gone, so the wolf removes itself.
			if (this.hero == null)
			{
				if (this.isInit)
				{
					this.DestorySelf();
				}
				return;
			}
			if (this.isWolfStart)
			{
				// The wolf sits 0.05 below the hero's position. Its body's local y is kept 0.244
				// above the hero's body, so it follows the hero's jumps.
				Vector3 pos = this.hero.transform.position;
				pos.y -= 0.05f;
				base.transform.position = pos;
				this.changeDir(this.hero.getDir());
				Vector3 localPosition = this.hero.transform.Find("noumenon").localPosition;
				Vector3 localPosition2 = base.transform.Find("noumenon").localPosition;
				localPosition2.y = localPosition.y + this.hero_and_wolf_noumenon_diff_y;
				base.transform.Find("noumenon").localPosition = localPosition2;
			}
			if (this.IsOwner && !this.isWolfOver && this.isWolfStart)
			{
				AnimatorStateInfo currentAnimatorStateInfo = this.hero_animator.GetCurrentAnimatorStateInfo(0);
				AnimatorStateInfo currentAnimatorStateInfo2 = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
				AnimatorStateInfo nextAnimatorStateInfo = this.wolf_animator.GetNextAnimatorStateInfo(0);
				AnimatorStateInfo nextAnimatorStateInfo2 = this.hero_animator.GetNextAnimatorStateInfo(0);
				// Movement is detected by comparing with last frame's position. Moving from idle
				// starts the wolf's and hero's move animations, unless a special action is queued
				// or the hero can't move, is being hit or is falling.
				if (this.lastFrame_pos != base.transform.position)
				{
					if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.idle") && nextAnimatorStateInfo.fullPathHash != Animator.StringToHash("Base Layer.specialAction") && this.heroAnim.IsCanMove() && nextAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.beAttackedA") && nextAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.beAttackedB") && nextAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.fellDown"))
					{
						this.wolf_animator.Play("move");
						this.heroAnim.move();
					}
				}
				else if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.move") || currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.run"))
				{
					if (!this.wolf_animator.IsInTransition(0))
					{
						this.wolf_animator.CrossFade("idle", 0.1f);
					}
				}
				// wolf_move_timer builds up while moving. After 1 s of move the wolf cross-fades
				// to run. In run it keeps rising until it is at least 1.5. Otherwise it decays at
				// twice the rate, so 1.5 drains in about 0.75 s.
				if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.move"))
				{
					this.wolf_move_timer += Time.deltaTime;
					if (this.wolf_move_timer > 1f && !this.wolf_animator.IsInTransition(0))
					{
						this.wolf_animator.CrossFade("run", 0.1f);
					}
				}
				else if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.run"))
				{
					if (this.wolf_move_timer < 1.5f)
					{
						this.wolf_move_timer += Time.deltaTime;
					}
				}
				else if (this.wolf_move_timer > 0f)
				{
					this.wolf_move_timer -= Time.deltaTime * 2f;
				}
				// Speed scales from 70% at timer 0 to 100% at timer 1. At 1.5 it is about 115%.
				// Example: wolf_move_speed 0.02 gives 0.014, 0.02 and 0.023.
				float t = this.wolf_move_timer / 1f;
				this.wolf_true_speed = (0.7f + 0.3f * t) * this.wolf_move_speed;
				// When the hero starts a jump, the wolf jumps too, unless it is already heading
				// into jump or jump_attack.
				if (nextAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.jump"))
				{
					if (nextAnimatorStateInfo.fullPathHash != Animator.StringToHash("Base Layer.jump"))
					{
						if (nextAnimatorStateInfo.fullPathHash != Animator.StringToHash("Base Layer.jump_attack"))
						{
							this.wolf_animator.Play("jump");
						}
					}
				}
				// Once the hero is back in idle or move, a wolf still in jump, jump_attack_end or
				// fellDown is snapped to idle.
				if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
				{
					if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.jump"))
					{
						this.wolf_animator.Play("idle");
					}
				}
				if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
				{
					if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.jump_attack_end"))
					{
						this.wolf_animator.Play("idle");
					}
				}
				if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
				{
					if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.fellDown"))
					{
						this.wolf_animator.Play("idle");
					}
				}
				// Death, falling and being hit are copied from hero to wolf, with the first match
				// winning. A fall also starts the blink after 0.4 s.
				if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.die") && currentAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.die"))
				{
					this.wolf_animator.Play("die");
				}
				else if (nextAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.fellDown") && nextAnimatorStateInfo.fullPathHash != Animator.StringToHash("Base Layer.fellDown"))
				{
					this.wolf_animator.CrossFade("fellDown", 0.1f);
					base.StartCoroutine(this.Lie(0.4f));
				}
				else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA") && currentAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.beAttackedA"))
				{
					this.wolf_animator.Play("beAttackedA");
				}
				else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB") && currentAnimatorStateInfo2.fullPathHash != Animator.StringToHash("Base Layer.beAttackedB"))
				{
					this.wolf_animator.Play("beAttackedB");
				}
				if (!this.wolf_animator.IsInTransition(0))
				{
					// Revival: a fallen wolf cross-fades to revive when the hero revives, but only
					// if no transition is running.
					if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.revive"))
					{
						if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.fellDown"))
						{
							this.wolf_animator.CrossFade("revive", 0.1f);
						}
					}
				}
				// In the special-status PvP mode with the Wolf status, the form has no time limit,
				// so the timer is skipped.
				bool flag = true;
				if (GameSettingMgr.singleton.gameMode == GameMode.PVP_SpecialStatus)
				{
					if (ddSystem.pvpMgr.pvpMode is PVPSpecialStatusMode)
					{
						PVPSpecialStatusMode.StatusType statusType = ((PVPSpecialStatusMode)ddSystem.pvpMgr.pvpMode).GetStatusType();
						if (statusType == PVPSpecialStatusMode.StatusType.Wolf)
						{
							flag = false;
						}
					}
				}
				if (flag)
				{
					// In PvE, while more than 10 s remain, the monster layer is checked once a
					// second. If no living Monster is found, wolf_timer jumps to duration - 8.
					// Example: duration 30 and timer 5 becomes 22, so the form ends 8 s later.
					if (GameSettingMgr.singleton.gameMode == GameMode.PVE && this.duration - this.wolf_timer > 10f)
					{
						this.check_enemiesOver_timer -= Time.deltaTime;
						if (this.check_enemiesOver_timer < 0f)
						{
							this.check_enemiesOver_timer = 1f;
							bool flag2 = true;
							for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
							{
								Monster component = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<Monster>();
								if (null != component)
								{
									if (component.IsAlive)
									{
										flag2 = false;
										break;
									}
								}
							}
							if (flag2)
							{
								this.wolf_timer = this.duration - 8f;
							}
						}
					}
					this.wolf_timer += Time.deltaTime;
					// Expiry waits for idle, move or run, so an attack or fall is never cut off.
					// The RPC then fires again on each such frame until isWolfOver is set.
					if (this.wolf_timer > this.duration)
					{
						if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.move") || currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.run"))
						{
							this.photonView.RPC("RpcRecoverHero", PhotonTargets.All, new object[0]);
						}
					}
				}
			}
			// Dust puffs are spawned at random intervals: 0.2 to 0.4 s while moving and 0.1 to 0.2
			// s while running.
			if (!this.isWolfOver && this.isWolfStart)
			{
				this.move_smoke_timer -= Time.deltaTime;
				if (this.move_smoke_timer < 0f)
				{
					AnimatorStateInfo currentAnimatorStateInfo3 = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
					if (currentAnimatorStateInfo3.fullPathHash == Animator.StringToHash("Base Layer.move"))
					{
						this.move_smoke_timer = UnityEngine.Random.Range(0.2f, 0.4f);
						GameObject effectByName = ddSystem.effectsMgr.getEffectByName("movingEffect", base.transform.localPosition, 5);
						effectByName.transform.localPosition = base.transform.localPosition;
					}
					else if (currentAnimatorStateInfo3.fullPathHash == Animator.StringToHash("Base Layer.run"))
					{
						this.move_smoke_timer = UnityEngine.Random.Range(0.1f, 0.2f);
						GameObject effectByName2 = ddSystem.effectsMgr.getEffectByName("runningEffect", base.transform.localPosition, 5);
						effectByName2.transform.localPosition = base.transform.localPosition;
					}
				}
			}
			// setDamageInfo runs only on the frame the wolf's animator state changes. Each attack
			// state therefore gets its own damage values once.
			if (this.lastFrame_wolf_animState.fullPathHash != this.wolf_animator.GetCurrentAnimatorStateInfo(0).fullPathHash)
			{
				this.setDamageInfo();
			}
			this.lastFrame_wolf_animState = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			// Clears the to_move flag 0.15 s after the last direction input. HandleInput keeps
			// renewing it while keys are held.
			if (this.reset_to_move_timer > 0f)
			{
				this.reset_to_move_timer -= Time.deltaTime;
				if (this.reset_to_move_timer <= 0f)
				{
					this.wolf_animator.SetBool("to_move", false);
					this.reset_to_move_timer = 0f;
				}
			}
			this.lastFrame_pos = base.transform.position;
			CreatureAnimalStatePun creatureAnimalStatePun = (CreatureAnimalStatePun)this.entity_state;
			// Non-owners do not run the logic above. They cross-fade to the state received over
			// the network, but only when not in a transition and the state differs. A received
			// fall also starts the blink with no delay.
			if (!this.IsOwner)
			{
				if (!this.wolf_animator.IsInTransition(0))
				{
					if (this.wolf_animator.GetCurrentAnimatorStateInfo(0).fullPathHash != creatureAnimalStatePun.animator_cur_state)
					{
						this.wolf_animator.CrossFade(creatureAnimalStatePun.animator_cur_state, 0.05f);
						if (creatureAnimalStatePun.animator_cur_state == Animator.StringToHash("Base Layer.idle"))
						{
							return;
						}
						if (creatureAnimalStatePun.animator_cur_state == Animator.StringToHash("Base Layer.fellDown"))
						{
							this.wolf_animator.CrossFade(creatureAnimalStatePun.animator_cur_state, 0.05f);
							base.StartCoroutine(this.Lie(0f));
							return;
						}
						if (creatureAnimalStatePun.animator_cur_state == Animator.StringToHash("Base Layer.move"))
						{
							this.wolf_animator.CrossFade(creatureAnimalStatePun.animator_cur_state, 0.05f);
							return;
						}
					}
				}
			}
			else
			{
				// The owner publishes its state. During a transition it publishes the destination,
				// so remote clients aim for where the animator is going.
				AnimatorStateInfo animatorStateInfo = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
				AnimatorStateInfo nextAnimatorStateInfo3 = this.wolf_animator.GetNextAnimatorStateInfo(0);
				if (this.wolf_animator.IsInTransition(0))
				{
					if (creatureAnimalStatePun.animator_cur_state != nextAnimatorStateInfo3.fullPathHash)
					{
						creatureAnimalStatePun.animator_cur_state = nextAnimatorStateInfo3.fullPathHash;
					}
				}
				else if (creatureAnimalStatePun.animator_cur_state != animatorStateInfo.fullPathHash)
				{
					creatureAnimalStatePun.animator_cur_state = animatorStateInfo.fullPathHash;
				}
			}
		}

		/// <summary>
		/// Waits delay_time, then blinks for about 1.7 s: alpha 0.18 for 0.06 s, then fully opaque
		/// for 0.25 s, in turn. It ends by restoring the stored colours.
		/// </summary>
		private IEnumerator Lie(float delay_time = 0.4f)
		{
			yield return new WaitForSeconds(delay_time);
			float invincible_timer = 0f;
			float alpha = 0.18f;
			float change_timer = 0f;
			bool isHide = true;
			this.SetSpriteRenderAlpha(alpha);
			while (invincible_timer <= 1.7f)
			{
				invincible_timer += Time.deltaTime;
				change_timer += Time.deltaTime;
				if (!isHide && change_timer >= 0.25f)
				{
					alpha = 0.18f;
					isHide = true;
					change_timer = 0f;
					this.SetSpriteRenderAlpha(alpha);
				}
				else if (isHide && change_timer >= 0.06f)
				{
					alpha = 1f;
					isHide = false;
					change_timer = 0f;
					this.SetSpriteRenderAlpha(alpha);
				}
				yield return new WaitForEndOfFrame();
			}
			this.RecoverSpriteRenderAlpha();
			yield break;
		}

		/// <summary>
		/// Uses the colour saved for each renderer with only alpha replaced, so repeated calls
		/// don't build on earlier values. Destroyed renderers are skipped.
		/// </summary>
		private void SetSpriteRenderAlpha(float alpha)
		{
			for (int i = 0; i < this.spriteRenderList.Count; i++)
			{
				SpriteRenderer spriteRenderer = this.spriteRenderList[i];
				Color color = this.original_color_list[i];
				color.a = alpha;
				if (null != spriteRenderer)
				{
					spriteRenderer.color = color;
				}
			}
		}

		/// <summary>
		/// Puts back the colours recorded by GetSpriteRender. It does nothing if that list was
		/// never built.
		/// </summary>
		private void RecoverSpriteRenderAlpha()
		{
			if (this.spriteRenderList == null)
			{
				return;
			}
			for (int i = 0; i < this.spriteRenderList.Count; i++)
			{
				SpriteRenderer spriteRenderer = this.spriteRenderList[i];
				Color color = this.original_color_list[i];
				if (null != spriteRenderer)
				{
					spriteRenderer.color = color;
				}
			}
		}

		/// <summary>
		/// Collects the wolf's own renderers for blinking, leaving out effects, shadows, dialogs,
		/// UI, hair and face features. Each renderer's current colour is stored at the same index
		/// so it can be restored.
		/// </summary>
		private void GetSpriteRender()
		{
			this.spriteRenderList = new List<SpriteRenderer>();
			this.original_color_list = new List<Color>();
			SpriteRenderer[] componentsInChildren = base.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in componentsInChildren)
			{
				if (!spriteRenderer.transform.name.Contains("effect") && !spriteRenderer.transform.name.Contains("Effect") && !spriteRenderer.transform.name.Contains("shadow") && !spriteRenderer.transform.name.Contains("dialog") && !spriteRenderer.transform.name.Equals("hair") && !spriteRenderer.transform.name.Equals("faceFeature") && !spriteRenderer.transform.name.Contains("UI"))
				{
					this.spriteRenderList.Add(spriteRenderer);
					this.original_color_list.Add(spriteRenderer.color);
				}
			}
		}

		/// <summary>
		/// Adds one int, the wolf animator state hash, to the base stream. The owner writes the
		/// value that Update sets, and others read it into the shared state object.
		/// </summary>
		public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream, info);
			if (stream.isWriting)
			{
				CreatureAnimalStatePun creatureAnimalStatePun = (CreatureAnimalStatePun)this.entity_state;
				stream.SendNext(creatureAnimalStatePun.animator_cur_state, int.MinValue, int.MaxValue, 1f);
			}
			else
			{
				CreatureAnimalStatePun creatureAnimalStatePun2 = (CreatureAnimalStatePun)this.entity_state;
				creatureAnimalStatePun2.animator_cur_state = (int)stream.ReceiveNext();
			}
		}

		/// <summary>
		/// Handles input only between setup and recovery. Movement and jumping are applied only in
		/// idle, move, run and the jump states. The animation-flag, attack, special and pick-up
		/// handling below still runs in any state.
		/// </summary>
		public void HandleInput(InputController.KeyType input)
		{
			if (!this.isWolfStart)
			{
				return;
			}
			if (this.isWolfOver)
			{
				return;
			}
			AnimatorStateInfo currentAnimatorStateInfo = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.run") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump_attack") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump_attack_end"))
			{
				switch (input)
				{
				case InputController.KeyType.Up:
					// Movement is added to the hero's move handler, not to the wolf; the wolf then
					// follows the hero in Update. needTurn is set when the new x offset points
					// against the hero's facing.
					this.hero.moveHandler.offset_y += this.wolf_true_speed;
					break;
				case InputController.KeyType.Down:
					this.hero.moveHandler.offset_y -= this.wolf_true_speed;
					break;
				case InputController.KeyType.Left:
					this.hero.moveHandler.offset_x -= this.wolf_true_speed;
					if (this.hero.moveHandler.offset_x < 0f && this.hero.getDir() > 0)
					{
						this.hero.moveHandler.needTurn = true;
					}
					else
					{
						this.hero.moveHandler.needTurn = false;
					}
					break;
				case InputController.KeyType.Right:
					this.hero.moveHandler.offset_x += this.wolf_true_speed;
					if (this.hero.moveHandler.offset_x > 0f && this.hero.getDir() < 0)
					{
						this.hero.moveHandler.needTurn = true;
					}
					else
					{
						this.hero.moveHandler.needTurn = false;
					}
					break;
				// A wolf jump goes 1.3 high over 0.65 s, but only if the hero isn't talking or
				// already jumping and its animation accepts the jump.
				case InputController.KeyType.Jump:
					if (!this.hero.m_isTalking)
					{
						if (!this.hero.IsJumping)
						{
							if (this.hero.GetComponent<HeroAnim>().jump())
							{
								this.hero.SetOnceJumpHeightAndTime(1.3f, 0.65f);
								this.hero.Jump();
							}
						}
					}
					break;
				}
			}
			switch (input)
			{
			case InputController.KeyType.Up:
			case InputController.KeyType.Down:
			case InputController.KeyType.Left:
			case InputController.KeyType.Right:
				this.wolf_animator.SetBool("to_move", true);
				this.reset_to_move_timer = 0.15f;
				break;
			case InputController.KeyType.Attack:
				if (!this.hero.m_isTalking)
				{
					// With combo input enabled, attacks closer than attackInterval (0.25 s of real
					// time) apart are dropped, and the time is recorded only for accepted attacks.
					if (GameSettingMgr.singleton.isUseCombo && Time.realtimeSinceStartup - this.attackIntervalTimer < this.attackInterval)
					{
						return;
					}
					this.attackA();
					this.attackIntervalTimer = Time.realtimeSinceStartup;
				}
				break;
			case InputController.KeyType.SP_ATK:
				if (!this.hero.m_isTalking)
				{
					this.SP_Attack();
					this.wolf_animator.SetBool("sp_over", true);
				}
				break;
			// While transformed, the wolf can't pick things up. The hero instead says the pick-up
			// line in the current language when an item is in focus.
			case InputController.KeyType.PickUp:
				if (this.hero.FocusItemOnGround != null || this.hero.FocusSceneItem != null)
				{
					this.hero.Talking(this.pickUpDialog[GameSettingMgr.singleton.language], true, false, false);
				}
				break;
			}
		}

		/// <summary>
		/// Moves through the attack chain by animator state. Run leads to dashAttack, idle or move
		/// to attackA, and jump to jump_attack. Inside attackA and attackAA, the next link's bool
		/// is set and the one after is cleared. Calls made during a transition are ignored.
		/// </summary>
		public void attackA()
		{
			if (this.wolf_animator.IsInTransition(0))
			{
				return;
			}
			AnimatorStateInfo currentAnimatorStateInfo = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			this.wolf_animator.SetBool("to_sp", false);
			if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
			{
				this.wolf_animator.Play("dashAttack");
				this.wolf_animator.SetBool("a", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.dashAttack"))
			{
				this.wolf_animator.SetBool("a", true);
				this.wolf_animator.SetBool("a_aa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump_attack"))
			{
				this.wolf_animator.SetBool("a", true);
				this.wolf_animator.SetBool("a_aa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
			{
				this.wolf_animator.SetBool("a", true);
				this.wolf_animator.SetBool("a_aa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
			{
				this.wolf_animator.Play("attackA");
				// Update(0) makes the animator switch to attackA at once, so a second press in the
				// same frame sees attackA.
				this.wolf_animator.Update(0f);
				this.wolf_animator.SetBool("a_aa", false);
				this.wolf_animator.SetBool("attack_2_skill", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackA"))
			{
				this.wolf_animator.SetBool("a_aa", true);
				this.wolf_animator.SetBool("aa_aaa", false);
				this.wolf_animator.SetBool("attack_2_skill", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAA"))
			{
				this.wolf_animator.SetBool("aa_aaa", true);
				this.wolf_animator.SetBool("aaa_aaaa", false);
				this.wolf_animator.SetBool("attack_2_skill", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump"))
			{
				this.wolf_animator.Play("jump_attack");
				this.wolf_animator.SetBool("a", false);
			}
		}

		/// <summary>
		/// Starts the special action from idle, move or run, including while a transition to those
		/// states is running. From an attack or dash it sets to_sp so the animator chains into it.
		/// The a flag is cleared so a queued follow-up attack doesn't win.
		/// </summary>
		public void SP_Attack()
		{
			AnimatorStateInfo currentAnimatorStateInfo = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			AnimatorStateInfo nextAnimatorStateInfo = this.wolf_animator.GetNextAnimatorStateInfo(0);
			if (this.wolf_animator.IsInTransition(0))
			{
				if (nextAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || nextAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") || nextAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
				{
					this.wolf_animator.Play("specialAction");
				}
				return;
			}
			this.wolf_animator.SetBool("a", false);
			if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") || currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
			{
				this.wolf_animator.Play("specialAction");
				this.wolf_animator.CrossFade("specialAction", 0.1f);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackA"))
			{
				this.wolf_animator.SetBool("to_sp", true);
				this.wolf_animator.SetBool("a_aa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAA"))
			{
				this.wolf_animator.SetBool("to_sp", true);
				this.wolf_animator.SetBool("aa_aaa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAAA"))
			{
				this.wolf_animator.SetBool("to_sp", true);
				this.wolf_animator.SetBool("aaa_aaaa", false);
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.dashAttack"))
			{
				this.wolf_animator.SetBool("to_sp", true);
			}
		}

		/// <summary>
		/// Fills the wolf's damage object for the state just entered. Damage is (wolf_damage + hero
		/// Attack) times a per-move factor, truncated. Example with 20 + 30: attackA 45, attackAA
		/// 50, attackAAA 55, dashAttack 52, jump_attack 50, specialAction 40.
		/// </summary>
		private void setDamageInfo()
		{
			DamageInfo component = base.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// Critical is reset from the hero each time. On attackA and dashAttack, a hero with a
			// scabbard forces it to 100 and triggers the scabbard.
			component.critical = this.hero.propertiesInspector.critical;
			component.attacker_team_type = this.hero.MyTeamType;
			AnimatorStateInfo currentAnimatorStateInfo = this.wolf_animator.GetCurrentAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackA"))
			{
				if (null != this.hero.scabbard)
				{
					component.critical = 100;
					this.hero.scabbard.Trigger();
				}
				component.damage = (int)(((float)this.wolf_damage + (float)this.hero.Attribute.Attack) * 0.9f);
				component.damage_width = 0.5f;
				component.hard_value = 5;
				component.back_dis = 0.3f;
				component.attack_effect = "beScratch";
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAA"))
			{
				component.damage = (int)(((float)this.wolf_damage + (float)this.hero.Attribute.Attack) * 1f);
				component.damage_width = 0.6f;
				component.hard_value = 5;
				component.back_dis = 0.3f;
				component.attack_effect = "beScratch";
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAAA"))
			{
				component.damage = (int)(((float)this.wolf_damage + (float)this.hero.Attribute.Attack) * 1.1f);
				component.damage_width = 0.7f;
				component.hard_value = 25;
				component.back_dis = 0.5f;
				component.attack_effect = "beScratch";
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.dashAttack"))
			{
				if (null != this.hero.scabbard)
				{
					component.critical = 100;
					this.hero.scabbard.Trigger();
				}
				component.damage = (int)(((float)this.wolf_damage + (float)this.hero.Attribute.Attack) * 1.05f);
				component.damage_width = 0.7f;
				component.hard_value = 5;
				component.back_dis = 0.6f;
				component.attack_effect = "beScratch";
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump_attack"))
			{
				component.damage = (int)((float)this.wolf_damage + (float)this.hero.Attribute.Attack);
				component.damage_width = 0.5f;
				component.hard_value = 5;
				component.back_dis = 0.4f;
				component.attack_effect = "beScratch";
			}
			else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
			{
				component.damage = (int)(((float)this.wolf_damage + (float)this.hero.Attribute.Attack) * 0.8f);
				component.damage_width = 0.8f;
				component.hard_value = 4;
				component.back_dis = 0.3f;
				component.attack_effect = "blood_spread_effect";
			}
		}

		/// <summary>
		/// Passes the animation event's argument string unchanged to the hero's DashFront.
		/// </summary>
		[DoNotRenameAttribute]
		public void DashFront(string speed_duration)
		{
			this.hero.DashFront(speed_duration);
		}

		/// <summary>
		/// Hides the hero's sprites every frame after other updates, so anything the hero
		/// re-enables stays hidden. The dialog box, sign, head tips and PvP health bar are kept
		/// visible.
		/// </summary>
		private void LateUpdate()
		{
			if (!this.isWolfOver && this.isWolfStart)
			{
				for (int i = 0; i < this.sr_all_list.Count; i++)
				{
					SpriteRenderer spriteRenderer = this.sr_all_list[i];
					if (spriteRenderer != null && !spriteRenderer.transform.name.Equals("dialogBox") && !spriteRenderer.transform.name.Equals("sign") && !spriteRenderer.transform.name.Equals("UI_head_tips") && !spriteRenderer.transform.name.Equals("UI_pvp_hp"))
					{
						spriteRenderer.enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Walks the hero's hierarchy depth first. sr_all_list gets every SpriteRenderer; sr_list
		/// gets only those enabled at this moment, so recovery doesn't show parts that were hidden
		/// before.
		/// </summary>
		private void setup_sr_list(Transform t)
		{
			SpriteRenderer component = t.GetComponent<SpriteRenderer>();
			if (component != null)
			{
				this.sr_all_list.Add(component);
				if (component.enabled)
				{
					this.sr_list.Add(component);
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				this.setup_sr_list(child);
			}
		}

		/// <summary>
		/// Runs on every client. Except in the Wolf special-status mode, it ends the form:
		/// isWolfOver stops following, input and hiding, the hero's sprites, weapon and colours
		/// come back, and the wolf's children are switched off. The hero is released 0.3 s later.
		/// </summary>
		[PunRPC]
		protected void RpcRecoverHero()
		{
			bool flag = true;
			if (GameSettingMgr.singleton.gameMode == GameMode.PVP_SpecialStatus)
			{
				if (ddSystem.pvpMgr.pvpMode is PVPSpecialStatusMode)
				{
					PVPSpecialStatusMode.StatusType statusType = ((PVPSpecialStatusMode)ddSystem.pvpMgr.pvpMode).GetStatusType();
					if (statusType == PVPSpecialStatusMode.StatusType.Wolf)
					{
						flag = false;
					}
				}
			}
			if (!flag)
			{
				return;
			}
			this.isWolfOver = true;
			for (int i = 0; i < this.sr_list.Count; i++)
			{
				SpriteRenderer spriteRenderer = this.sr_list[i];
				if (spriteRenderer != null)
				{
					spriteRenderer.enabled = true;
				}
			}
			GameObject effectByName = ddSystem.effectsMgr.getEffectByName("summon_effect");
			Vector3 position = base.transform.position;
			position.y -= 0.1f;
			effectByName.transform.position = position;
			this.hero.GetComponent<HumanAppearance>().ShowWeapon();
			this.hero.ColorBean.RecoverSpriteRendererColor_Hero();
			for (int j = 0; j < base.transform.childCount; j++)
			{
				base.transform.GetChild(j).gameObject.SetActive(false);
			}
			CharacterAttackSub.GetInstance().removeObserver(this);
			base.StartCoroutine(this.recoverHeroEnd());
		}

		/// <summary>
		/// After the short delay, the hero leaves werewolf mode. Only the owner sends DestorySelf
		/// to the wolf's hierarchy.
		/// </summary>
		private IEnumerator recoverHeroEnd()
		{
			yield return new WaitForSeconds(0.3f);
			this.hero.WerewolfOver();
			if (this.IsOwner)
			{
				base.BroadcastMessage("DestorySelf");
			}
			yield break;
		}

		/// <summary>
		/// Attack events from other attackers are ignored by matching names. A hit landed during
		/// specialAction heals the hero by healing_percent of the real damage, using integer
		/// division. Example: 37 at 50% heals 18.
		/// </summary>
		public void onNotify(ObEvent obEvent)
		{
			switch (obEvent.type)
			{
			case ObEventType.CharacterAttack:
			{
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				if (attackInfo != null)
				{
					if (null != attackInfo.attacker)
					{
						if (!attackInfo.attacker.name.Equals(base.transform.name))
						{
							return;
						}
					}
				}
				if (this.wolf_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
				{
					int num = attackInfo.real_damage * this.wolf_special_attack_healing_percent / 100;
					this.hero.propertiesInspector.CurrentHp += num;
					GameObject effectByName = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
					effectByName.transform.parent = base.transform;
					effectByName.transform.localPosition = new Vector3(0f, 0f, -0.2f);
					this.hero.DamageValueShow(num, false, Debuff.DebuffType.None);
					ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
				}
				break;
			}
			// The wolf goes under ddSystem's transform before a stage change and back under the
			// new stage's other_layer after it.
			case ObEventType.BeforeStageChange:
				base.transform.parent = ddSystem.transform;
				break;
			case ObEventType.StageChanged:
				base.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
				break;
			}
		}

		/// <summary>
		/// Always unsubscribes. In PvE, a wolf destroyed while its hero still exists restores the
		/// hero's sprites and weapon and ends werewolf mode. It does not wait for the recovery RPC.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.ClearSelfFromSub();
			if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
			{
				if (null != this.hero)
				{
					this.isWolfOver = true;
					for (int i = 0; i < this.sr_list.Count; i++)
					{
						SpriteRenderer spriteRenderer = this.sr_list[i];
						if (spriteRenderer != null)
						{
							spriteRenderer.enabled = true;
						}
					}
					this.hero.GetComponent<HumanAppearance>().ShowWeapon();
					for (int j = 0; j < base.transform.childCount; j++)
					{
						base.transform.GetChild(j).gameObject.SetActive(false);
					}
					this.hero.WerewolfOver();
				}
			}
		}

		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
			BeforeStageChangeSub.getInstance().removeObserver(this);
			StageChangedSub.getSingleton().removeObserver(this);
		}

		/// <summary>
		/// Length of the wolf form in seconds, counted by wolf_timer on the owner.
		/// </summary>
		public float duration;

		/// <summary>
		/// Share of dealt damage healed during the special action, in percent.
		/// </summary>
		public int wolf_special_attack_healing_percent = 50;

		private float wolf_timer;

		/// <summary>
		/// Added to the hero's Attack before each move's factor in setDamageInfo.
		/// </summary>
		public float wolf_damage;

		/// <summary>
		/// Base step per input, scaled by 0.7 to about 1.15 into wolf_true_speed.
		/// </summary>
		public float wolf_move_speed;

		private Hero hero;

		private HeroAnim heroAnim;

		private Animator hero_animator;

		private Animator wolf_animator;

		/// <summary>
		/// Hero renderers enabled at setup; only these are re-enabled on recovery.
		/// </summary>
		private List<SpriteRenderer> sr_list;

		/// <summary>
		/// Every hero renderer; LateUpdate keeps these hidden while transformed.
		/// </summary>
		private List<SpriteRenderer> sr_all_list;

		private bool isWolfStart;

		private bool isWolfOver;

		private Vector3 lastFrame_pos;

		private float wolf_move_timer;

		private float wolf_true_speed;

		private float move_smoke_timer;

		/// <summary>
		/// Wolf state from the previous frame, used to detect the state change that triggers
		/// setDamageInfo.
		/// </summary>
		private AnimatorStateInfo lastFrame_wolf_animState;

		private float reset_to_move_timer;

		private float check_enemiesOver_timer;

		/// <summary>
		/// Vertical gap kept between the hero's and the wolf's body transforms.
		/// </summary>
		private float hero_and_wolf_noumenon_diff_y = 0.244f;

		private DictionaryOfGameLanguageAndString pickUpDialog;

		/// <summary>
		/// Set once the hero link and sprite lists are ready; from then on a missing hero destroys
		/// the wolf.
		/// </summary>
		private bool isInit;

		private float boxCollider_hideTimer;

		private List<SpriteRenderer> spriteRenderList;

		private List<Color> original_color_list;

		/// <summary>
		/// Real time of the last accepted attack, for the combo throttle.
		/// </summary>
		private float attackIntervalTimer;

		private float attackInterval = 0.25f;
	}
}
