/*
 * A penetrating arrow that spawns the effect named explosion_name at head-on wall contact and at
 * each attack hit. Each explosion faces the arrow's direction, copies its tag and deals 1.2× its
 * damage, and the arrow destroys itself afterward when isDestroyWhenHit is set. At a hit, the
 * explosion is offset half a unit ahead.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_EnergyArrow : Anim_PenetratingArrow
    {
        public string explosion_name;
        public bool isDestroyWhenHit = false;

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
            if (null != animator)
            {
                // Head-on means a side wall, or a top or bottom wall while moving into it.
                if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT || (collide_dir == DIR.UP && speed_vec.y > 0) || (collide_dir == DIR.DOWN && speed_vec.y < 0))
                {
                    GameObject e = ddSystem.effectsMgr.getEffectByName(explosion_name);
                    e.transform.position = transform.position;
                    e.GetComponent<Entity>().changeDir(m_ent.getDir());
                    DamageInfo arrow_damage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    DamageInfo explosion_damage = e.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    explosion_damage.tag = arrow_damage.tag;
                    // Truncated 1.2× damage; 25 gives 30 and 24 gives 28.
                    explosion_damage.damage = (int)(arrow_damage.damage * 1.2f);
                    if (isDestroyWhenHit)
                    {
                        GameObject.Destroy(gameObject);
                    }
                }
            }
        }

        protected override void attackCollided()
        {
            base.attackCollided();
            GameObject e = ddSystem.effectsMgr.getEffectByName(explosion_name);
            Vector3 targetPos = transform.position;
            // Places the hit explosion 0.5 ahead in facing direction.
            targetPos.x += m_ent.getDir() * 0.5f;
            e.transform.position = targetPos;
            e.GetComponent<Entity>().changeDir(m_ent.getDir());
            DamageInfo arrow_damage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo explosion_damage = e.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            explosion_damage.tag = arrow_damage.tag;
            explosion_damage.damage = (int)(arrow_damage.damage * 1.2f);
            if (isDestroyWhenHit)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
