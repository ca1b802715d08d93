/*
 * On each effective stage change, if the current stage still has monsters, this draws two synced
 * rolls and may change the global Time.timeScale. With trigger_prob percent chance it acts; it
 * then speeds time up with speed_up_prob percent chance and slows it down otherwise. The same
 * save-seed-restore pattern on Unity's Random as the other props keeps the rolls reproducible from
 * props.Sync_Seed.
 */
using UnityEngine;

namespace Solvenex
{
	public class BadWatch : PropTreasure, Observer
	{
		public float trigger_prob = 30f;
		public float speed_up_prob = 20f;
		public float speed_down_time_scale = 0.5f;
		public float speed_up_time_scale = 1.2f;
		
		protected override void PickUp()
		{
			base.PickUp();
			EffectiveStageChangeSub.GetInstance().addObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			ObEventType eType = obEvent.type;
			switch (eType)
			{
				case ObEventType.EffectiveStageChange:
					if (this.props.owner == null)
					{
						return;
					}
					this.OnTrigger();
					break;
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			EffectiveStageChangeSub.GetInstance().removeObserver(this);
		}
		
		private void OnTrigger()
		{
			if (this.ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 0)
			{
				Random.State oldState = Random.state;
				Random.InitState(this.props.Sync_Seed);
				// Both rolls come from the same seeded stream in order. For example, event_1 = 12
				// (below 30) triggers, and event_2 = 50 (not below 20) picks 0.5.
				int event_1 = Random.Range(0, 100);
				int event_2 = Random.Range(0, 100);
				
				if (this.props.IsOwner)
				{//receiver is owner
					this.props.Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
				}
				Random.state = oldState;
				//random event
				if (event_1 < this.trigger_prob)
				{
					if (event_2 < this.speed_up_prob)
					{
						// Time.timeScale is global, and nothing here restores it to 1.
						Time.timeScale = this.speed_up_time_scale;
					}else
					{
						Time.timeScale = this.speed_down_time_scale;
					}
					if (this.props.owner.IsOwner)
					{
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
					}
				}
			}
		}
	}
}
