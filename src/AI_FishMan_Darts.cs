/*
 * Controls a fish-man that closes in three-way. When almost exactly level with the target in Y and
 * in range, it plays one of three attack animations at random, then backs away or rests. Two
 * animation-event handlers drive a jump. On the owner, the jump dashes with the speed_duration
 * string, prefixed with a minus sign when already in attack range. The landing handler restarts
 * attack0 or attack1 from the first frame.
 */
using UnityEngine;

public class AI_FishMan_Darts : Solvenex.MonsterAI
{
    /// <summary>
    /// Set in Start and read only by AnimEvt_FishmanJump, as the argument to monster.DashFront.
    /// </summary>
    private string speed_duration = string.Empty;

    protected override void Start()
    {
        base.Start();
        speed_duration = "10_0.3";
        Start_Hotfix();
    }

    private void Start_Hotfix()
    {
        
    }
    
    protected override void resetTarget()
    {
        base.resetTarget();

        //如果没有目标
        if (null == attack_target)
        {
            //优先攻击距离最短的
            attack_target = Solvenex.MyAI.getNearestTransform(hero_layer.transform, this.transform, 10.0f);
        }
        else
        {
            //优先攻击距离最短的
            attack_target = Solvenex.MyAI.getNearestTransform(hero_layer.transform, this.transform, 15.0f);
        }
    }

    protected override void Update()
    {
        base.Update();
        //在死亡的情况下，下面代码必须生效
        if (!monster.IsAlive)
        {
            // While dead, the animator speed and speed factor are forced back to 1 every frame.
            monsterAnim.animator.speed = 1;
            monster.AnimatorSpeedFactor = 1;
        }

        Update_Hotfix();
    }

    private void Update_Hotfix()
    {
    }

    protected override void move()
    {
        base.move();

        if (m_moveType == Solvenex.MonsterAI.MonsterMoveType.None)
        {
            //如果状态为none，设置为一种移动状态
            var rd_action = Random.Range(0, 10);
            if (rd_action == 0)
            {
                beginRest(Random.Range(0.2f, 1.5f));
            }
            else
            {
                beginMoveToTargetThreeWay(3, 6);
            }
        }

        if (monster.moveHandler.isBlock())
        {
            beginBlockMove(2.0f);
        }
    }

    protected override void attack()
    {
        base.attack();

        if (dist_2_target < monster.AttackDis && diff_y_abs < 0.1f && doAttack == true && monsterAnim.isCanAtk())
        {
            doAttack = false;
            turnToTarget();


            // Roughly 30% attack1 and 30% attack0. The remaining values, including exactly 0.3, go
            // to skill.
            var randValue = Random.value;

            if (randValue < 0.3f)
            {
                monsterAnim.attack1();
            }
            else if(randValue > 0.3f && randValue < 0.6f)
            {
                monsterAnim.attack0();
            }
            else
            {
                monsterAnim.skill();
            }

            // A 20% chance to back away; otherwise a random 0.2–1 rest.
            if (Random.Range(0, 100) < 20)
            {
                beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(4f, 7f), 0.12f);
            }
            else
            {
                beginRest(Random.Range(0.2f, 1f));
            }
        }
    }

    //执行反方向的跳跃动作
    private void AnimEvt_FishmanJump()
    {
        // Only the owning client issues the dash.
        if (!monster.IsOwner)
        {
            return;
        }
        if (dist_2_target > monster.AttackDis)
        {
            monster.DashFront(speed_duration);
        }
        else
        {
            monster.DashFront("-" + speed_duration);
        }
    }

    private void AnimEvt_JumpEndAndAttack()
    {
        var randValue = Random.value;

        if (randValue < 0.5f)
        {
            monsterAnim.animator.Play("attack0", 0, 0f);
            // Update(0) applies the restarted state at once instead of waiting for the next
            // animator step.
            monsterAnim.animator.Update(0);
        }
        else if (randValue >= 0.5f)
        {
            monsterAnim.animator.Play("attack1", 0, 0f);
            monsterAnim.animator.Update(0);
        }
    }
}
