/*
 * Runs a monster that shuttles near its target and attacks in one of two ways chosen at random.
 * attack0 turns into a roll that steers around blocks for 3–6 seconds, and attack1 becomes three
 * sine-shaped hops toward the target. attack() starts each mode once its animation passes 60
 * percent. move() then steers by the isRolling and isJumping flags instead of the base move types.
 * Both modes end by playing born and putting the attack on a 4–5 second cooldown.
 */
using UnityEngine;

namespace Solvenex
{
public class AI_Rollingmon : MonsterAI
{
    /// <summary>
    /// These speed multipliers apply to MoveSpeed. The jump constants give a 2-unit peak and 0.7
    /// seconds per hop.
    /// </summary>
    private const float rolling_speed_factor = 7f;
    private const float jumping_speed_factor = 5f;
    private const float jumping_height = 2f;
    private const float jumping_once_duration = 0.7f;

    private Transform m_noumenon;
    private float noumenon_height_origin;

    // 滚滚怪的转动状态控制
    private bool isRolling;
    private Vector2 rolling_dir;
    private float rolling_timer;

    // 滚滚怪的跳跃状态控制
    private bool isJumping;
    private Vector2 jumping_dir;
    private int jumping_times;
    private float jumping_once_timer;


    public AI_Rollingmon()
    {
    }

    protected override void Start()
    {
        base.Start();

        m_noumenon = transform.Find("noumenon");
        // This is the body's resting height. Jumps raise the body, and the end of the hops and the
        // animal-to-monster init restore it.
        noumenon_height_origin = m_noumenon.localPosition.y;

        monster.MaxEstimatespeed = 12f;
    }

