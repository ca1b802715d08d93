/*
 * A poison blob that picks a random landing point in Start. It then slides toward that point while
 * its noumenon drops from start_height, with both speeds set so they finish together after
 * fall_time seconds. Start also attaches a debuffType debuff scaled from the damage. Dropping
 * below 0.2, a hit, or a blocking wall moves the animator to hit or fall. Update moves the blob
 * only in born or flying, so motion stops.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_SpiderPoisonBullet_DevilSpider : FlyingObj
    {
        public float start_height;
        public Debuff.DebuffType debuffType;
        /// <summary>
        /// Offset of the landing cone's center, with x mirrored by facing.
        /// </summary>
        public Vector2 center_offset;
        public float radius;
        /// <summary>
        /// Half-width in degrees of the random landing angle.
        /// </summary>
        public float degree;
        public bool isAroundSelf;
        public float fall_time = 1f;

        private Vector3 to_pos;
        private float fall_speed;
        private float move_speed;

        protected override void Start()
        {
            base.Start();

            Vector3 pos = noumenon.localPosition;
            pos.y = start_height;
            noumenon.localPosition = pos;

            DamageInfo danmage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Strength is damage/5 + 1 by integer division, e.g. 12 gives 3.
            Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(debuffType, danmage.damage / 5 + 1, -1, -1);

            // A null result leaves any existing debuff_obj as it is.
            if (null != debuff)
            {
                danmage.debuff_obj = debuff;
            }

            if (isAroundSelf)
            {
                Vector3 temp = transform.position;
                float randomdegree = Random.Range(-degree, degree);
                // About half the time the angle flips by 180, so the blob lands on either side.
                if (Random.Range(0, 10) < 5)
                {
                    randomdegree += 180;
                }
                // The radius lies between a third and the full value. The y offset is scaled by
                // 0.2, which flattens the circle into an ellipse.
                float _randomRadius = Random.Range(radius / 3, radius);
                temp.x += Mathf.Cos(Mathf.Deg2Rad * randomdegree) * _randomRadius;
                temp.y += Mathf.Sin(Mathf.Deg2Rad * randomdegree) * _randomRadius * 0.2f;
                to_pos = temp;
            }
            else
            {
                int dir = GetComponent<Entity>().getDir();
                Vector3 temp = transform.position;
                temp.x += dir * center_offset.x;
                temp.y += center_offset.y;

                float randomdegree = Random.Range(-degree, degree);
                // Facing left mirrors the cone to the left side.
                if (dir < 0)
                {
                    randomdegree += 180;
                }
                randomdegree = Mathf.Deg2Rad * randomdegree;
                // Here the radius starts at 0, so the blob may land at the cone's center.
                float _randomRadius = Random.Range(0, radius);

                temp.x += Mathf.Cos(randomdegree) * _randomRadius;
                temp.y += Mathf.Sin(randomdegree) * _randomRadius;
                to_pos = temp;
            }

            // Example: a distance of 3 with fall_time 1 gives 3 per second, and start_height 2
            // gives a fall of 2 per second. fall_time must not be zero.
            move_speed = MyMath.Distance(to_pos, transform.position) / fall_time;
            fall_speed = start_height / fall_time;
        }

        protected override void Update()
        {
            base.Update();

            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (info.fullPathHash == Animator.StringToHash("Base Layer.flying") || info.fullPathHash == Animator.StringToHash("Base Layer.born"))
            {
                // The heading is recomputed toward to_pos every frame, and the z difference is
                // dropped.
                Vector2 vec = to_pos - transform.position;
                vec = vec.normalized * move_speed * Time.deltaTime;
                Vector3 pos = transform.localPosition;
                pos.x += vec.x;
                pos.y += vec.y;
                transform.localPosition = pos;

                float v_speed = fall_speed * Time.deltaTime;
                Vector3 falling_pos = noumenon.localPosition;
                falling_pos.y -= v_speed;
                noumenon.localPosition = falling_pos;

                if (falling_pos.y < 0.2)
                {
                    animator.Play("hit");
                }
            }
        }

        protected override void attackCollided()
        {
            base.attackCollided();

            if (null != animator)
            {
                animator.CrossFade("hit", 0.1f);
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            // The same rule as the missile: side walls always count, and top or bottom walls count
            // only when moving into them. A blocked blob goes to fall.
            if (null != animator
                && (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT || (collide_dir == DIR.UP && speed_vec.y > 0) || (collide_dir == DIR.DOWN && speed_vec.y < 0)))
            {
                animator.CrossFade("fall", 0.1f);
            }
            else
            {
                isHit = false;
            }
        }
    }
}
