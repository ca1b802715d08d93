/*
 * Places a freezing puddle in the stage's temporary layer and, after loop_time_limits seconds,
 * cross-fades it to its end state. Heroes and monsters whose shadow colliders enter it get the
 * Freezing debuff with loop_time_limits + 1 as the last argument. On exit it is reapplied with 1.
 * The isAffectHero and isAffectMonster flags gate each side.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Frozen_Puddle : Entity
    {
        protected Animator _animator;
        private int loop_times;

        public bool isAffectMonster = true;
        public bool isAffectHero = true;

        [SerializeField]
        private int loop_time_limits = 5;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            loop_times = 0;
            _animator = GetComponent<Animator>();
            transform.SetParent(ddSystem.stageCtrl.cur_stage.temp_objs_layer);

            // The timer uses loop_time_limits seconds, 5 by default.
            StartCoroutine(DelayDestroy());
        }

        private IEnumerator DelayDestroy()
        {
            yield return new WaitForSeconds(loop_time_limits);
            _animator.CrossFade("Base Layer.end", 0.1f);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Targets are detected by their shadow collider tag; the Creature or Monster is looked
            // up on a parent.
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                if (!isAffectHero)
                    return;
                Creature target = (other.transform).GetComponentInParent<Creature>();
                if (target == null)
                    return;
                target.GetDebuff(Debuff.DebuffType.Freezing, 0, loop_time_limits + 1);
            }
            else if (other.gameObject.CompareTag("monster_shadow"))
            {
                if (!isAffectMonster)
                    return;
                Monster target = (other.transform).GetComponentInParent<Monster>();
                if (target == null)
                    return;
                // These names are matched exactly and case-sensitively against the Monster
                // object's name; matching monsters are never frozen.
                if (target.name.Equals("bat") || target.name.Equals("devilEye") || target.name.Equals("ghost") || target.name.Equals("gargoyle") || target.name.Equals("skullDragon") || target.name.Equals("worm"))
                    return;
                target.GetDebuff(Debuff.DebuffType.Freezing, 0, loop_time_limits + 1);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                if (!isAffectHero)
                    return;
                Creature target = (other.transform).GetComponentInParent<Creature>();
                if (target == null)
                    return;
                // The same debuff call with 1 as the last argument, in place of the longer value
                // given on entry.
                target.GetDebuff(Debuff.DebuffType.Freezing, 0, 1);
            }
            else if (other.gameObject.CompareTag("monster_shadow"))
            {
                if (!isAffectMonster)
                    return;
                Monster target = (other.transform).GetComponentInParent<Monster>();
                if (target == null)
                    return;
                if (target.name.Equals("bat") || target.name.Equals("devilEye") || target.name.Equals("ghost") || target.name.Equals("gargoyle") || target.name.Equals("skullDragon") || target.name.Equals("worm"))
                    return;
                target.GetDebuff(Debuff.DebuffType.Freezing, 0, 1);
            }
        }
    }
}
