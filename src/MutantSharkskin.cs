/*
 * Knocks back monsters that hit the item's owner. After pickup it observes
 * CharacterBeAttackedAfter. PushAwayAttacker records one PushUnit per qualifying attacker in
 * push_list, which Start creates. Update turns each unit's timer into a fading horizontal offset
 * on the monster's move handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class MutantSharkskin : PropTreasure, Observer
	{ 
		private List<PushUnit> push_list;
		public float rebound_speed = 6;
		public float rebound_duration = 1;

		// Use this for initialization
		protected override void Start ()
		{
			base.Start ();

			push_list = new List<PushUnit>();
		}


		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		protected override void PickUp ()
		{
			base.PickUp ();
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
		}

		public void ClearSelfFromSub()
		{
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
		}

		public void onNotify (ObEvent obEvent)
		{
			switch (obEvent.type) {
			
				case ObEventType.CharacterBeAttackedAfter:
					if(props.owner == null)
					{
						return;
					}
					AttackInfo atkInfo = (AttackInfo)obEvent.obj;
					if(atkInfo.injurer != null && atkInfo.injurer.name.Equals(props.owner.transform.name))
					{
						PushAwayAttacker(atkInfo);
						
					}
					
					break;
			}
		}

		void PushAwayAttacker(AttackInfo atkInfo)
		{
			// Hits with hard_value 25 or more, non-monster attackers and bosses are not pushed.
			if(atkInfo.hard_value>=25)
				return;

			if(atkInfo.attacker == null)
			{
				return;
			}

			Monster monster = atkInfo.attacker.GetComponent<Monster>();
			if(monster == null)
			{
				return;
			}
            if (monster.m_isBoss)
                return;

            // A monster missing any of the debuff, knock-back or fall-down flags is pushed only if
            // its name contains one of the listed strings.
            if (!monster.m_isEffectByDebuff || !monster.m_isCanKonckBack || !monster.m_isCanFellDown)
            {
                if(monster.name.Contains("demonArmor") || monster.name.Contains("bat") || monster.name.Contains("gargoyle") || monster.name.Contains("ghostInArms")||monster.name.Contains("giantSalamander") || monster.name.Contains("skull_bronzeGuard"))
                {

                }
                else
                {
                    return;
                }
                
            }

			PushUnit pu = null;
			for(int i=0;i<push_list.Count;i++)
			{
				PushUnit temp = push_list[i];
				if(temp.push_monster == monster)
				{
					pu = temp;
					break;
				}
			}
			// A repeated hit reuses the monster's existing unit and restarts its timer, so the
			// list holds one unit per monster.
			if(pu == null)
			{
				pu = new PushUnit();
				push_list.Add(pu);
			}

			pu.push_monster = monster;
			pu.push_timer = 0;
			if((int)atkInfo.attack_dir == 0)
			{
				pu.push_dir = -1;
			}
			else
			{
				pu.push_dir = 1;
			}
		}

		void Update()
		{
			if(props.owner == null)
			{
				return;
			}
			for(int i=0;i<push_list.Count;i++)
			{
				PushUnit pu = push_list[i];
				pu.push_timer += Time.deltaTime;
				if(pu.push_monster != null)
				{
					if(pu.push_timer < rebound_duration)
					{
						float push = pu.push_timer / rebound_duration;
						// The offset eases from rebound_speed to 0 over rebound_duration: with
						// speed 6 and duration 1, at 0.5 s it is 6 × cos(π/4) ≈ 4.24.
						float offset_x = rebound_speed * Mathf.Cos((Mathf.PI / 2) * push);
						offset_x *= pu.push_dir;
						pu.push_monster.moveHandler.offset_x += offset_x;
					}
				}
			}

			// Units stay 10 seconds before removal; walking backwards keeps indices valid while
			// removing.
			for(int i=push_list.Count - 1;i>=0;i--)
			{
				PushUnit pu = push_list[i];
				if(pu.push_timer > 10f)
				{
					push_list.RemoveAt(i);
				}
			}
		}

		private class PushUnit
		{
			public Monster push_monster;
			public float push_timer;
			public int push_dir;
		}
	}
}
