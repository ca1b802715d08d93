/*
 * A recovery totem parented to the stage's temporary layer. Each AnimEvtLoop call replays idle and
 * counts. Once the count exceeds loop_time_limits, it plays die; with the default 5 that happens
 * on the seventh call.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_Recovery_Totem : Entity
    {
        private Animator _animator;
        private int loop_times;

        [SerializeField]
        private int loop_time_limits = 5;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            loop_times = 0;
            _animator = GetComponent<Animator>();
            transform.SetParent(ddSystem.stageCtrl.cur_stage.temp_objs_layer);
        }

        private void AnimEvtLoop()
        {
            if (loop_times > loop_time_limits)
            {
                _animator.Play("Base Layer.die", 0, 0f);
                return;
            }

            loop_times++;
            _animator.Play("Base Layer.idle", 0, 0f);
        }
    }
}
