/*
 * Drives a mage enemy that keeps its distance and alternates a melee-range shot with a ring of
 * explosions around the target. attack() prefers the shot in its band and otherwise, when the
 * explosion timer has expired, plays attack1. EvtBornExplosion on the master client then runs a
 * coroutine that places explosions one by one around the target's position. The ring's start
 * angle, direction and spacing come from the public fields.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex{
public class AI_ForgottenMega_Blue : MonsterAI {
    public float explode_interval; //炸弹相隔时间
    /// <summary>
    /// The ring has 360 / explode_angle explosions in integer division; e.g. 30 gives 12.
    /// </summary>
    public int explode_angle; //炸弹相隔角度
    public float explode_dist; //爆炸距离
    /// <summary>
    /// Compared with Random.value, so a value from 0 to 1 is the chance of the reversed direction.
    /// </summary>
    public float reverse_rate; //逆时针出现概率
    private Extra_DamageObject extra_damage_obj;
    private float explosion_timer;
	
	
    protected override void Start() {
        base.Start();
        this.skill_rate = 5;
        this.extra_damage_obj = this.GetComponent<Extra_DamageObject>

();
    }
    protected override void resetTarget() {
        base.resetTarget();
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9);
        } else {
            Transform tt = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 15);
            if (null != tt) {
                attack_target = tt;
            }
        }
    }
    protected override void discoverTarget() {
        base.discoverTarget();
        reset_target_time = 3;
    }

    protected override void move() {
        base.move();

        if (m_moveType == ActionType.shift) {
            int rate = Random.Range(0, 10);
            if (rate < 2) {
                beginRest(Random.Range(0.5f, 1.5f));
            } else if (isTargetMuzzy) {
                beginMoveToTargetYPrefered(2f, 10, 2.5f);
            } else if (dist_2_target < 3.5f) {
                beginMoveAwayTargetXAwayYNear(2f);
            } else if (rate < 6) {
                beginMoveToTargetYPrefered(3, 5, 2f);
            } else { //绕圈
                beginMoveAroundForTargetOneSideAnotherWay(4, 5, 0.12f);
            }
        }

        if (this.monster.moveHandler.isBlock()) {
            beginBlockMove(2);
        }
    }

    protected override void attack() {
        base.attack();
        // Decrements every call with no floor; only the sign matters.
        explosion_timer -= Time.deltaTime;
        if (!doAttack || !monsterAnim.isCanAtk()) {
            return;
        }

        // The shot band lies between half and all of AttackDis on nearly the same row; after a
        // shot, rest comes with a 50% chance.
        if (dist_2_target < monster.AttackDis &&
            dist_2_target > monster.AttackDis * .5f &&
            diff_y_abs < .40f) { //近战

            if (!attack_target) {
                beginRest(Random.Range(0.5f, 2f));
                return;
            }
            Creature c = attack_target.GetComponent<Creature>();
            if (!c) {//被代理人离开场景
                beginRest(Random.Range(0.5f, 2f));
                return;
            }

            doAttack = false;
            turnToTarget();

            extra_damage_obj.ExtraObj_Attack_id = c.NetId;
            monsterAnim.attack0();
            if (Random.Range(0, 10) < 5) {
                beginRest(Random.Range(0.3f, 1f));
            }
        } else if (//圈攻
                (explosion_timer < 0) && //CD ok
                dist_2_target < monster.AttackDis * 1.2f &&
                diff_y_abs < 1.5f) {

            doAttack = false;
            turnToTarget();

            monsterAnim.attack1();
            explosion_timer = Random.Range(3f, 5f);
            beginRest(Random.Range(0.3f, 1f));
        }
    }

    void EvtBornExplosion() { //连环爆炸
        // Only the master client starts the sequence.
        if (PhotonNetwork.isMasterClient) {
            if (null == attack_target) {
                return;
            }
            StartCoroutine(BornExplosion_Process());
        }
    }
    IEnumerator BornExplosion_Process() { //连环爆炸过程
        // The start angle is a random multiple of explode_angle; e.g. 45 gives 8 explosions
        // starting at 0, 45 … 315 degrees.
        int count = 360 / explode_angle;
        int startAngle = Random.Range(0, count) * explode_angle;
        int direct = Random.value < reverse_rate ? -1 : 1;
        // Below float.Epsilon the wait is null, so the coroutine yields one frame between
        // explosions.
        WaitForSeconds wait = explode_interval < float.Epsilon ? null :
            new WaitForSeconds(explode_interval);
        // The centre is captured once, so the ring stays put if the target moves.
        Vector3 targetPos = attack_target.transform.position;
        for (int i = 0; i < count; ++i) {
            int angle = startAngle + i * explode_angle * direct;
            float rad = angle * Mathf.Deg2Rad;
            // Each explosion sits explode_dist from the centre at the current angle and is lowered
            // by 0.01 on y.
            Vector3 explodePos = targetPos + explode_dist * new Vector3(Mathf.Cos(rad), Mathf.Sin(rad));
            explodePos.y -= 0.01f;
            this.monster.BornExplosion("madKing_explode", explodePos);
            yield return wait;
        }
    }
}
}
