/*
 * After pickup, this armlet listens for attacks and can instantly kill a non-boss monster the
 * owner hits once that monster's HP is at or below trigger_hp_percent. Each attack draws a roll
 * from Unity's Random seeded with props.Sync_Seed, then restores the global Random state. The
 * owner's side then writes the next seed. A successful roll starts a cooldown of duration seconds,
 * kills the monster, reports the trigger from the owner's client and places the "execute" effect.
 */
using UnityEngine;

namespace Solvenex
{
	public class ArmletOfAssassin : PropTreasure, Observer
	{
		private float last_time = 0f;
		public int trigger_percent = 30;
		public int trigger_hp_percent = 40;
		public int duration = 5;

		protected override void PickUp()
		{
			base.PickUp();
			CharacterAttackSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent)
		{
			ObEventType eType = obEvent.type;
			switch (eType)
			{
				case ObEventType.CharacterAttack:
					if (this.props.owner == null)
					{
						return;
					}
					
					// The cooldown uses realtimeSinceStartup, which ignores Time.timeScale. With
					// duration 5, a kill at 100s blocks the next one until after 105s.
					if (Time.realtimeSinceStartup - this.last_time > this.duration)
					{
						AttackInfo attack = (AttackInfo)obEvent.obj;
						// The attacker is matched to the owner by GameObject name, not by
						// reference.
						if (attack != null && attack.attacker != null && 
						    attack.attacker.name == this.props.owner.name)
						{
							this.Trigger(attack);
						}
					}
					break;
			}
		}

		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
		}

		void OnDestroy()
		{
			this.ClearSelfFromSub();
		}

		private void Trigger(AttackInfo attackInfo)
		{
			if (attackInfo.injurer != null)
			{
				Monster monster = attackInfo.injurer.GetComponent<Monster>();
				if (monster != null && !monster.m_isBoss)
				{
					// For example, CurrentHp 30 of maxHp 100 gives 30, which is within the default
					// 40 and proceeds to the roll.
					float hpPcent = ((float)monster.propertiesInspector.CurrentHp/(float)monster.propertiesInspector.maxHp)*100f;
					if (hpPcent <= this.trigger_hp_percent)
					{
						// Seeding replaces Unity's global Random stream, so the old state is saved
						// here and restored after the draws.
						Random.State oldState = Random.state;
						Random.InitState(this.props.Sync_Seed);
						// Range(0, 100) gives 0–99, so trigger_percent 30 matches 30 of 100
						// values.
						int event_1 = Random.Range(0, 100);
						if (this.props.IsOwner)
						{//receiver is owner
							// The next seed comes from the freshly seeded stream, so it is
							// deterministic given the current seed.
							this.props.Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
						}
						Random.state = oldState;
						//random event
						if (event_1 < this.trigger_percent)
						{
							this.last_time = Time.realtimeSinceStartup;
							// The kill is applied by setting the flag and HP directly, not through
							// damage.
							monster.IsAlive = false;
							monster.propertiesInspector.CurrentHp = 0;
							if (this.props.owner.IsOwner)
							{
								PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
							}
							this.ShowEffect(monster);
						}
					}
				}
			}
		}

		private void ShowEffect(Creature creature)
		{
			GameObject effect = this.ddSystem.effectsMgr.getEffectByName("execute");
			Vector3 pos = Vector3.zero;
			pos.x = creature.transform.position.x;
			pos.x -= creature.getDir()*0.15f;
			pos.y = creature.transform.position.y;
			pos.y -= 0.1f;
			effect.transform.position = pos;
		}
	}

}
