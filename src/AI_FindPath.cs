/*
 * Keeps the base monster movement and attack and changes only how the target is chosen. With no
 * target it takes the nearest hero within 10. Once a target exists, it takes the nearest hero
 * within 12.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_FindPath : MonsterAI
    {
        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 10f);
            }
            else
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 12f);
            }
        }


        protected override void move()
        {
            base.move();
        }


        protected override void attack()
        {
            base.attack();
        }
    }
}
