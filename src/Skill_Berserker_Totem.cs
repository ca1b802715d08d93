/*
 * Plays a born animation for a totem and replays idle on each AnimEvtLoop call until a loop limit
 * is passed, then plays die.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_Berserker_Totem : Entity
    {
        private int loop_times;
        protected Animator _animator;
        [SerializeField]
        private int loop_time_limits = 5;

        protected override void Start()
        {
            base.Start();
            this.loop_times = 0;
            this._animator = base.GetComponent<Animator>();
            base.transform.SetParent(this.ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            this._animator.Play("Base Layer.born", 0, 0f);
        }

        private void AnimEvtLoop()
        {
            // With the limit at 5, calls one to six replay idle while the count rises to 6, and
            // the seventh call plays die.
            if (this.loop_times > this.loop_time_limits)
            {
                this._animator.Play("Base Layer.die", 0, 0f);
                return;
            }
            this.loop_times++;
            this._animator.Play("Base Layer.idle", 0, 0f);
        }
    }
}
