/*
 * Turns the owning hero into a networked animal form and drives that form each frame. Start finds
 * the hero through the view id in the instantiation data, links both sides and applies per-type
 * changes: a Shadow form hides the hero from monster AI, and a Yoyo form hardens the hero and arms
 * a damage object. AnimalOver and OnDestroy undo those changes. HandleInput turns keys into move
 * offsets on the hero's move handler, a Yoyo jump, a dialog line or an early end. Update plays the
 * jump arc and toggles the damage object in on/off phases, and stage-change notifications keep the
 * object parented to the active stage.
 */
using System.Collections;
using UnityEngine;
namespace Solvenex
{
    public class CharacterAnimal : Entity, Observer
    {
        private BecomeAnimalCtrl animalCtrl;
        private Animator animator;
        private Hero hero;

        public CharaAnimType animType;
        /// <summary>
        /// Countdown for the shown phase of the damage cycle; it is refilled from
        /// yoyo_attack_interval after it runs out.
        /// </summary>
        private float Yoyo_interval = 1f;
        [SerializeField]
        private float yoyo_attack_interval = 1f;
        /// <summary>
        /// Counts up through the hidden phase; while it is at or below yoyo_attack_interval the
        /// damage object stays hidden.
        /// </summary>
        private float Yoyo_attack_timer = 0;
        /// <summary>
        /// Keyed by game language; the PickUp key makes the hero say the entry for the current
        /// language setting.
        /// </summary>
        public DictionaryOfGameLanguageAndString pickUpDialog;

        private DamageInfo damageInfo;
        private GameObject damageObj;

       
        #region 跳跃相关


        private bool isPressedJump;
        private bool m_isJumping;
        private float jumpTime = 0.5f;
        private float jumpTimer;
        private float jumpHeight = 1f;
        private float origin_delta_y;
        private bool isJumpAnimCross;
        public bool IsJumping { get { return m_isJumping; } }

        public void Jump()
        {
            m_isJumping = true;
            jumpTimer = 0;
            isJumpAnimCross = false;
            // The current local height is the base the arc rises from and returns to.
            origin_delta_y = m_NoumenonTransform.localPosition.y;
            // Only the owner broadcasts, and the RPC targets all clients, so the owner also runs
            // RpcJump and every client starts from the same base height.
            if (IsOwner)
            {
                DDSystem.FuncRpcFloat func1 = new DDSystem.FuncRpcFloat(RpcJump);
                DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, func1, photonView.viewID, new object[] { origin_delta_y });
            }
        }
        /// <summary>
        /// RPC receiver that restarts the jump with duration 0.5 and height 1, using the base
        /// height sent by the owner.
        /// </summary>
        void RpcJump(float noumenon_y)
        {
            m_isJumping = true;
            isJumpAnimCross = false;
            jumpTimer = 0;
            jumpTime = 0.5f;
            jumpHeight = 1;
            origin_delta_y = noumenon_y;
            isPressedJump = false;
        }
        /// <summary>
        /// Moves the body along the jump arc for progress p = jumpTimer / jumpTime and puts it back
        /// on the base height when time runs out. On the rising half, y = base + sin(p·π)·h, so p =
        /// 0.5 gives base + h. On the falling half, y = base + h − h·2^(10(p−1)), so p = 1 gives
        /// base. During the arc z is kept proportional to y, and it is reset to 0 on landing.
        /// </summary>
        protected void Jump(float deltaTime)
        {
            if (jumpTimer >= jumpTime)
            {
                m_isJumping = false;
                Vector3 pos = m_NoumenonTransform.localPosition;
                pos.y = origin_delta_y;
                pos.z = 0;
                m_NoumenonTransform.localPosition = pos;
                // Restores the default height and duration for the next jump.
                jumpHeight = 1;
                jumpTime = 0.5f;
            }
            else
            {
                if (jumpTimer > jumpTime)
                    jumpTimer = jumpTime;
                float new_y = 0;
                if ((jumpTimer / jumpTime) <= 0.5f)
                {
                    new_y = Mathf.Sin((jumpTimer / jumpTime) * Mathf.PI) * jumpHeight + origin_delta_y;
                }
                else
                {
                    new_y = -1 * jumpHeight * Mathf.Pow(2, 10 * ((jumpTimer / jumpTime) - 1)) + origin_delta_y + jumpHeight;
                }
                Vector3 pos = m_NoumenonTransform.localPosition;
                pos.y = new_y;
                pos.z = new_y * 0.57735f;
                m_NoumenonTransform.localPosition = pos;
            }
            // Jump time advances at 0.7 of frame time, so a 0.5 jump lasts about 0.5 / 0.7 ≈ 0.71
            // seconds.
            jumpTimer += deltaTime * 0.7f;
        }