    protected override void resetTarget()
    {
        base.resetTarget();
        // Keeps the target fixed while any state other than idle or move is playing.
        if (monsterAnim.isNotInState("idle") && monsterAnim.isNotInState("move"))
        {
            // 攻击时 不改变攻击目标
            return;
        }
        if (null == attack_target)
        {
            // 攻击范围不能太大 因为有滚动攻击
            attack_target = MyAI.getFarthestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 10f);
        }
        else
        {
            Transform new_target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 20f);
            if (null != new_target)
            {
                attack_target = new_target;
            }
        }
	}

	private void collideWall(DIR collide_dir)
	{
        // Reflects the roll direction on the axis of the wall hit: x for left or right, y for up
        // or down.
        if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT)
        {
            rolling_dir.x = -rolling_dir.x;
        }
        else if (collide_dir == DIR.UP || collide_dir == DIR.DOWN)
        {
            rolling_dir.y = -rolling_dir.y;
        }
    }

	protected override void move()
    {
        // 基类AI处理 寻路移动
        base.move();

        if (!isRolling && !isJumping)
        {
            if (m_moveType == MonsterMoveType.None)
            {
                int rand = UnityEngine.Random.Range(0, 10);
                if (rand == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 4f)
                {
                    // Within 4 it backs off; otherwise it closes in. One choice in ten is a rest.
                    beginMoveAwayForTarget(UnityEngine.Random.Range(2f, 5f), 7f, UnityEngine.Random.Range(0f, 0.2f));
                }
                else
                {
                    beginMoveToTargetYPrefered(UnityEngine.Random.Range(1f, 3f), 3, 3f);
                }
            }
        }
        else if (isRolling)
        {
            // A blocked roll gets pushed along the free axis. A side block adds ±1 to y by the
            // roll's vertical sign, and a top or bottom block adds ±1 to x. If both apply, y is
            // forced to -1 when up is blocked and to +1 otherwise.
            Vector2 newOff = rolling_dir * rolling_speed_factor * monster.MoveSpeed;
            if (monster.moveHandler.isBlock())
            {
                // 水平阻挡 向垂直方向运动  (y方向存在微小浮动)
                if ((!monster.moveHandler.canLeft || !monster.moveHandler.canRight))
                {
                    if (rolling_dir.y > 0f) newOff.y += 1;
                    else newOff.y -= 1;
                }

                // 垂直阻挡 向水平方向运动 （上下mask重合 产生问题）
                if ((!monster.moveHandler.canUp || !monster.moveHandler.canDown))
                {
                    if (rolling_dir.x > 0f) newOff.x += 1;
                    else newOff.x -= 1;

                    // +-x -+y  阻挡方向是单个排水沟
                    if ((!monster.moveHandler.canLeft || !monster.moveHandler.canRight))
                    {
                        // 撞右侧单个排水沟
                        if (!monster.moveHandler.canUp)
                        {
                            newOff.y = -1;
                        }
                        // 撞左侧单个排水沟
                        else
                        {
                            newOff.y = 1;
                        }
                    }
                }
            }
            monster.moveHandler.offset_x = newOff.x;
            monster.moveHandler.offset_y = newOff.y * 1.66f;

            if (newOff.x * monster.getDir() < 0f)
            {
                // 反向了
                monster.moveHandler.needTurn = true;
            }

            // When the roll time runs out, go back to born, drop the pending attack and wait 4–5
            // seconds.
            rolling_timer -= Time.deltaTime;
            if(rolling_timer < 0f)
            { // 滚动时间到
                isRolling = false;
                monsterAnim.animator.Play("born"); // 恢复原始态
                doAttack = false;
                attack_timer = UnityEngine.Random.Range(4f, 5f);
            }
            // If the target gets more than 10 away horizontally, aim straight at it again, without
            // the 45-degree widening used at roll start.
            if(diff_x_abs > 10f)
            {
                Vector2 destination = attack_target.position - transform.position;
                rolling_dir = destination.normalized;
            }
        }
        else if(isJumping)
        {
            // 按照正弦啪嗒啪嗒跳
            float fraction = jumping_once_timer / jumping_once_duration;
            float jump_height = jumping_height * UnityEngine.Mathf.Sin(fraction * UnityEngine.Mathf.PI);
            Vector3 newPos = m_noumenon.localPosition;
            newPos.y = noumenon_height_origin + jump_height - 0.1f;
            m_noumenon.localPosition = newPos;


            Vector2 newOff = jumping_dir * jumping_speed_factor * monster.MoveSpeed;
            monster.moveHandler.offset_x = newOff.x;
            monster.moveHandler.offset_y = newOff.y * 1.5f; // 垂直阻挡检测并不灵敏 所以增加y方向初速度

            if (newOff.x * monster.getDir() < 0f)
            {
                // 反向了  跳跃攻击说明距离实际较远 所以要转向为攻击做铺垫
                monster.moveHandler.needTurn = true;
            }

            // Each hop lasts 0.7 seconds, so three hops take about 2.1 seconds, with a re-aim
            // between hops.
            jumping_once_timer += Time.deltaTime;
            if(jumping_once_timer > jumping_once_duration)
            { // 单次跳跃攻击时间到
                jumping_times--;
                if(jumping_times > 0)
                { // 还需继续跳跃
                    jumping_once_timer = 0;

                    Vector2 destination = attack_target.position - transform.position;
                    // 最终运动方向为 攻击方向的水平和垂直方向各自接近45度 并保证能攻击到即不能quadant
                    if(UnityEngine.Mathf.Abs(destination.x) < UnityEngine.Mathf.Abs(destination.y))
                    {
                        if(destination.x > 0f)
                        {
                            destination.x = UnityEngine.Mathf.Abs(destination.y);
                        }
                        else
                        {
                            destination.x = -UnityEngine.Mathf.Abs(destination.y);
                        }
                    }

                    jumping_dir = destination.normalized;
                }
                else
                {
                    // After the last hop, restore the body height and end the same way as the
                    // roll, with born and a 4–5 second cooldown.
                    Vector3 newP = m_noumenon.localPosition;
                    newP.y = noumenon_height_origin;
                    m_noumenon.localPosition = newP;

                    isJumping = false;
                    monsterAnim.animator.Play("born");
                    doAttack = false;
                    attack_timer = UnityEngine.Random.Range(4f, 5f);
                }
            }
        }
    }

    protected override void attack()
    {
        // attack0 变形移动  ；  attack1 多段跳跃
        base.attack();
        // An attack starts only outside the run state and farther than 1 from the target, split
        // evenly between the two kinds.
        if (monsterAnim.isNotInState("run") && doAttack && dist_2_target > 1f && monsterAnim.isCanAtk())
        {
            doAttack = false;
            turnToTarget();
            int rand = UnityEngine.Random.Range(0, 10);
            if (rand < 5)
            {
                monsterAnim.attack0();
            }
            else
            {
                monsterAnim.attack1();
            }
        }

        if (!monsterAnim.isNotInState("attack0"))
        { // 前进滚动攻击状态
            // Past 60 percent of attack0 the roll starts. The move type is cleared so a new one is
            // chosen after the roll.
            if (monsterAnim.cur_stateInfo.normalizedTime > 0.6f)
            {
                isRolling = true;
                monsterAnim.animator.Play("run"); // 仅仅使用run作用来显示正在滚动
                m_moveType = MonsterMoveType.None; // 重新选择移动模式

                Vector2 destination = attack_target.position - transform.position;
                // 既然滚动 可以等比例加速移动
                if (UnityEngine.Mathf.Abs(destination.x) < UnityEngine.Mathf.Abs(destination.y))
                {
                    if (destination.x > 0f)
                    {
                        destination.x = UnityEngine.Mathf.Abs(destination.y);
                    }
                    else
                    {
                        destination.x = -UnityEngine.Mathf.Abs(destination.y);
                    }
                }
                rolling_dir = destination.normalized;
                // The roll lasts 3 to 6 seconds.
                rolling_timer = UnityEngine.Random.Range(3f, 6f);
            }
        }
        else if (!monsterAnim.isNotInState("attack1"))
        { // 跳跃攻击状态
            if (monsterAnim.cur_stateInfo.normalizedTime > 0.6f)
            {
                isJumping = true;
                monsterAnim.animator.Play("run"); // 仅仅使用run作用来显示正在滚动
                m_moveType = MonsterMoveType.None; // 重新选择移动模式

                Vector2 destination = attack_target.position - transform.position;
                // 既然滚动 可以等比例加速移动
                if (UnityEngine.Mathf.Abs(destination.x) < UnityEngine.Mathf.Abs(destination.y))
                {
                    if (destination.x > 0f)
                    {
                        destination.x = UnityEngine.Mathf.Abs(destination.y);
                    }
                    else
                    {
                        destination.x = -UnityEngine.Mathf.Abs(destination.y);
                    }
                }
                jumping_dir = destination.normalized;

                // Three hops, with the first hop's timer starting at 0.
                jumping_times = 3;
                jumping_once_timer = 0;
            }
        }
    }

    // Monster变身来的 都是idle状态 初始化AI
    protected override void AnimalChangeToMonsterInit()
    {
        // Clears both special modes and the pending attack, and puts the body back at rest height,
        // so a monster changed from an animal starts with no roll, hop or attack pending.
        base.AnimalChangeToMonsterInit();

        isRolling = false;
        isJumping = false;
        doAttack = false;
        m_moveType = MonsterMoveType.None;

        Vector3 newPos = m_noumenon.localPosition;
        newPos.y = noumenon_height_origin;
        m_noumenon.localPosition = newPos;
    }
}
}
