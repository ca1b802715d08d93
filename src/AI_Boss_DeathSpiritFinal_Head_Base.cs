/*
 * Shared behaviour for every head of the multi-headed boss, driven by the main body's flags and by
 * animation events. Start scales atk_damage by game difficulty, parks the hittable collider
 * off-stage and plays the unactivated state. While the boss AI runs, UpdateCheckForAttack sets
 * isCanAtk from the attack timer and the attack box. UpdateAtkingMove slides the head toward its
 * chosen target during attack0 and drifts it home otherwise. Attack resets the timer, starts
 * attack0 and picks the nearest live target from the main body's list. Animation events then
 * switch hittability on and off and add extra movement.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_Base : MonoBehaviour
    {
        public AI_Boss_DeathSpiritFinal_MainBody main_body;
        /// <summary>
        /// Chosen per head in the inspector; the shown logic does not branch on it.
        /// </summary>
        public enum HeadType
        {
            Main,
            A,
            B,
            C,
            D,
            E,
            F,
            G,
        }
        public HeadType head_type;

        [System.NonSerialized]
        public bool isAtking; //攻击过程
        /// <summary>
        /// After Attack, this counts down 0.5 s before the animator state is read. This gives the
        /// crossfade into attack0 time to begin; until then isAtking stays as Attack set it.
        /// </summary>
        float checkAtking_timer;
        [System.NonSerialized]
        public bool isCanAtk;//检查能否攻击
        public float atk_interval;
        /// <summary>
        /// Counts up toward atk_interval and is reset to 0 by Attack.
        /// </summary>
        protected float atk_timer;
        public int atk_damage;
        protected DDSystem ddSystem;
        protected Monster mainBody_monster;
        protected Animator m_animator;
        protected DamageInfo m_damageInfo;
        /// <summary>
        /// Set by BossDie; from then on Update returns at once.
        /// </summary>
        protected bool isOver;
        public Transform beAtked_collider;
        /// <summary>
        /// The hittable collider's start position. EvtCanBeAtked moves it back here, plus the
        /// head's offset, whenever the head becomes hittable.
        /// </summary>
        protected Vector2 beAtked_collider_origin_pos;
        protected BoxCollider2D beAtked_box;
        /// <summary>
        /// Corners of the area the attack movement may push the offset hit point into. Pointing
        /// both at the same transform turns UpdateAtkingMove's target movement off.
        /// </summary>
        public Transform move_LB;
        public Transform move_RT;

        public float move_speed;
        /// <summary>
        /// The fraction of the attack0 animation, by normalizedTime, during which the head moves
        /// toward its target.
        /// </summary>
        public float move_normalized_time;

        //原点 掉落最大点
        public Transform origin_hit_point;
        /// <summary>
        /// Corners of the box a live target must be strictly inside for isCanAtk to become true.
        /// </summary>
        public Transform atk_range_LB;
        public Transform atk_range_RT;
        /// <summary>
        /// The head's start position. The head's offset from it is applied to sort_obj, the
        /// hittable collider and the explosion and movement points.
        /// </summary>
        protected Vector2 origin_pos;

        /// <summary>
        /// Set only by Attack. Null when no live target was found, which disables movement toward a
        /// target.
        /// </summary>
        protected Transform nearest_atk_target;
        public Transform sort_obj;
        protected Vector2 sort_origin_pos;
        protected int m_seed;
        // Use this for initialization
        protected virtual void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            m_animator = GetComponent<Animator>();
            mainBody_monster = main_body.GetComponent<Monster>();
            origin_pos = transform.position;
            if(sort_obj!=null)
            {
                sort_origin_pos = sort_obj.position;
            }
            if(beAtked_collider!=null)
            {
                beAtked_collider_origin_pos = beAtked_collider.position;
                beAtked_box = beAtked_collider.Find("noumenon").GetComponent<BoxCollider2D>();
                beAtked_box.enabled = false;
                // The collider is parked at (50, 50) with its box off until an EvtCanBeAtked event
                // enables it.
                beAtked_collider.position = new Vector3(50f, 50f, 0f);
            }
            // The difficulty steps add up: 1 below 2, 1.2 from 2, 1.3 from 3, 1.4 from 4 upward.
            // Example: 100 at difficulty 3 becomes 130. Because atk_damage is scaled in place, the
            // scaling must run only once per head.
            float atk_rate = 1f;
            if (DDSystem.GameDifficulty >= 2f)
            {
                atk_rate += 0.2f;
            }
            if (DDSystem.GameDifficulty >= 3f)
            {
                atk_rate += 0.1f;
            }
            if (DDSystem.GameDifficulty >= 4f)
            {
                atk_rate += 0.1f;
            }
            atk_damage = (int)((float)atk_damage * atk_rate);
            Transform damageObject = transform.Find("noumenon/damageObject");
            if(damageObject!=null)
            {
                m_damageInfo = damageObject.GetComponent<DamageInfo>();
                m_damageInfo.damage = atk_damage;
            }
            m_animator.Play("unactivated");
            // Starting the timer between half and the full interval makes the first attack come
            // sooner by a random amount.
            atk_timer = UnityEngine.Random.Range((atk_interval / 2f), atk_interval);
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            if (isOver) { return; }
            if (!main_body.isStartAI) { return; }
            if (main_body.isBossDied) { return; }
            UpdateCheckForAttack();
            UpdateAtkingMove();
        }

        public virtual void Born()
        {
            m_animator.CrossFade("born", 0.1f);
        }

        protected virtual void UpdateCheckForAttack()
        {
            // While checkAtking_timer runs, the animator is not checked. After that, outside a
            // transition, isAtking follows whether layer 0 is in attack0 or attack1. While in
            // either, the method returns with isCanAtk false, so atk_timer does not advance during
            // an attack.
            if(checkAtking_timer > 0f)
            {
                checkAtking_timer -= Time.deltaTime;
            }
            else if (!m_animator.IsInTransition(0))
            {
                AnimatorStateInfo cur_state_info = m_animator.GetCurrentAnimatorStateInfo(0);
                if (cur_state_info.fullPathHash == Animator.StringToHash("Base Layer.attack0")
                    || cur_state_info.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
                {
                    isAtking = true;
                    isCanAtk = false;
                    return;
                }
                else
                {
                    isAtking = false;
                }
            }
            // Until atk_interval has passed since the last Attack, isCanAtk stays false. After
            // that, it is true while at least one non-null, live target is strictly inside the
            // atk_range box.
            if (atk_timer < atk_interval)
            {
                atk_timer += Time.deltaTime;
                isCanAtk = false;
            }
            else
            {
                bool in_range = false;
                for (int i = 0; i < main_body.attack_target_list.Count; i++)
                {
                    Creature creature = main_body.attack_target_list[i];
                    if(creature!=null && creature.IsAlive)
                    {
                        Vector2 target_pos = creature.transform.position;
                        if (target_pos.x > atk_range_LB.position.x)
                        {
                            if(target_pos.x < atk_range_RT.position.x)
                            {
                                if(target_pos.y > atk_range_LB.position.y)
                                {
                                    if(target_pos.y < atk_range_RT.position.y)
                                    {
                                        in_range = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (in_range)
                {
                    isCanAtk = true;
                }
                else
                {
                    isCanAtk = false;
                }
            }
        }

        protected virtual void UpdateAtkingMove()
        {
            AnimatorStateInfo cur_state_info = m_animator.GetCurrentAnimatorStateInfo(0);
            if (cur_state_info.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
            {
                if(nearest_atk_target==null)
                {

                }
                else
                {
                    // The preview point is origin_hit_point shifted by the head's offset from
                    // origin_pos, plus this frame's step. On each axis the step is dropped when
                    // that point is already past move_LB or move_RT and the step points further
                    // out. The head can therefore still slide along the other axis.
                    if (cur_state_info.normalizedTime < move_normalized_time)
                    {
                        if(move_LB!=move_RT)
                        {
                            Vector2 target_dir = ((Vector2)(nearest_atk_target.position - origin_hit_point.position)).normalized;
                            Vector2 perview_pos = (Vector2)transform.position - origin_pos + (Vector2)origin_hit_point.position;
                            perview_pos += target_dir * move_speed * Time.deltaTime;
                            Vector3 target_add_v3 = target_dir * move_speed * Time.deltaTime;
                            if (perview_pos.x < move_LB.position.x)
                            {
                                if(target_dir.x < 0f)
                                {
                                    target_add_v3.x = 0f;
                                }
                            }
                            else if(perview_pos.x > move_RT.position.x)
                            {
                                if(target_dir.x > 0f)
                                {
                                    target_add_v3.x = 0f;
                                }
                            }
                            if (perview_pos.y < move_LB.position.y)
                            {
                                if(target_dir.y < 0f)
                                {
                                    target_add_v3.y = 0f;
                                }
                            }
                            else if (perview_pos.y > move_RT.position.y)
                            {
                                if (target_dir.y > 0f)
                                {
                                    target_add_v3.y = 0f;
                                }
                            }
                            transform.position += target_add_v3;
                        }
                    }
                }
            }
            else
            {
                // Outside attack0, the head moves back toward origin_pos at half move_speed until
                // MyMath.DistanceYHalf reports 0.1 or less.
                float dis_y_half = MyMath.DistanceYHalf(this.transform.position, origin_pos);
                if(dis_y_half > 0.1f)
                {
                    Vector3 dir = (origin_pos - (Vector2)transform.position).normalized;
                    transform.position += dir * move_speed * Time.deltaTime * 0.5f;
                }
            }
            // sort_obj keeps the same offset from its own start position as the head has from
            // origin_pos.
            if(sort_obj!=null)
            {
                Vector3 sort_v3 = (Vector3)sort_origin_pos;
                sort_v3 += (transform.position - (Vector3)origin_pos);
                sort_obj.transform.position = sort_v3;
            }
        }

        /// <summary>
        /// Animation event. For duration seconds, at each end of frame while in attack0, it steers
        /// the head at the target again under the same per-axis limits. It aims from the preview
        /// point instead of origin_hit_point and has no move_normalized_time limit.
        /// </summary>
        [DoNotRename]
        void EvtMoveAgain(float duration)
        {
            StartCoroutine(MoveAgainProcess(duration));
        }

        IEnumerator MoveAgainProcess(float duration)
        {
            float timer = 0f;
            while (true)
            {
                timer += Time.deltaTime;
                if(timer > duration)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
                AnimatorStateInfo cur_state_info = m_animator.GetCurrentAnimatorStateInfo(0);
                if (cur_state_info.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
                {
                    if (nearest_atk_target != null)
                    {
                        Vector2 perview_pos = (Vector2)transform.position - origin_pos + (Vector2)origin_hit_point.position;
                        Vector2 target_dir = ((Vector2)nearest_atk_target.position - perview_pos).normalized;
                        perview_pos += target_dir * move_speed * Time.deltaTime;
                        Vector3 target_add_v3 = target_dir * move_speed * Time.deltaTime;
                        if (perview_pos.x < move_LB.position.x)
                        {
                            if (target_dir.x < 0f)
                            {
                                target_add_v3.x = 0f;
                            }
                        }
                        else if (perview_pos.x > move_RT.position.x)
                        {
                            if (target_dir.x > 0f)
                            {
                                target_add_v3.x = 0f;
                            }
                        }
                        if (perview_pos.y < move_LB.position.y)
                        {
                            if (target_dir.y < 0f)
                            {
                                target_add_v3.y = 0f;
                            }
                        }
                        else if (perview_pos.y > move_RT.position.y)
                        {
                            if (target_dir.y > 0f)
                            {
                                target_add_v3.y = 0f;
                            }
                        }
                        transform.position += target_add_v3;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the seed, resets atk_timer and marks the head as attacking for at least 0.5 s. It
        /// then picks the live target whose MyMath.DistanceYHalf to origin_hit_point is smallest.
        /// On a tie the earlier list entry wins, and with no live targets nearest_atk_target stays
        /// null.
        /// </summary>
        public virtual void Attack(int seed)
        {
            m_seed = seed;
            atk_timer = 0f;
            isAtking = true;
            checkAtking_timer = 0.5f;//检测攻击最短时间
            m_animator.CrossFade("attack0", 0.1f);
            nearest_atk_target = null;
            float min_dis = int.MaxValue;
            for(int i = 0; i < main_body.attack_target_list.Count; i++)
            {
                Creature creature = main_body.attack_target_list[i];
                if(creature!=null && creature.IsAlive)
                {
                    Vector2 target_pos = creature.transform.position;
                    float dis = MyMath.DistanceYHalf(target_pos, origin_hit_point.position);
                    if(dis < min_dis)
                    {
                        min_dis = dis;
                        nearest_atk_target = creature.transform;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the head finished and plays die at once, with no crossfade.
        /// </summary>
        public virtual void BossDie()
        {
            isOver = true;
            m_animator.Play("die");
        }

        public void SetSeed(int seed)
        {
            m_seed = seed;
        }
        /// <summary>
        /// Animation event. 0 disables the hittable box and parks the collider at (50, 50). Any
        /// other value enables it at its start position plus the head's current offset. Nothing
        /// happens if Start found no collider.
        /// </summary>
        [DoNotRename]
        protected virtual void EvtCanBeAtked(int beAtked)
        {
            if (beAtked_box != null)
            {
                if (beAtked == 0)
                {
                    beAtked_box.enabled = false;
                    beAtked_collider.position = new Vector3(50f, 50f, 0f);
                }
                else
                {
                    beAtked_box.enabled = true;
                    if(beAtked_collider!=null)
                    {
                        Vector3 v3 = beAtked_collider_origin_pos;
                        v3 += (transform.position - (Vector3)origin_pos);
                        beAtked_collider.position = v3;
                    }
                }
            }
        }
    }
}