        /// <summary>
        /// Parameterless entry that starts a jump through Jump(), so the owner's network broadcast
        /// is included.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        void AnimEvtJump()
        {
            Jump();
        }

        void AnimEvtHideNoumenon()
        {
            NoumenonTransform.gameObject.SetActive(false);
        }

        #endregion
        protected override void Awake()
        {
            base.Awake();
            animalCtrl = GetComponent<BecomeAnimalCtrl>();
            animator = GetComponent<Animator>();
            Transform damageObjTransform = transform.Find("noumenon/damageObject");
            if (damageObjTransform != null)
            {
                damageObj = damageObjTransform.gameObject;
                damageInfo = damageObj.GetComponent<DamageInfo>();
            }
// Wraps the existing state object in CreatureStatePun.
entity_state = new CreatureStatePun(entity_state);
        }

        protected override void Start()
        {
            base.Start();
            BeforeStageChangeSub.getInstance().addObserver(this);
            StageChangedSub.getSingleton().addObserver(this);
            // The instantiation data carries the view id of the hero that owns this form.
            EntityToken token = new EntityToken(photonView.instantiationData);
            PhotonView owner_photon_view = PhotonView.Find(token.sync_view_id);
            if (owner_photon_view)
            {
                hero = owner_photon_view.GetComponent<Hero>();
                hero.SetCharacterAnimal(gameObject);
                // Movement input from HandleInput is written to the creature passed here.
                GetComponent<BecomeAnimalCtrl>().setup(hero.GetComponent<Creature>());
                hero.GetComponent<HumanAppearance>().HideWeapon();
                if (animType == CharaAnimType.CharaShadow)
                {
                    // A Shadow form hides the hero's body collider for 99 seconds and removes the
                    // hero from monster AI searches; AnimalOver and OnDestroy restore both.
                    hero.SetBodyColliderHideTime(99f);
                    hero.CanFindByMonsterAI = false;
                }
                if (animType == CharaAnimType.CharaYoyo)
                {
                    // A Yoyo form needs the noumenon/damageObject child found in Awake. Its damage
                    // starts at 70% of the hero's attack, so attack 50 gives 35. The two hardness
                    // factors are multiplied by 20 here and divided by 20 in AnimalOver.
                    damageInfo.damage = (int)(hero.propertiesInspector.attack * 0.7f);
                    hero.beAttacked_hardValue_factor *= 20;
                    hero.fellDown_hardValue_factor *= 20;
                }
            }
            else
            {
                Debug.LogError("can't find owner for " + token.sync_view_id);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (m_isJumping)
            {
                // The arc uses smoothDeltaTime, while the damage cycle below uses plain deltaTime.
                Jump(Time.smoothDeltaTime);
            }
            // Alternates the damage object between hidden and shown. With an interval of 1, it
            // stays hidden while the up-counter goes from 0 past 1, about one second. It is then
            // shown while the countdown drops from 1 to 0, about one second. Then the up-counter
            // resets, and the countdown refills on the next hidden frame. Each shown frame sets
            // damage back to 70% of attack, replacing the 120% set by a jump.
            if (damageObj != null)
            {
                if (Yoyo_attack_timer <= yoyo_attack_interval)
                {
                    damageObj.SetActive(false);
                    Yoyo_attack_timer += Time.deltaTime;
                    if (Yoyo_interval <= 0)
                    {
                        Yoyo_interval = yoyo_attack_interval;
                    }
                }
                else
                {
                    damageInfo.damage = (int)(hero.propertiesInspector.attack * 0.7f);
                    damageObj.SetActive(true);
                    Yoyo_interval -= Time.deltaTime;
                    if (Yoyo_interval <= 0)
                    {
                        Yoyo_attack_timer = 0;
                    }
                }
            }
        }

        public void HandleInput(InputController.KeyType input)
        {
            // Input is ignored unless the base layer is in its idle or move state, so keys pressed
            // during other animations do nothing.
            AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);
            if (state_info.fullPathHash != Animator.StringToHash("Base Layer.idle") &&
                state_info.fullPathHash != Animator.StringToHash("Base Layer.move"))
                return;

            switch (input)
            {
                case InputController.KeyType.Up:
                    // Each call adds animal_move_speed to the offsets on the move handler of the
                    // hero's creature.
                    animalCtrl.origin_creature.moveHandler.offset_y += animalCtrl.animal_move_speed;
                    break;
                case InputController.KeyType.Down:
                    animalCtrl.origin_creature.moveHandler.offset_y -= animalCtrl.animal_move_speed;
                    break;
                case InputController.KeyType.Left:
                    animalCtrl.origin_creature.moveHandler.offset_x -= animalCtrl.animal_move_speed;
                    // needTurn is set only when the accumulated horizontal offset points opposite
                    // to the creature's facing sign; otherwise it is cleared.
                    if (animalCtrl.origin_creature.moveHandler.offset_x < 0 && animalCtrl.origin_creature.getDir() > 0)
                    {
                        animalCtrl.origin_creature.moveHandler.needTurn = true;
                    }
                    else
                    {
                        animalCtrl.origin_creature.moveHandler.needTurn = false;
                    }
                    break;
                case InputController.KeyType.Right:
                    animalCtrl.origin_creature.moveHandler.offset_x += animalCtrl.animal_move_speed;
                    if (animalCtrl.origin_creature.moveHandler.offset_x > 0 && animalCtrl.origin_creature.getDir() < 0)
                    {
                        animalCtrl.origin_creature.moveHandler.needTurn = true;
                    }
                    else
                    {
                        animalCtrl.origin_creature.moveHandler.needTurn = false;
                    }
                    break;
                case InputController.KeyType.Jump:
                    // Only a Yoyo form jumps, and not while already in the air. The jump raises
                    // damage to 120% of attack until the next shown frame of the damage cycle
                    // resets it.
                    if (animType== CharaAnimType.CharaYoyo&&!m_isJumping)
                    {
                        Jump();
                        damageInfo.damage = (int)(hero.propertiesInspector.attack * 1.2f);
                    }
                    break;
                case InputController.KeyType.PickUp:
                    hero.Talking(pickUpDialog[GameSettingMgr.singleton.language], true, false, false);
                    break;
                case InputController.KeyType.Attack:
                    // Attack ends a Shadow form early through the controller.
                    if(animType==CharaAnimType.CharaShadow)
                        animalCtrl.SetAnimalOver();
                    break;
            }
        }

