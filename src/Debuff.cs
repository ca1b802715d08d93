/*
 * Runs a timed status effect on a creature. A debuff object placed two levels under a Creature
 * finds that creature on its first Updates and announces itself through Photon RPCs. It then ticks
 * takeEffect every interval until its duration runs out, the creature dies or debuffOver is
 * called. Subclasses set debuff_type in Awake and override init, takeEffect and debuffOver to
 * apply and undo their effect. An instance can be used again: debuffOver and setCanReuse end one
 * use, reuseDebuff arms the next, and needInit, isOver and canReuse together tell which phase it
 * is in.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{

    public class Debuff : MonoBehaviour {
        
        /// <summary>
        /// ParseFlag maps each member to DebuffTypeFlag by name, not by number.
        /// </summary>
        public enum DebuffType
        {
            Burned = 0,
            Freezing,
            Poisoned,
            Electrical,
            None,
            Confused,
            Slippery,
            Frozen,
            Bleeding,
            Petrochemical,

        }
        
        /// <summary>
        /// Uses the same member names as DebuffType so a set of debuffs fits in one int; None here
        /// is a real bit (16), not zero.
        /// </summary>
        [System.Flags]
        public enum DebuffTypeFlag
        {
            Burned = 1,
            Freezing = 2,
            Poisoned = 4,
            Electrical = 8,
            None = 16,
            Confused = 32,
            Slippery = 64,
            Frozen = 128,
            Bleeding= 256,
            Petrochemical = 512

        }
        
        /// <summary>
        /// Set by each subclass in Awake; init copies it into debuffInfo and sends it in the RPCs.
        /// </summary>
        public DebuffType debuff_type { get; protected set; }
        
        /// <summary>
        /// Passed as the damage source to BeAttackedByDebuff; not serialized, so it is assigned at
        /// runtime for each application.
        /// </summary>
        [System.NonSerialized]
        public Transform attacker;

        /// <summary>
        /// These three serialized fields seed debuffInfo in init and ResetDuration.
        /// </summary>
        public float takeEffect_interval = 0.5f;
        public float duration_time = 5f;
        public int damage_value;
        
        protected DDSystem ddSystem;
        protected Creature creature;
        protected Transform noumenon;
        protected DamageInfo damageInfo;
        
        /// <summary>
        /// Seconds since init or the last reset, compared against debuffInfo.duration_time rather
        /// than the duration_time field.
        /// </summary>
        protected float duration_timer;
        protected float takeEffect_timer;

        /// <summary>
        /// True once debuffOver has run for the current use; while set, Update stops ticking and
        /// debuffOver returns early.
        /// </summary>
        [System.NonSerialized]
        public bool isOver;

        /// <summary>
        /// Set by setCanReuse to mark the instance free for another application; cleared by init,
        /// reuseDebuff and ResetTimer.
        /// </summary>
        [System.NonSerialized]
        public bool canReuse;

        [System.NonSerialized]
        public float canReuse_timer = 0;

        /// <summary>
        /// True until init finds a parent and grandparent; while true, Update only retries init and
        /// debuffOver does nothing.
        /// </summary>
        protected bool needInit = true;
        public bool NeedInit
        {
            get
            {
                return needInit;
            }
        }

        private int m_debuffCounter;
        /// <summary>
        /// Whatever the earlier value, the setter ends by storing value as given; debuffOver zeroes
        /// the backing field directly.
        /// </summary>
        public int DebuffCounter
        {
            get
            {
                return m_debuffCounter;
            }
            set
            {
                if(m_debuffCounter <= 0)
                {
                    m_debuffCounter = 0;
                }
                m_debuffCounter = value;
            }
        }


        /// <summary>
        /// Runtime copy of type, damage, duration and interval; while it is null Update ends the
        /// debuff.
        /// </summary>
        protected DebuffInfo debuffInfo;

        /// <summary>
        /// Matches by enum name: Poisoned becomes the string "Poisoned" and parses to flag 4. A
        /// DebuffType value with no named member, such as a cast int, fails IsDefined and yields 0.
        /// </summary>
        public static DebuffTypeFlag ParseFlag(DebuffType debuffType)
        {
            if (System.Enum.IsDefined(typeof(DebuffTypeFlag), debuffType.ToString()))
            {
                return (DebuffTypeFlag)System.Enum.Parse(typeof(DebuffTypeFlag), debuffType.ToString());
            }
            else
            {
                return (DebuffTypeFlag)0;
            }
        }

        protected virtual void Start()
        {
            // Looks up the scene object named "system" once; subclasses use it for tinting, the
            // game round and achievements.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        protected virtual void Update()
        {
            // Retried every frame until the debuff has been parented under a creature.
            if(needInit)
            {
                init();
                // Keyed on needInit, not on init's return value, so the trigger runs whenever the
                // parent chain was found, even when init returned false for a missing or immune
                // creature.
                if(!needInit)
                {
                    DebufferTrigger();//减益作用到creature身上
                }
                // The first tick is left to later frames, so no takeEffect runs on the frame init
                // succeeds.
                return;
            }

            if (debuffInfo != null && creature != null)
            {
                // A dead creature jumps the timer to the full duration, so the check below passes
                // this same frame: 5 becomes 5 plus deltaTime, for example 5.016.
                if(!creature.IsAlive)
                {
                    duration_timer = debuffInfo.duration_time;
                }

                if (!isOver)
                {
                    duration_timer += Time.deltaTime;
                    // Strict comparison, so expiry deals one last takeEffect before ending; no
                    // interval tick follows on that frame.
                    if (duration_timer > debuffInfo.duration_time)
                    {
                        takeEffect();//最后一下伤害
                        debuffOver();
                        return;
                    }

                    takeEffect_timer += Time.deltaTime;
                    // Uses >=, unlike the duration check: with an interval of 0.5 a tick fires
                    // once the timer reaches 0.5.
                    if (takeEffect_timer >= takeEffect_interval)
                    {
                        takeEffect_timer = 0;
                        takeEffect();
                    }
                }
            }
            else
            {
                // No creature or no info; debuffOver ignores this while needInit is still true.
                debuffOver();
            }
        }

        /// <summary>
        /// Restarts the duration with a new length. If no debuffInfo exists yet, one is built from
        /// the serialized fields; duration_time is also updated so a later init uses the new
        /// length.
        /// </summary>
        public void ResetDuration(float duration)
        {
            duration_timer = 0;
            if(debuffInfo == null)
            {
                debuffInfo = new DebuffInfo();
                debuffInfo.debuffType = debuff_type;
                debuffInfo.damage = damage_value;
                debuffInfo.interval = takeEffect_interval;
            }
            debuffInfo.duration_time = duration;
            duration_time = duration;
        }


        /// <summary>
        /// Arms a finished instance again: the next Update reruns init, which reacquires the
        /// creature from the current parents.
        /// </summary>
        public void reuseDebuff()
        {
            needInit = true;
            canReuse = false;
            isOver = false;
            canReuse_timer = 0f;
        }

        /// <summary>
        /// Takes the creature from the grandparent transform and "noumenon" from the parent, and
        /// needs a "damageObject" child with DamageInfo. Returns true only when the creature exists
        /// and accepts this debuff type; subclasses apply their effect only then.
        /// </summary>
        protected virtual bool init()
        {
            creature = null;
            if(transform.parent == null)
            {
                return false;
            }
            if(transform.parent.parent == null)
            {
                return false;
            }
            // Cleared as soon as both parents exist, before the creature and immunity checks, so
            // init is not retried after either of those fails.
            needInit = false;
            creature = transform.parent.parent.GetComponent<Creature>();
            noumenon = transform.parent.Find("noumenon");
            damageInfo = transform.Find("damageObject").GetComponent<DamageInfo>();
            damageInfo.fell_dowm_dis = 1.0f;
            canReuse = false;
            isOver = false;
            duration_timer = 0f;
            // Starts the tick timer partway: with a 0.5-second interval the first tick comes after
            // about 0.19 seconds, later ones every 0.5.
            takeEffect_timer = takeEffect_interval * 0.618f;
            canReuse_timer = 0f;


            // Built from the fields as they are now; subclass changes to damage_value made after
            // base.init do not reach it.
            debuffInfo = new DebuffInfo();
            debuffInfo.debuffType = debuff_type;
            debuffInfo.damage = damage_value;
            debuffInfo.duration_time = duration_time;
            debuffInfo.interval = takeEffect_interval;
            

            if(creature == null)
            {
                return false;
            }
            
            // A creature this type has no effect on takes at most one delayed hit, and the debuff
            // then ends.
            if (!creature.IsDebuffTakeEffect(debuff_type))
            {
                StartCoroutine(CastOnceDamageDelay());
                return false;
            }

            // The owner sends every parameter to the other clients; a non-owner asks all clients,
            // itself included, to check the owner. Only ScareCrow, HeroBase and Monster creatures
            // send anything, and the first matching type wins.
            if (creature.IsOwner)
            {
                if(creature is ScareCrow)
                {
                    
                    ((ScareCrow)creature).photonView.RPC("RpcOtherGetDebuff", PhotonTargets.Others, debuff_type, damage_value, duration_time, takeEffect_interval);
                }
                else if (creature is HeroBase)
                {
                   
                   ((HeroBase)creature).photonView.RPC("RpcOtherGetDebuff", PhotonTargets.Others, debuff_type, damage_value, duration_time, takeEffect_interval);
                    
                }
                else if (creature is Monster)
                {
                    
                    ((Monster)creature).photonView.RPC("RpcOtherGetDebuff", PhotonTargets.Others, debuff_type, damage_value, duration_time, takeEffect_interval);
                }
                
            }
            else
            {
                //RPC方法要至少有一个自定义参数
                if(creature is ScareCrow)
                {
                    ((ScareCrow)creature).photonView.RPC("RpcCheckOwnerIsHadDebuff", PhotonTargets.All, debuff_type);
                }
                else if (creature is HeroBase)
                {
                    
                    ((HeroBase)creature).photonView.RPC("RpcCheckOwnerIsHadDebuff", PhotonTargets.All, debuff_type);
                    
                }
                else if (creature is Monster)
                {
                    
                    ((Monster)creature).photonView.RPC("RpcCheckOwnerIsHadDebuff", PhotonTargets.All, debuff_type);
                }
            }
            return true;
        }

        /// <summary>
        /// Waits for the end of two frames, then hits only if the hit cannot kill: damage 10 with
        /// defence 5 hits at 20 HP (15 &lt; 20) but not at 15. Ends the debuff either way.
        /// </summary>
        IEnumerator CastOnceDamageDelay()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if(creature != null)
            {
                if(damage_value + creature.propertiesInspector.defence < creature.propertiesInspector.CurrentHp)
                {
                    creature.BeAttackedByDebuff(damage_value, debuff_type, attacker);
                    creature.HardValueHandle(0, 0.0f, new Vector3(-creature.getDir(), 0, 0), 0.2f, 10, 0.8f);
                }
            }

            debuffOver();
        }

        public virtual void PreInit()
        {
        }


      

        public void DebufferTrigger()
        {
            if (creature != null)
            {
                creature.DebuffTrigger(this);
            }
        }


        public void ResetTimer()
        {
            duration_timer = 0;
            canReuse = false;
            isOver = false;
        }

        /// <summary>
        /// The particles under "debuff_effect" stop on every call, even when the guards below
        /// return early; the teardown after them runs at most once per use.
        /// </summary>
        public virtual void debuffOver()
        {
            Transform effectTransform = transform.Find("debuff_effect");
            if(effectTransform != null)
            {
                var particleSystems = effectTransform.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in particleSystems)
                {
                    ps.Stop();
                }
            }

            if (isOver)
            {
                return;
            }
            if(needInit)
            {
                return;
            }

            isOver = true;
            needInit = false;
            // Subclasses that undo changes on the creature must do so before calling this base
            // method, since the reference is dropped here.
            creature = null;
            canReuse_timer = 0f;

            m_debuffCounter = 0;
        }

        public virtual void takeEffect()
        {
        }

        /// <summary>
        /// Marks the instance reusable and drops the creature without running debuffOver;
        /// subclasses reset their own trigger flags alongside.
        /// </summary>
        public virtual void setCanReuse()
        {
            canReuse = true;
            creature = null;
            canReuse_timer = 0f;
        }

        /// <summary>
        /// Only a debuff that is initialised, not over and not marked reusable is ended on
        /// destruction, so subclass undo steps still run.
        /// </summary>
        void OnDestroy()
        {
            if (!canReuse && !needInit && !isOver)
            {
                debuffOver();
            }
        }

        public class DebuffInfo
        {
            public DebuffType debuffType;
            public int damage;
            public float duration_time;
            public float interval;

            /// <summary>
            /// A value of -1 for duration or interval selects the type's default: Burned with both
            /// omitted gives 4 seconds at a 0.8-second interval. None returns null.
            /// </summary>
            public static DebuffInfo GetDebuffInfoByType(DebuffType debuffType, int damage, float duration = -1f, float interval = -1f)
            {

                DebuffInfo debuffInfo = null;

                switch (debuffType)
                {
                    case DebuffType.Burned:
                        debuffInfo = getBurnedInstance(damage, duration == -1f ? 4f : duration, interval == -1f ? 0.8f : interval);
                        break;
                    case DebuffType.Electrical:
                        debuffInfo = getElectricalInstance(damage, duration == -1f ? 3f : duration, interval == -1f ? 0.2f : interval);
                        break;
                    case DebuffType.Freezing:
                        debuffInfo = getFreezingInstance(damage, duration == -1f ? 5f : duration, interval == -1f ? 2f : interval);
                        break;
                    case DebuffType.Poisoned:
                        debuffInfo = getPoisonedInstance(damage, duration == -1f ? 5f : duration, interval == -1f ? 1f : interval);
                        break;
                    case DebuffType.Confused:
                        debuffInfo = getConfusedInstance(damage, duration == -1f ? 5f : duration, interval == -1f ? 1f : interval);
                        break;
                    case DebuffType.Slippery:
                        debuffInfo = getSlipperyInstance(damage, duration == -1f ? 8f : duration, interval == -1f ? 1f : interval);
                        break;
                    case DebuffType.Frozen:
                        debuffInfo = getFrozenInstance(damage, duration == -1f ? 4f : duration, interval == -1f ? 1f : interval);
                        break;
                    case DebuffType.Bleeding:
                        debuffInfo = getBleedingInstance(damage, duration == -1f ? 6f : duration , interval == -1f ? 0.8f : interval);
                        break;
                    case DebuffType.Petrochemical:
                        debuffInfo = getPetrochemicalInstance(damage, duration == -1f ? 7f : duration, interval == -1f ? 1f : interval);
                        break;
                }

                return debuffInfo;
            }


            private static DebuffInfo getBurnedInstance(int damage, float duration = 4f, float interval = 0.8f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Burned,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getElectricalInstance(int damage, float duration = 3, float interval = 0.2f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Electrical,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getFreezingInstance(int damage, float duration = 5, float interval = 2f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Freezing,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getPoisonedInstance(int damage, float duration = 5f, float interval = 1f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Poisoned,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getConfusedInstance(int damage, float duration = 5f, float interval = 1f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Confused,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getSlipperyInstance(int damage, float duration = 8f, float interval = 1f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Slippery,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getFrozenInstance(int damage, float duration = 4f, float interval = 1f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Frozen,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getBleedingInstance(int damage, float duration = 6f, float interval = 0.8f)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Bleeding,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }

            private static DebuffInfo getPetrochemicalInstance(int damage, float duration = 7, float interval = 1)
            {
                return new DebuffInfo()
                {
                    debuffType = DebuffType.Petrochemical,
                    damage = damage,
                    duration_time = duration,
                    interval = interval
                };
            }
        }

        public DebuffInfo getInfo()
        {
            return debuffInfo;
        }

    }
}
