/*
 * Drives a giant monster that walks straight at its target and attacks when it is within
 * AttackDis. The nearest hero is chosen within 10 units at first and within 12 afterwards, and
 * each reset replaces the target with the result. Outside attack range, move steers toward the
 * target. Inside range it idles facing the target while attack plays attack0 whenever doAttack is
 * set.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex {
public class AI_Giant : MonsterAI
{
    override protected void Start()
    {
        base.Start();

        attack_rate = 2f;
    }

    override protected void resetTarget()
    {
        base.resetTarget();
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10f);
        }
        else {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 12f);
        }
    }

    override protected void move()
    {
        base.move();

        if (dist_2_target < monster.AttackDis) {
            if (diff_x * monster.getDir() < 0) {
                monster.moveHandler.needTurn = true;
            }
            monsterAnim.idle();
        }
        else {
            // monsterAnim.move() reports whether the animator allows moving, and the offsets are
            // written only then.
            bool isCanMove = monsterAnim.move();
            if (isCanMove) {
                Vector3 dir = MyAI.moveToTargetYPreferred(attack_target, transform, monster.MoveSpeed, 10);
                monster.moveHandler.offset_x = dir.x;
                monster.moveHandler.offset_y = dir.y;
                // The monster turns when its horizontal movement opposes the way it faces.
                if (dir.x * monster.getDir() < 0)
                {
                    monster.moveHandler.needTurn = true;
                }
            }
        }
    }

    override protected void attack()
    {
        base.attack();
        if (dist_2_target < monster.AttackDis)
        {
            if (doAttack) {
                doAttack = false;
                monsterAnim.attack0();
            }
        }
    }
}

}
