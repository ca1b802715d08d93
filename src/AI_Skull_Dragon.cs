/*
 * Controls a skull that holds a middle distance and performs a charge skill. It moves in when the
 * target is far, backs off when the target is near or too steep, and otherwise waits facing the
 * target. When the skill starts, it stores the target. While the skill animation plays, it ramps
 * up a charge speed and writes a velocity toward that stored target into the move handler's x and
 * y offsets. Its target searches use the current stage's hero layer.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_Dragon : AI_Skull_Basic
    {
        private Transform cast_charge_target;
        private float charge_speed;
        protected override void Start()
        {
            base.Start();
            skill_rate = 5f;
            skill_timer = 2f;
            monster.MaxEstimatespeed = 10f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 10f);
            } else {
                // Once a target is held, the monster retargets only to a hero within 5, and a null
                // result keeps the current target.
                Transform rdt = MyAI.getNearestTransform (ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 5f);
                if (null != rdt) {
                    attack_target = rdt;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            reset_target_time = 2.5f;
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                // The steepness test compares the y gap with 0.8 + x/5; for example, an x gap of 5
                // allows up to 1.8 in y before the target counts as too steep.
                if (dist_2_target > 5.5f || (diff_x_abs > 3f && diff_y_abs >= 0.8f + diff_x_abs/5)) {
                    beginMoveToTargetYPrefered (Random.Range (0.5f, 1.5f), 5, 2f);
                } else if(dist_2_target < 1.5f || (diff_x_abs <= 3f && diff_y_abs >= 0.8f +diff_x_abs/5.0f)){
                    beginMoveAwayTargetXAwayYNear (Random.Range(0.5f, 1.2f));
                }
                else {
                    // Inside the comfortable band it rests and flags a turn if the target is
                    // behind it.
                    beginRest (Random.Range (0.5f, 1.2f));
                    if (diff_x * monster.getDir () < 0) {
                        (monster.moveHandler as MonsterMoveHandler).needTurn = true;
                    }
                }
            }
        }

        protected override void attack()
        {
            base.attack();
            // The skill fires within 8 units and inside the same steepness cone; for example, an x
            // gap of 4 allows a y gap below 1.6.
            if(doSkill && dist_2_target < 8f && diff_y_abs < 0.8f+diff_x_abs/5 && monsterAnim.isCanSkill())
            {
                doSkill = false;
                monsterAnim.skill ();
                turnToTarget ();
                // Clears the current movement and records the target at cast time, so the charge
                // follows the stored transform even if attack_target changes later.
                m_moveType = MonsterMoveType.None; 
                cast_charge_target = attack_target;
                charge_speed = 0f;      
            }else if(monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill"))
            {
                // Before 90% of the clip, speed rises by 12 per second up to about 12, which takes
                // roughly one second. After that it drops by 100 per second and is clamped at 0.
                if(monsterAnim.cur_stateInfo.normalizedTime < 0.9f){
                    if(charge_speed<12f){
                        charge_speed+=Time.deltaTime*12f;
                    }
                }else{
                    if(charge_speed >0f)
                    {
                    charge_speed-=Time.deltaTime*100f;                        
                    }else{
                        charge_speed = 0f;
                    }
                }

                // The x direction is forced to the facing side and raised to at least the size of
                // y, capping the angle at 45 degrees. For example, facing 1 with an offset of
                // (0.5, 2) becomes (2, 2), which is then normalized and scaled by the charge
                // speed.
                Vector2 offset_dir = new Vector2((float)monster.getDir(), 0f);
                if (cast_charge_target != null) {
                    offset_dir = cast_charge_target.position - transform.position;
                    offset_dir.x = Mathf.Abs (offset_dir.x) * monster.getDir ();
                    if (Mathf.Abs (offset_dir.x) < Mathf.Abs (offset_dir.y)) {
                        if (offset_dir.x > 0) {
                            offset_dir.x = Mathf.Abs (offset_dir.y);
                        } else {
                            offset_dir.x = -1f * Mathf.Abs (offset_dir.y);
                        }
                    }                    
                }
                offset_dir = offset_dir.normalized * charge_speed;

                (monster.moveHandler as MonsterMoveHandler).offset_x = offset_dir.x;
                (monster.moveHandler as MonsterMoveHandler).offset_y = offset_dir.y;
            }
        }
    }
}