        /// <summary>
        /// Undoes the per-type changes made in Start. The weapon is shown again and the Shadow
        /// collider and AI visibility are restored. For Yoyo, the hardness factors are divided back
        /// by 20 and a Confused debuff is applied. The hero's own AnimalOver runs later through
        /// recoverHero.
        /// </summary>
        private void AnimalOver()
        {
            StartCoroutine(recoverHero());
            if (hero != null)
            {
                hero.GetComponent<HumanAppearance>().ShowWeapon();
                if (animType == CharaAnimType.CharaShadow)
                {
                    hero.ReShowBodyCollider();
                    hero.CanFindByMonsterAI = true;
                }
                if (animType == CharaAnimType.CharaYoyo)
                {
                    hero.GetDebuff(Debuff.DebuffType.Confused, 0, 3, 5, null);
                    hero.beAttacked_hardValue_factor /= 20;
                    hero.fellDown_hardValue_factor /= 20;
                }
            }

        }

        private IEnumerator recoverHero()
        {
            // Shadow and Yoyo forms hand back to the hero at the end of the current frame; other
            // types wait 0.3 seconds.
            if(animType==CharaAnimType.CharaShadow|| animType == CharaAnimType.CharaYoyo)
                yield return new WaitForEndOfFrame();
            else
                yield return new WaitForSeconds(0.3f);
            hero.AnimalOver();
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                // Before a stage change the form is moved under the system's transform, and after
                // it under the new current stage's other layer, so it is not left under the stage
                // being replaced.
                case ObEventType.BeforeStageChange:
                    transform.parent = ddSystem.transform;
                    break;
                case ObEventType.StageChanged:
                    transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
                    break;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes from both stage-change subjects registered in Start.
            ClearSelfFromSub();
            // Restores the hero if the form is destroyed, calling the hero's AnimalOver directly
            // instead of through the coroutine.
            if (hero != null)
            {
                hero.GetComponent<HumanAppearance>().ShowWeapon();
                hero.AnimalOver();
                if (animType == CharaAnimType.CharaShadow)
                {
                    hero.ReShowBodyCollider();
                    hero.CanFindByMonsterAI = true;
                }
            }
        }

        public void ClearSelfFromSub()
        {
            StageChangedSub.getSingleton().removeObserver(this);
            BeforeStageChangeSub.getInstance().removeObserver(this);
        }
    }


}
