/*
 * Freezes a hero or monster for the debuff's duration. init stops its movement, pauses its
 * animation, swaps every sprite under its display transform to the frozen material, and blocks
 * input or pauses AI; debuffOver undoes all of this. With USE_ANIM_0 set, the creature keeps the
 * pose it was caught in. If that pose has the body raised more than 0.05, Update moves the root
 * along a sine arc until it lands, so a mid-jump freeze finishes the jump. Original materials are
 * kept in a dictionary that setCanReuse must clear before the debuff is applied again.
 */
using System.Collections.Generic;

namespace Solvenex
{
    using UnityEngine;



	public class DebuffFrozen : Debuff
	{
        /// <summary>
        /// Chooses the airborne path (TakeEffect_ANIM_0/EndEffect_ANIM_0) over the in-place path
        /// (TakeEffect/EndEffect) in init, Update and debuffOver; being static, it applies to every
        /// instance at once.
        /// </summary>
        private static bool USE_ANIM_0 = true;

        [SerializeField]
        private Material _material;
        [SerializeField]
        private float _beDamageFactor = 0.5f;
        /// <summary>
        /// Set when an effect method runs and cleared by either end method; init applies nothing
        /// while it is true, and debuffOver undoes nothing while it is false.
        /// </summary>
        private bool _isTrigger;
        private bool _isJumping;
        private float _jumpHeight;
        private float _jumpTimer;
        private float _jumpTime = 1.0f;//单程逻辑的跳跃的时间，要小于等于1秒，如果跳跃的时间大于1秒，会让本条伤害的时间变短。
        /// <summary>
        /// creature.BodyHeight read at the start of the frozen clip; the landing height and the end
        /// restore are measured from it.
        /// </summary>
        private float _noumonen_origin_y;
        /// <summary>
        /// How far the frozen body sits above its clip-start height; it is subtracted from the root
        /// y so the held pose does not count twice.
        /// </summary>
        private float _body_origin_y;
        /// <summary>
        /// The hero's or monster's ShowTransform; its sprites get the frozen material, and its own
        /// Animator is paused when it is a separate object.
        /// </summary>
        private Transform _noumonentForShow;
        /// <summary>
        /// Maps each swapped renderer to its original material so the end methods can restore it.
        /// </summary>
        private Dictionary<SpriteRenderer, Material> _sprite_mat_dict;

        // Use this for initialization
        void Awake ()
        {
            _sprite_mat_dict = new Dictionary<SpriteRenderer, Material>();
            debuff_type = DebuffType.Frozen;
		}

