/*
 * Throws a bomb from its start toward a target point along a sine-shaped arc and triggers its
 * explode animation on arrival. The target is the spawner's attack target if ExtraObjGenerator
 * runs before Start. Otherwise it is a random discovered hero, or failing that a point 8 units
 * ahead. Start derives the arc constants A and K from the start distance. Each Update moves the
 * root straight toward the target and sets the noumenon child's height from the remaining
 * distance.
 */
using System;
using UnityEngine;


namespace Solvenex
{
    public class Anim_fruitBomb : FlyingObj
    {
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            if (!isInit)
            {
                Transform temp_target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 30);
                if (temp_target != null)
                {
                    target_pos = temp_target.position;
                }
                else
                {
                    target_pos = transform.position + new Vector3((float)(8 * m_ent.getDir()), 0f, 0f);
                }
            }
            startPos = transform.localPosition;
            target_pos.y = target_pos.y - 0.15f;
            start_dist = MyMath.Distance(startPos, target_pos);
            Vector3 temp_vec = noumenon.localPosition;
            temp_vec.y = start_height;
            noumenon.localPosition = temp_vec;
            // Peak height A grows with distance, and K is chosen so the arc begins at
            // start_height: at dist = start_dist the sine argument is K/(K+d1) = angle, and
            // A*sin(PI*angle) = start_height. Example: d1 = 10 gives A = 4.65, angle ≈ 0.193 and K
            // ≈ 2.39; at dist 0 the argument is 1 and the height is 0.
            A = start_dist * fly_height_factor + start_height;
            float angle = Mathf.Asin(start_height / A) / Mathf.PI;
            K = (angle * start_dist) / (1 - angle);
            if (start_dist < 5)
            {
                // Short throws slow down in proportion to their length: d1 = 2 gives 5 - 5*3/5 = 2
                // units per second.
                move_speed = move_speed - move_speed * (5 - start_dist) / 5;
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

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (!isBombed)
            {
                Vector3 temp = target_pos - transform.localPosition;
                temp = Vector3.ClampMagnitude(temp.normalized * move_speed * Time.deltaTime, temp.magnitude);
                transform.localPosition = transform.localPosition + temp;
                float dist = MyMath.Distance(target_pos, transform.localPosition);
                float height = A * Mathf.Sin(Mathf.PI * ((K + start_dist - dist) / (K + start_dist)));
                Vector3 pos = noumenon.localPosition;
                pos.y = height;
                noumenon.localPosition = pos;
                // Explodes within 0.1 of the target; the frame step is clamped to the remaining
                // distance, so it cannot overshoot this window.
                if (dist < 0.1f)
                {
                    animator.CrossFade("explode", 0.1f);
                    isBombed = true;
                }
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
            MonsterAI monster= generator.GetComponent<MonsterAI>();
            if (monster!=null)
            {
                Transform generator_target = monster.getAttackTarget();
                if (generator_target != null)
                {
                    target_pos = generator_target.position;
                    // This only takes effect if it runs before Start, which reads isInit to decide
                    // whether to pick its own target.
                    isInit = true;
                }
            }
        }

        public float start_height = 2.65f;
        float fly_height_factor = 0.2f;
        float start_dist;
        float move_speed = 5;
        [NonSerialized]
        public Vector3 target_pos;
        bool isBombed;
        float A, K;//y = A*sin(PI*((k+d1-dist)/(k+d1)));
        bool isInit = false;
    }
}
