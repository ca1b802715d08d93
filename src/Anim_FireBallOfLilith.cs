/*
 * Lobs a fireball in an arc toward a chosen point and explodes it on arrival. Start fixes the
 * target, the launch height and the arc constants. Update moves the root in a straight line and
 * sets the visible body's height from the distance still to go. The target comes from the
 * generator's MonsterAI if ExtraObjGenerator sets it before Start, otherwise from a random hero
 * within 30 units, otherwise from a point 8 units ahead.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_FireBallOfLilith : FlyingObj
    {
        [System.NonSerialized]
        public Vector3 target_pos;

        public float start_height = 2.65f;

        public float fly_height_factor = 0.2f;

        private float start_dist;

        private bool isBombed;

        /// <summary>
        /// A is the arc amplitude and K is a phase offset. Together they make the height curve
        /// start at start_height and end at 0.
        /// </summary>
        private float A;
        private float K;
        /// <summary>
        /// ExtraObjGenerator sets this when it has already fixed target_pos, so Start must not
        /// overwrite the target.
        /// </summary>
        private bool isInit;

        private float move_speed = 5;

        [SerializeField]
        private float destroy_time = 1f;

        protected override void Start()
        {
            base.Start();

            if (!isInit)
            {
                Transform target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 30);
                if (target != null)
                {
                    target_pos = target.position;
                }
                else {//无攻击目标
                    // With no target, the fireball aims 8 units ahead along its facing, at the
                    // same height.
                    target_pos = transform.position + new Vector3(8 * m_ent.getDir(), 0f);
                }
            }
            
            GetComponent<ParticlePlayEvent>().PlayParticleSystem(0);

            startPos = transform.localPosition;
            target_pos.y -= 0.15f;
            start_dist = MyMath.Distance(startPos, target_pos);
            Vector3 t_pos = noumenon.localPosition;
            t_pos.y = start_height;
            noumenon.localPosition = t_pos;

            // Example: a start_dist of 10 with the defaults gives A = 10*0.2 + 2.65 = 4.65.
            A = start_dist * fly_height_factor + start_height;

            // start_height never exceeds A here, so Asin gets a valid argument. sita is the arc
            // phase, as a fraction of pi, at which the height equals start_height (about 0.193 in
            // the example).
            float sita = Mathf.Asin(start_height / A) / Mathf.PI;

            // K/(K+start_dist) works out to sita, so at launch Update computes A*sin(pi*sita) =
            // start_height. In the example, K is about 2.39.
            K = sita * start_dist / (1 - sita);

            if (start_dist < 5)
            {
                // Short throws slow down linearly: a start_dist of 3 gives 5 - 5*2/5 = 3.
                move_speed -= move_speed * (5 - start_dist) / 5;
            }

            if (target_pos.x > transform.localPosition.x)
            {
                m_ent.changeDir(1);
            }
            else
            {
                m_ent.changeDir(-1);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!isBombed)
            {
                Vector3 delta_p = target_pos - transform.localPosition;
                delta_p = Vector3.ClampMagnitude(delta_p.normalized * move_speed * Time.deltaTime, delta_p.magnitude);
                transform.localPosition += delta_p;

                float distance = MyMath.Distance(target_pos, transform.localPosition);
                // The phase runs from sita at launch to 1 at the target, so the height falls to 0
                // exactly where the fireball explodes.
                float height_move = A * Mathf.Sin(Mathf.PI * ((K + start_dist - distance) / (K + start_dist)));
                Vector3 t_pos = noumenon.localPosition;
                t_pos.y = height_move;
                noumenon.localPosition = t_pos;

                // The frame step is clamped to the remaining distance, so the position lands on the
                // target instead of overshooting it.
                if (distance < 0.1f)
                {
                    BornExplode(destroy_time);
                }
            }
        }


        private void BornExplode(float destroy_time)
        {
            // This guard makes the explosion effect and the delayed Destroy happen once, even
            // though Update keeps running until the object goes away.
            if (!isBombed)
            {
                GetComponent<ParticlePlayEvent>().StopParticleSystem(0);
                // Particle slot 0 is the flight trail started in Start, and slot 1 is the
                // explosion.
                GetComponent<ParticlePlayEvent>().PlayParticleSystem(1);
                transform.Find("shadow").gameObject.SetActive(false);
                Destroy(gameObject, destroy_time);
                isBombed = true;
            }
        }

        public override void ExtraObjGenerator(Transform generator)
        {
            base.ExtraObjGenerator(generator);

            if (generator == null)
            {
                Debug.Log("fruitBomb obj generator is null");
                return;
            }

            MonsterAI monster_ai = generator.GetComponent<MonsterAI>();
            // Without a MonsterAI, or without an attack target, isInit stays false and Start picks
            // a target itself.
            if (monster_ai != null)
            {
                Transform attack_target = monster_ai.getAttackTarget();
                if (attack_target != null)
                {
                    target_pos = attack_target.position;
                    isInit = true;
                }
            }
        }
    }
}
