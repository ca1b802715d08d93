/*
 * Electric stun debuff. PreInit binds the creature and sizes the particle effect. init freezes a
 * Hero's input or zeroes another creature's move speed and speeds its animations 1.5 times. Each
 * tick replays a hit reaction, and debuffOver reverses those changes.
 */
using UnityEngine;

namespace Solvenex
{
    public class DebuffElectrical : Debuff
    {
        private Animator creature_animator;
        public ParticleSystem particle_sys;

        /// <summary>
        /// Records that init applied the stun, so debuffOver undoes it once and setCanReuse forgets
        /// it.
        /// </summary>
        private bool isTriggerEle = false;
        float beElectric_animSpeedUp = 1.5f;

        void Awake()
        {
            debuff_type = DebuffType.Electrical;
        }

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }
        

        public override void setCanReuse()
        {
            base.setCanReuse();
            isTriggerEle = false;
        }


        protected override bool init()
        {
            bool result = base.init();
            if (!result)
            {
                return false;
            }

            if (!isOver && !needInit && creature != null)
            {
                isTriggerEle = true;
                if (creature is Hero)
                {
                    ((Hero)creature).IgnoreInput(true);
                }
                else
                {
                    creature.moveSpeed_factor = 0f;
                }
                creature.multiplyAnimSpeedFactor(beElectric_animSpeedUp);
            }
            return true;
            
        }

        /// <summary>
        /// Must run before the first Update: Update returns at once while creature is null, so
        /// without PreInit init is never reached.
        /// </summary>
        public override void PreInit()
        {
            base.PreInit();

            creature = transform.parent.parent.GetComponent<Creature>();
            creature_animator = creature.GetComponent<Animator>();


            Vector3 bodySize = creature.BodySize;
            // Grows with body area and is capped at 1.5: a 2 by 1.5 body gives 1 + 2/2.5 = 1.8,
            // capped to 1.5.
            float eleStartSize = 1f + (bodySize.x * bodySize.y - 1f) / 2.5f;
            if(eleStartSize > 1.5f)
                 eleStartSize = 1.5f;
            // The int cast truncates before multiplying: a start size of 1.5 gives 10 + (int)0.5 *
            // 8 = 10.
            int eleEmissionRate = 10 + (int)(eleStartSize - 1f) * 8;
            particle_sys.startSize = eleStartSize;
            ParticleSystem.EmissionModule eleEmission = particle_sys.emission;
            eleEmission.rate = new ParticleSystem.MinMaxCurve(eleEmissionRate);

            //修改特效y轴
            Vector3 eftPos = particle_sys.transform.localPosition;
            // Centres the effect vertically on the body.
            eftPos.y = bodySize.y / 2f;
            particle_sys.transform.localPosition = eftPos;
           
        }

        public override void debuffOver()
        {
            if (isTriggerEle && null != creature)
            {
                isTriggerEle = false;
                if (creature is Hero)
                {
                    ((Hero)creature).IgnoreInput(false);
                }
                else
                {
                    creature.moveSpeed_factor = 1f;
                }
                // Divides out the same 1.5 factor applied in init.
                creature.multiplyAnimSpeedFactor(1f / beElectric_animSpeedUp);
            }
            base.debuffOver();
        }

        protected override void Update()
        {
            if (creature == null)
                return;
            // A creature that falls down ends the stun early.
            if (creature.IsFellDown && !isOver)
            {
                debuffOver();
            }
            
            base.Update();
        }

        public override void takeEffect()
        {
            base.takeEffect();            

            if (creature == null)
                return;

            // Deals no damage; only restarts "beAttackedA" with a 0.1-second blend, skipped for
            // dead or fallen creatures.
            if (creature.IsAlive && !creature.IsFellDown)
            {
                creature_animator.CrossFade("beAttackedA", 0.1f);
            }           
            
        }
    }
}