        override protected void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            if (creature != null)
            {
                // A knocked-down creature ends the freeze at once, so the jump code below does not
                // move it.
                if (creature.IsFellDown)
                {
                    debuffOver();
                }

                if (USE_ANIM_0 && _isTrigger)
                {
                    if (_isJumping)
                    {
                        _jumpTimer += Time.deltaTime;

                        // Landing: the root goes to _noumonen_origin_y - _body_origin_y, which
                        // puts the raised frozen body back at its clip-start height; this is
                        // reapplied on every frame after the timer passes _jumpTime.
                        if (_jumpTimer >= _jumpTime)
                        {
                            Vector3 pos_new = creature.NoumenonTransform.localPosition;
                            pos_new.y = _noumonen_origin_y - _body_origin_y;
                            creature.NoumenonTransform.localPosition = pos_new;
                            creature.isDashFont = false;
                        }
                        else
                        {
                            // Half a sine over _jumpTime. Example: origin 0, offset 0.5, jump
                            // height 1, time 1, timer 0.167 gives offset 0.5 and root 0, so the
                            // frozen body stays at 0.5. The root peaks at 0.5 when the timer
                            // reaches 0.5 and lands at -0.5.
                            float offset = Mathf.Sin((_jumpTimer / _jumpTime) * Mathf.PI) * _jumpHeight;
                            float height = _noumonen_origin_y + offset - _body_origin_y;
                            Vector3 pos_new = creature.NoumenonTransform.localPosition;
                            pos_new.y = height;
                            creature.NoumenonTransform.localPosition = pos_new;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the dictionary is required because the effect methods use Dictionary.Add, which
        /// throws on a renderer already recorded; the jump values are recomputed on the next
        /// application.
        /// </summary>
        public override void setCanReuse()
        {
            base.setCanReuse();
            _isTrigger = false;
            _sprite_mat_dict.Clear();
            _isJumping = false;
        }

		/// <summary>
		/// Returns false only when the base refuses or the creature is knocked down. It returns
		/// true when nothing is applied, such as when the creature is already frozen or is neither
		/// Hero nor Monster.
		/// </summary>
		protected override bool init()
		{
			bool ret = base.init ();
			if (!ret) {
				return false;
			}
            

			if (creature != null)
			{
				if (!_isTrigger) {

                    if (creature.IsFellDown)
                    {
                        return false;
                    }

                    if (USE_ANIM_0)
                    {
                        if (creature is Hero)
                        {
                            Hero hero = (Hero)creature;
                            _noumonentForShow = hero.ShowTransform;
                            TakeEffect_ANIM_0();

                            // TakeEffect_ANIM_0 ends the debuff itself when it finds no body bone,
                            // leaving _isTrigger false, so input is blocked only if the freeze
                            // took.
                            if (_isTrigger)
                            {
                                hero.IgnoreInput(true);
                            }
                        }
                        else if (creature is Monster)
                        {
                            Monster monster = (Monster)creature;
                            _noumonentForShow = monster.ShowTransform;
                            TakeEffect_ANIM_0();

                            if (monster.m_isBoss)
                            {
                                BossAI ai = creature.GetComponent<BossAI>();
                                if (ai != null)
                                {
                                    // When a BossAI is present, bosses stay frozen for two thirds
                                    // of the time (3 s becomes 2 s), and the shorter value drives
                                    // both the debuff timer and the AI pause.
                                    duration_time /= 1.5f;
                                    ResetDuration(duration_time);
                                    ai.StopAI(duration_time);
                                }
                            }
                            else
                            {
                                MonsterAI ai = creature.GetComponent<MonsterAI>();
                                if (ai != null)
                                {
                                    ai.stopAI(duration_time);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (creature is Hero)
                        {
                            Hero hero = (Hero)creature;
                            _noumonentForShow = hero.ShowTransform;
                            TakeEffect();

                            hero.IgnoreInput(true);
                        }
                        else if (creature is Monster)
                        {
                            Monster monster = (Monster)creature;
                            _noumonentForShow = monster.ShowTransform;
                            if (monster.m_isBoss)
                            {
                                TakeEffect();
                                BossAI ai = creature.GetComponent<BossAI>();
                                if (ai != null)
                                {
                                    ai.StopAI(duration_time);
                                }
                            }
                            else
                            {
                                TakeEffect();
                                MonsterAI ai = creature.GetComponent<MonsterAI>();
                                if (ai != null)
                                {
                                    ai.stopAI(duration_time);
                                }
                            }
                        }
                    }
                }
			}
			return true;
		}
        #region 运行时动画
        /// <summary>
        /// In-place freeze: the hit clip is jumped to its midpoint and applied with Update(0), so
        /// that pose exists before a speed factor of 0 holds it.
        /// </summary>
        private void TakeEffect()
        {
            _isTrigger = true;
            creature.CanNotMove();
            var ani = creature.GetComponent<Animator>();
            ani.Play("beAttackedA", 0, 0.5f);
            ani.Update(0);
            creature.changeAnimSpeedFactor(0);

            // The display Animator is paused only when it is a non-null object separate from the
            // creature root.
            if (creature.transform != _noumonentForShow && _noumonentForShow != null)
            {
                Animator ani_DashFont = _noumonentForShow.GetComponent<Animator>();
                ani_DashFont.speed = 0;
            }

            SpriteRenderer[] sprites = _noumonentForShow.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sp in sprites)
            {
                // The original material is recorded before the swap; Add throws if this renderer
                // is already in the dictionary.
                _sprite_mat_dict.Add(sp, sp.material);
                sp.material = _material;
            }
        }

        /// <summary>
        /// Reverses TakeEffect. A knocked-down creature keeps its current animation; otherwise the
        /// hit clip restarts and cross-fades to idle over 0.1.
        /// </summary>
        private void EndEffect()
        {
            _isTrigger = false;
            creature.CanMove();
            creature.changeAnimSpeedFactor(1);

            if (creature.transform != _noumonentForShow && _noumonentForShow != null)
            {
                _noumonentForShow.GetComponent<Animator>().speed = 1;
            }

            if (!creature.IsFellDown)
            {
                Animator ani = creature.GetComponent<Animator>();
                ani.Play("beAttackedA", 0, 0.0f);
                ani.Update(0);
                ani.CrossFade("idle", 0.1f);
                ani.Update(0);
            }

            foreach (SpriteRenderer sp in _sprite_mat_dict.Keys)
            {
                // Skips renderers destroyed during the freeze, which Unity's null check reports as
                // null; the dictionary stays filled until setCanReuse.
                if (sp != null)
                {
                    sp.material = _sprite_mat_dict[sp];
                }
            }
        }
        #endregion
        #region 默认动画
        /// <summary>
        /// 让怪物腾空后再冰冻，冻结时间逻辑不变
        /// </summary>
        private void TakeEffect_ANIM_0()
        {
            _isTrigger = true;
            creature.CanNotMove();

            creature.changeAnimSpeedFactor(0);

            if (creature.transform != _noumonentForShow && _noumonentForShow != null)
            {
                Animator ani_DashFont = _noumonentForShow.GetComponent<Animator>();
                ani_DashFont.speed = 0;
            }

            // The height reference is the right foot if set, else a direct child of
            // NoumenonTransform named body, else the first descendant named body found under the
            // creature.
            Transform body = creature.RightFootTransform;
            if (creature.RightFootTransform == null)
            {
                body = creature.NoumenonTransform.Find("body");
                if (body == null)
                {
                    Transform[] childs = creature.transform.GetComponentsInChildren<Transform>();
                    foreach (Transform tf in childs)
                    {
                        if (tf != null && tf.name == "body")
                        {
                            body = tf;
                            break;
                        }
                    }
                }
            }
            // With no reference bone, no jump can be measured, so the debuff ends at once; no
            // materials have been swapped yet, so the restore loop has nothing to undo.
            if (body == null)
            {
                debuffOver();
                return;
            }

            //身体的最低高度
            float lowestBodyHeight = body.localPosition.y;

            //角色本尊的 y
            float templier_origin_y = creature.NoumenonTransform.localPosition.y;

            // stateInfo is captured before the rewind, so its normalizedTime still holds the
            // moment of the freeze for the later samples.
            var ani = creature.GetComponent<Animator>();
            var stateInfo = ani.GetCurrentAnimatorStateInfo(0);
            ani.Play(stateInfo.fullPathHash, 0, 0.0f);
            ani.Update(0);

            //身体的初始高度
            float origin_body_height = body.localPosition.y;
            //角色本尊的初始高度（一般可认为是固定的）
            float origin_temp_hight = creature.BodyHeight;

            float maxBodyHight = origin_body_height;
            float maxTempHeith = origin_temp_hight;
            // Samples the clip at 11 even points (0, 0.1 … 1.0), keeping the highest body y and
            // the BodyHeight read at that same sample.
            for (int i = 0; i <= 10; i++)
            {
                ani.Play(stateInfo.fullPathHash, 0, (float)i / 10.0f);
                ani.Update(0);
                float newBodyHight = body.localPosition.y;
                float newTempHeight = creature.BodyHeight;
                if (newBodyHight > maxBodyHight)
                {
                    maxBodyHight = newBodyHight;
                    maxTempHeith = newTempHeight;
                }
            }

            // Caps the frozen height at the sampled peak, so the ratio given to Asin is at most 1.
            if (lowestBodyHeight > maxBodyHight)
            {
                lowestBodyHeight = maxBodyHight;
            }

            //判定跳上去是否是上坡
            bool isUpHill = false;
            // Samples a tenth of the clip later: a body higher than the frozen height there means
            // it was still rising.
            ani.Play(stateInfo.fullPathHash, 0, stateInfo.normalizedTime + 0.1f);
            ani.Update(0);
            float height_body_after = body.localPosition.y;
            float height_templier_after = creature.NoumenonTransform.localPosition.y;
            if (lowestBodyHeight >= height_body_after)
            {
                isUpHill = false;
            }
            else
            {
                isUpHill = true;
            }

            // Returns the Animator to the frozen moment, so the held pose is the one the creature
            // was caught in.
            ani.Play(stateInfo.fullPathHash, 0, stateInfo.normalizedTime);
            ani.Update(0);

            // Frozen lift above the clip start; for example, start 0 and frozen 0.5 gives 0.5.
            float offset = lowestBodyHeight - origin_body_height;

            _noumonen_origin_y = origin_temp_hight;
            _body_origin_y = (float)offset;

            // Only a lift above 0.05 counts as airborne; smaller lifts freeze in place with no
            // arc.
            if (offset > 0.05f)
            {
                _isJumping = true;
                // Peak combined height of body and BodyHeight minus their combined start height.
                _jumpHeight = maxBodyHight + maxTempHeith - origin_body_height - origin_temp_hight;    //最大 y - 起始 y
                // Jump time equals jump height, capped to 0..1: a 0.4 rise gives 0.4, and a 2.5
                // rise gives 1.
                _jumpTime = Mathf.Clamp01(_jumpHeight / 1.0f);
                // The phase of the frozen pose on the arc, asin(lift / peak lift), which lies
                // between 0 and π/2; lift 0.5 of peak 1 gives π/6.
                float powerAngle = Mathf.Asin((lowestBodyHeight - origin_body_height) / (maxBodyHight - origin_body_height));
                // On the falling half the phase is mirrored to π − asin(r), so the arc continues
                // downward from the frozen pose.
                if (!isUpHill)
                {
                    powerAngle = Mathf.PI - powerAngle;
                }
                // Starts the timer part-way, so Update resumes at the frozen height: with
                // _jumpTime 1, π/6 gives about 0.167 when rising and 5π/6 about 0.833 when
                // falling.
                _jumpTimer = (powerAngle / Mathf.PI) * _jumpTime;

            }
            else
            {
                _isJumping = false;
                // Update also clears isDashFont when a jump lands.
                creature.isDashFont = false;
            }

            // The swap is done last, so the early exit above leaves every sprite's material
            // unchanged.
            SpriteRenderer[] sprites = _noumonentForShow.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sp in sprites)
            {
                _sprite_mat_dict.Add(sp, sp.material);
                sp.material = _material;
            }
        }

        /// <summary>
        /// Unlike EndEffect, this rewinds the current state rather than the hit clip and switches
        /// to idle with no blend.
        /// </summary>
        private void EndEffect_ANIM_0()
        {
            _isTrigger = false;
            creature.CanMove();
            creature.changeAnimSpeedFactor(1);

            if (creature.transform != _noumonentForShow && _noumonentForShow != null)
            {
                Animator ani_DashFont = _noumonentForShow.GetComponent<Animator>();
                ani_DashFont.speed = 1;
            }

            if (!creature.IsFellDown)
            {
                Animator ani = creature.GetComponent<Animator>();
                var stateInfo = ani.GetCurrentAnimatorStateInfo(0);
                ani.Play(stateInfo.fullPathHash, 0, 0.0f);
                ani.Update(0);
                ani.CrossFade("idle", 0f, 0);
                ani.Update(0);
            }

            //动画混合会抹平垂直位置带来的偏移高度，让脚回到地面上
            Vector3 pos_new = creature.NoumenonTransform.localPosition;
            pos_new.y = _noumonen_origin_y;
            creature.NoumenonTransform.localPosition = pos_new;

            foreach (SpriteRenderer sp in _sprite_mat_dict.Keys)
            {
                if (sp != null)
                {
                    sp.material = _sprite_mat_dict[sp];
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs the end method matching the path init used, then unblocks hero input or resumes
        /// monster AI with no delay. base.debuffOver runs even when nothing was frozen.
        /// </summary>
        override public void debuffOver()
        {
            if (creature != null && _isTrigger == true)
            {
                if (USE_ANIM_0)
                {
                    if (creature is Hero)
                    {
                        EndEffect_ANIM_0();
                        Hero hero = (Hero)creature;
                        hero.IgnoreInput(false);
                    }
                    else if (creature is Monster)
                    {
                        EndEffect_ANIM_0();
                        Monster monster = (Monster)creature;
                        if (monster.m_isBoss)
                        {
                            BossAI ai = creature.GetComponent<BossAI>();
                            if (ai != null)
                            {
                                ai.ResumeAI(0.0f);
                            }
                        }
                        else
                        {
                            MonsterAI ai = creature.GetComponent<MonsterAI>();
                            if (ai != null)
                            {
                                ai.resumeAI(0.0f);
                            }
                        }
                    }
                }
                else
                {
                    if (creature is Hero)
                    {
                        EndEffect();
                        Hero hero = (Hero)creature;
                        hero.IgnoreInput(false);
                    }
                    else if (creature is Monster)
                    {
                        Monster monster = (Monster)creature;
                        if (monster.m_isBoss)
                        {
                            EndEffect();
                            BossAI ai = creature.GetComponent<BossAI>();
                            if (ai != null)
                            {
                                ai.ResumeAI(0.0f);
                            }
                        }
                        else
                        {
                            EndEffect();
                            MonsterAI ai = creature.GetComponent<MonsterAI>();
                            if (ai != null)
                            {
                                ai.resumeAI(0.0f);
                            }
                        }
                    }
                }
            }

            base.debuffOver();
        }
	}
}
