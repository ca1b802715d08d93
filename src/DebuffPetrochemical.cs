/*
 * Turns a creature to stone. On init it scales the creature's damage_factor by _beDamageFactor,
 * stops its movement and animation, swaps every SpriteRenderer under the show transform to
 * _material, and halts hero input or monster and boss AI. The static USE_ANIM_0 picks one of two
 * paths. The ANIM_0 path first samples the current animation to find how high the body is raised;
 * if the creature is airborne, Update plays out a sine-shaped fall. The other path freezes a fixed
 * hit pose. _isTrigger records that the effect was applied, and debuffOver undoes it only then,
 * restoring the saved materials before calling the base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 石化debuff，目标原地不动
    /// </summary>
    /// 
    public class DebuffPetrochemical : Debuff
    {
        /// <summary>
        /// Static, so it is shared by every instance. init and debuffOver both branch on it, which
        /// pairs each Take method with its matching End method.
        /// </summary>
        static bool USE_ANIM_0 = true;

        /// <summary>
        /// Material given to every child SpriteRenderer of the show transform while the creature is
        /// petrified.
        /// </summary>
        [SerializeField]
        private Material _material;

        /// <summary>
        /// Multiplied into damage_factor on apply and divided out on end, so it must be nonzero.
        /// With 0.5, a factor of 1 drops to 0.5 and returns to 1.
        /// </summary>
        [SerializeField]
        private float _beDamageFactor = 0.5f;

        /// <summary>
        /// Set by either Take method. While it is true, init skips re-applying, and debuffOver
        /// undoes the effect only when it is true.
        /// </summary>
        private bool _isTrigger = false;

        /// <summary>
        /// Set by TakeEffect_ANIM_0 only when the sampled pose is more than 0.05 above the clip
        /// start; Update moves the body only while it is set.
        /// </summary>
        private bool _isJumping = false;

        private float _jumpHeight = 0;

        /// <summary>
        /// Starts at the point on the arc that matches the body's current height, so the fall
        /// continues from where the creature was caught.
        /// </summary>
        private float _jumpTimer = 0;

        /// <summary>
        /// Arc duration in seconds; TakeEffect_ANIM_0 sets it to the jump height clamped to [0,1].
        /// </summary>
        private float _jumpTime = 1f;

        /// <summary>
        /// Despite its name, this holds creature.BodyHeight sampled at apply time. _body_origin_y
        /// holds the current pose's lift above the clip start. Update lands the body at their
        /// difference, and EndEffect_ANIM_0 writes back only _noumonen_origin_y.
        /// </summary>
        private float _noumonen_origin_y;
        private float _body_origin_y;

        //石化材质展示的主体，角色为show动画节点，怪物为自身
        private Transform _noumonentForShow = null;

        //记录节点上的材质，结束后还原
        private Dictionary<SpriteRenderer, Material> _sprite_mat_dict;




        //若角色死亡，停满特效存在会出现材质空引用
        //应该注意的是，DebuffPetrochemical脚本和Debuff脚本都需要加到创建debuff的节点上
        //DebuffPetrochemical继承Debuff，Debuff的coreature是由creature设定，DebuffPetrochemical也是如此
        //DebuffPetrochemical，creature的onDestroy时候orginal 为null
        private void Awake()
        {
            // Created here so that init, which runs later, can record materials into it.
            _sprite_mat_dict = new Dictionary<SpriteRenderer, Material>();
            debuff_type = DebuffType.Petrochemical;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            if (null != creature)
            {
                if(creature.IsFellDown)//如果角色掉落，直接结束Debuff
                {
                    debuffOver();
                }

                // The body moves only on the ANIM_0 path, after the effect is applied, and while
                // the creature was caught mid-air.
                if (USE_ANIM_0 && _isTrigger && _isJumping)
                {
                    _jumpTimer += Time.deltaTime;

                    // Once the arc time has passed, the body is pinned at the landing height on
                    // every frame and isDashFont is cleared.
                    if (_jumpTimer >= _jumpTime)
                    {
                        Vector3 localpos;
                        localpos = creature.NoumenonTransform.localPosition;
                        localpos.y = _noumonen_origin_y - _body_origin_y;
                        creature.NoumenonTransform.localPosition = localpos;
                        creature.isDashFont = false;
                    }
                    else
                    {
                        // Gives y = sin(t/T·π)·h + landing. For example, with h = 0.8 and T = 0.8,
                        // t = 0.4 gives sin(π/2) = 1, the peak 0.8 above landing, and t = T gives
                        // sin(π) = 0, the landing height.
                        float temph = Mathf.Sin(_jumpTimer / _jumpTime * Mathf.PI) * _jumpHeight + _noumonen_origin_y - _body_origin_y;
                        Vector3 localpos;
                        localpos = creature.NoumenonTransform.localPosition;
                        localpos.y = temph;
                        creature.NoumenonTransform.localPosition = localpos;
                    }

                }
            }
        }

        /// <summary>
        /// Clears the flags and the saved materials so a later apply starts fresh. Without Clear,
        /// Dictionary.Add in the Take methods would throw on a renderer already stored.
        /// </summary>
        public override void setCanReuse()
        {
            base.setCanReuse();
            _isTrigger = false;
            _sprite_mat_dict.Clear();
            _isJumping = false;
        }

        //Debuff进行初始化
        /// <summary>
        ///如果已经有效果，就要添加debuff效果，如果没有效果，就重复贴图效果
        /// </summary>
        /// <returns></returns>
        protected override bool init()
        {

            bool need_play_animation;
            // A false result from the base means nothing is applied here and false is passed on.
            need_play_animation = base.init();
            if (!need_play_animation)
            {
                return false;
            }
            

            if (null != creature)
            {

                // If the creature is already petrified, a repeated init changes nothing here but
                // still returns true.
                if ( !_isTrigger )
                {

                    //如果角色已经掉落，则不进行附着，
                    //角色掉落时已将Debuff归还，附着Debuff会出现错误
                    //不将debuff归还是因为可能会有其他debuff效果处理，这里只是进行跳过
                    if (creature.IsFellDown)
                    {
                        return false;
                    }

                    //----------------ANIM_0使用的参数-------------
                    if (USE_ANIM_0)
                    {
                        if (creature is Hero)
                        {
                            var player = (Hero)creature;
                            _noumonentForShow = player.ShowTransform;
                            TakeEffect_ANIM_0();

                            //故障务必停止权限
                            if(null == creature)
                            {
                                return false;
                            }

                            player.IgnoreInput(true);
                        }
                        else if (creature is Monster)
                        {

                            var monster = (Monster)creature;
                            _noumonentForShow = monster.ShowTransform;
                            TakeEffect_ANIM_0();

                            //故障务必停止权限
                            if (null == creature)
                            {
                                return false;
                            }

                            //boss只暂停状态更新，防止法阵中出现神经错乱
                            //让Boss状态sleep后ontigger中会出现翻阅正在销毁物体的状况
                            if (monster.m_isBoss)
                            {
                                var ai = creature.GetComponent<BossAI>();
                                if (null != ai)
                                {
                                    //Boss停止的时间减缩短
                                    duration_time /= 1.5f;
                                    ResetDuration(duration_time);//重新调整持续时间
                                    ai.StopAI(duration_time);
                                }
                            }
                            else
                            {
                                var ai = creature.GetComponent<MonsterAI>();
                                if (null != ai)
                                {
                                    // Ordinary monsters keep their AI stopped for the full
                                    // duration_time.
                                    ai.stopAI(duration_time);
                                }
                            }
                        }
                    }
                    else//---------ANIM_2 use
                    {
                        // This path freezes a fixed hit pose instead of sampling the jump height.
                        if (creature is Hero)
                        {
                            var player = (Hero)creature;
                            _noumonentForShow = player.ShowTransform;
                            TakeEffect();
                            player.IgnoreInput(true);
                        }
                        else if (creature is Monster)
                        {

                            var monster = (Monster)creature;
                            _noumonentForShow = monster.ShowTransform;

                            //boss只暂停状态更新，防止法阵中出现神经错乱
                            //让Boss状态sleep后ontigger中会出现翻阅正在销毁物体的状况
                            if (monster.m_isBoss)
                            {
                                TakeEffect();
                                var ai = creature.GetComponent<BossAI>();
                                if (null != ai)
                                {
                                    ai.StopAI(duration_time);
                                }
                            }
                            else
                            {
                                TakeEffect();
                                var ai = creature.GetComponent<MonsterAI>();
                                if (null != ai)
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




        #region 资源材质效果
        /// <summary>
        /// 持完该debuff造成的效果
        /// </summary>
        private void TakeEffect()
        {
            // Flagged first, so a later debuffOver knows there is something to undo.
            _isTrigger = true;
            creature.damage_factor *= _beDamageFactor;
            creature.CanNotMove();
            //stop anim
            var animator = creature.GetComponent<Animator>();
            // Jumps to the middle of beAttackedA and applies it at once with Update(0), so the
            // frozen pose is visible before the speed factor drops to 0.
            animator.Play("beAttackedA", 0, 0.5f);
            animator.Update(0);
            creature.changeAnimSpeedFactor(0);
            // The show transform has its own Animator to stop only when it is a separate node from
            // the creature's root.
            if(creature.transform != _noumonentForShow && null != _noumonentForShow)
            {
                var animator2 = _noumonentForShow.GetComponent<Animator>();
                animator2.speed = 0;
            }
            //change texture
            var list = _noumonentForShow.GetComponentsInChildren<SpriteRenderer>();
            foreach(var t in list)
            {
                // Keeps the original material for EndEffect. Add throws if the same renderer is
                // recorded twice before setCanReuse clears the dictionary.
                _sprite_mat_dict.Add(t, t.material);
                t.material = _material;
            }
        }

        /// <summary>
        /// 结束该debuff造成的效果
        /// </summary>
        private void EndEffect()
        {
            _isTrigger = false;
            // Dividing by the same factor undoes the multiplication done in TakeEffect.
            creature.damage_factor /= _beDamageFactor;
            //resume anim
            creature.CanMove();
            creature.changeAnimSpeedFactor(1);
            if (creature.transform != _noumonentForShow && null != _noumonentForShow)
            {
                var animator2 = _noumonentForShow.GetComponent<Animator>();
                animator2.speed = 1;
            }
            //角色被击飞后不会去影响Idel
            if(!creature.IsFellDown)
            {
                var animator = creature.GetComponent<Animator>();
                animator.Play("beAttackedA", 0, 0.0f);
                animator.Update(0);
                // Restarts beAttackedA from its start and blends to idle over 0.1 s, leaving the
                // frozen mid-hit pose.
                animator.CrossFade("idle", 0.1f);
                animator.Update(0);

            }

            //change texture
            foreach(var key in _sprite_mat_dict.Keys)
            {
                // Skips renderers destroyed while the creature was petrified. The dictionary is
                // emptied only by setCanReuse.
                if(null != key)
                {
                    key.material = _sprite_mat_dict[key];
                }
            }
        }

        //--------------ANIM_0 USE -------------------

        /// <summary>
        /// 持完该debuff造成的效果
        /// </summary>
        private void TakeEffect_ANIM_0()
        {


            _isTrigger = true;
            creature.damage_factor *= _beDamageFactor;
            creature.CanNotMove();
            //stop anim
            creature.changeAnimSpeedFactor(0);
            if (creature.transform != _noumonentForShow && null != _noumonentForShow)
            {
                var animator2 = _noumonentForShow.GetComponent<Animator>();
                animator2.speed = 0;
            }

            // The foot, or the body as a fallback, is the reference point whose height shows
            // whether the pose is lifted.
            var footbody = creature.RightFootTransform;
            //小人重构后没有拐点物体
            //务必保证body在player跟节点下
            if(null == creature.RightFootTransform)
            {
                footbody = creature.NoumenonTransform.Find("body");
            }

            if (null == footbody)
            {
                // _isTrigger is already true here, so debuffOver runs EndEffect_ANIM_0 and
                // restores the damage factor, movement and animation speed. No materials have been
                // swapped yet.
                debuffOver();
                return;
            }

            //先把跳跃设置好，再进行材质修改
            //首先将动画走入初始状态
            var origin_y = footbody.localPosition.y;
            // origin_y was read above, before the rewind below, so it is the height of the pose
            // the creature is caught in.
            var noumenon_oy = creature.NoumenonTransform.localPosition.y;
            var animator = creature.GetComponent<Animator>();
            //查询动画状态
            var info = animator.GetCurrentAnimatorStateInfo(0);
            //设置动画为初始状态
            animator.Play(info.fullPathHash, 0, 0.0f);
            // Rewinds the current state to normalized time 0 and applies it, so body_y below is
            // the clip-start height.
            animator.Update(0);

            var body_y = footbody.localPosition.y;
            var body_height = creature.BodyHeight;
            float max_y = body_y;
            float body_height_max_y = body_height;
            // Samples the clip at 11 points, 0.0 to 1.0 in steps of 0.1, and keeps the highest
            // foot y and the BodyHeight at that frame. For example, if the foot starts at 0 and
            // peaks at 0.6 at 0.5, max_y becomes 0.6.
            for (int i = 0; i <= 10; ++i)
            {
                animator.Play(info.fullPathHash, 0, (float)i / 10);
                animator.Update(0);

                float max = footbody.localPosition.y;
                float temp_height = creature.BodyHeight;
                if (max > max_y)
                {
                    max_y = max;
                    body_height_max_y = temp_height;
                }

            }

            // Clamps the current height to the sampled peak, so the Asin ratio further down cannot
            // exceed 1.
            if (origin_y > max_y)
            {
                origin_y = max_y;
            }


            bool is_grow_stage = false;
            //帧向前找,检查是否是上升阶段，或在下降阶段
            animator.Play(info.fullPathHash, 0, info.normalizedTime + 0.1f);
            animator.Update(0);

            //向前找点
            var forward_body_y = footbody.localPosition.y;
            noumenon_oy = creature.NoumenonTransform.localPosition.y;
            //如果脚本在上升阶段
            if (origin_y >= forward_body_y)
            {
                is_grow_stage = false;
            }
            else
            {
                is_grow_stage = true;
            }


            //回复
            animator.Play(info.fullPathHash, 0, info.normalizedTime);
            animator.Update(0);


            //计算真正的position_y;
            float temp = origin_y - body_y;

            _noumonen_origin_y = body_height;
            _body_origin_y = temp;

            // A lift of more than 0.05 counts as airborne. This also guarantees max_y ≥ origin_y >
            // body_y, so the Asin ratio lies in (0, 1].
            if (temp > 0.05f)
            {
                _isJumping = true;
                // Foot rise to the peak plus the body-height change at the peak. For example, (0.6
                // − 0) + (1.2 − 1.0) = 0.8.
                _jumpHeight = (max_y + body_height_max_y - body_y - body_height);
                // Dividing by 1.0 leaves the height unchanged, so the duration equals it: a height
                // of 0.5 gives 0.5 s, and anything of 1 or more gives 1 s.
                _jumpTime = Mathf.Clamp01(_jumpHeight / 1.0f);
                // Maps the current height to a phase of the sine arc; e.g. halfway up gives
                // asin(0.5) = PI/6, and a falling pose mirrors it to PI minus that phase.
                float angle = Mathf.Asin((origin_y - body_y) / (max_y - body_y));
                if (!is_grow_stage)
                {
                    angle = Mathf.PI - angle;
                }

                // Converts the phase to elapsed time. For example, π/6 with T = 0.5 gives 0.083 s,
                // so Update resumes the arc at the caught height.
                _jumpTimer = angle / Mathf.PI * _jumpTime;
            }
            else
            {
                // A grounded pose needs no fall, and the dash flag is cleared at once.
                _isJumping = false;
                creature.isDashFont = false;
            }


            var list = _noumonentForShow.GetComponentsInChildren<SpriteRenderer>();
            foreach (var t in list)
            {
                _sprite_mat_dict.Add(t, t.material);
                // Original materials are kept so EndEffect_ANIM_0 can put them back.
                t.material = _material;
            }
        }

        /// <summary>
        /// 结束该debuff造成的效果
        /// </summary>
        private void EndEffect_ANIM_0()
        {
            _isTrigger = false;
            creature.damage_factor /= _beDamageFactor;
            creature.CanMove();
            //resume anim
            creature.changeAnimSpeedFactor(1);
            if (creature.transform != _noumonentForShow && null != _noumonentForShow)
            {
                var animator2 = _noumonentForShow.GetComponent<Animator>();
                animator2.speed = 1;
            }
            //角色被击飞后不会去影响Idel
            if (!creature.IsFellDown)
            {
                var animator = creature.GetComponent<Animator>();
                //查询动画状态
                var info = animator.GetCurrentAnimatorStateInfo(0);
                //设置动画为初始状态
                animator.Play(info.fullPathHash, 0, 0.0f);
                animator.Update(0);
                animator.CrossFade("idle", 0.0f, 0);
                animator.Update(0);

            }

            // Puts the body back at _noumonen_origin_y, the BodyHeight sampled when the effect
            // began.
            Vector3 localpos;
            localpos = creature.NoumenonTransform.localPosition;
            localpos.y = _noumonen_origin_y;
            creature.NoumenonTransform.localPosition = localpos;

            //change texture
            foreach (var key in _sprite_mat_dict.Keys)
            {
                // Skips renderers destroyed while the effect was active.
                if (null != key)
                {
                    key.material = _sprite_mat_dict[key];
                }
            }


        }

        #endregion

        /// <summary>
        /// Undoes the effect only when it was applied. Heroes regain input, and monster or boss AI
        /// resumes with 0. base.debuffOver runs in every case, even when creature is null.
        /// </summary>
        public override void debuffOver()
        {
            if (null != creature)
            {
                //若石化状态还没有开始贴图，直接调用父类方法，回收debuff
                if (_isTrigger)
                {
                    if(USE_ANIM_0)
                    {
                        if (creature is Hero)
                        {
                            EndEffect_ANIM_0();
                            var CH = (Hero)creature;
                            CH.IgnoreInput(false);
                        }
                        else if (creature is Monster)
                        {
                            //施法者停止行动，父类回收殿后一般都会执行killMonsters导致monster死亡
                            //重新激活仍会出现材质引用错误
                            EndEffect_ANIM_0();
                            var monster = (Monster)creature;
                            if (monster.m_isBoss)
                            {
                                var ai = creature.GetComponent<BossAI>();
                                if (null != ai)
                                {
                                    ai.ResumeAI(0);
                                }
                            }
                            else
                            {
                                var ai = creature.GetComponent<MonsterAI>();
                                if (null != ai)
                                {
                                    ai.resumeAI(0);
                                }
                            }

                        }
                    }
                    else//ANIM_2 use 
                    {
                        if (creature is Hero)
                        {
                            EndEffect();
                            var CH = (Hero)creature;
                            CH.IgnoreInput(false);
                        }
                        else if (creature is Monster)
                        {
                            //施法者停止行动，父类回收殿后一般都会执行killMonsters导致monster死亡
                            //重新激活仍会出现材质引用错误
                            var monster = (Monster)creature;
                            if (monster.m_isBoss)
                            {
                                EndEffect();
                                var ai = creature.GetComponent<BossAI>();
                                if (null != ai)
                                {
                                    ai.ResumeAI(0);
                                }
                            }
                            else
                            {
                                EndEffect();
                                var ai = creature.GetComponent<MonsterAI>();
                                if (null != ai)
                                {
                                    ai.resumeAI(0);
                                }
                            }
                        }
                    }
                }
            }

            base.debuffOver();
        }
    }
}
