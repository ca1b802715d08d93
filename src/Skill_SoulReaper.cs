/*
 * Skill object that spends the owner hero's souls when it starts and drops souls where its kills
 * happen. It stamps its damage with a random action-name tag and subscribes to the monster-killed
 * subject. On the master client, each MonsterKilled event whose attacker action name matches that
 * tag drops 2 to soul_drop_when_kill souls at the kill position. DestroyObj unsubscribes it.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class Skill_SoulReaper : ExtraObjInNet,Observer
	{
		public int soul_consume = 1;
		public int soul_drop_when_kill = 3;
		private Hero owner_h;
		private string action_name_tag;

		public Skill_SoulReaper()
		{
		
		}
		protected override void Start()
		{
			base.Start();
			// The random suffix makes the tag differ between instances, so in onNotify only this
			// object's own kills match.
			action_name_tag = "soul_reaper" + Random.Range(int.MinValue,int.MaxValue);
			damageInfo.action_name = action_name_tag;
		}
		protected override void InitExtraObj()
		{
			base.InitExtraObj();

			if(owner_net!=null)
			{
				owner_h = owner_net.GetComponent<Hero>();
				if (owner_h != null)
				{
					BagSystem bagSys = ddSystem.bagMgr.GetBagSystem(owner_h.NetId);
					bagSys.AddSoul(-soul_consume);
					EnemyKilledSub.getSingleton().addObserver(this);

					//如果没有设置伤害，那么在这里设置伤害
					if (damageInfo.damage < 10)
					{
						damageInfo.damage = (int)(owner_h.propertiesInspector.attack * 1.2f);
					}
					damageInfo.action_name = action_name_tag;
				}
			}
		}

		protected override void DestroyObj()
		{
			base.DestroyObj();
			ClearSelfFromSub();
		}
		public void onNotify(ObEvent obEvent)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			switch (obEvent.type)
			{
				case ObEventType.MonsterKilled:
					{

						MonsterValue mv = (MonsterValue)obEvent.obj;
						if (mv != null)
						{
							if (mv.attacker_action_name == action_name_tag)
							{
								//击杀创建灵魂
								int dropnum = UnityEngine.Random.Range(2, soul_drop_when_kill+1);
								for (int i = 0; i < dropnum; i++)
								{
									Soul s=ddSystem.soulMgr.GetSoul();
									s.transform.position = mv.position;
									s.transform.parent=this.ddSystem.stageCtrl.cur_stage.item_layer;
									DropEntity de = s.GetComponent<DropEntity>();
									// Each soul gets a random horizontal and vertical launch so
									// that the drops scatter.
									float dir = UnityEngine.Random.Range(-3f,3f);
									float vspeed = UnityEngine.Random.Range(-2f,2f);
									de.Drop(dir,vspeed,s.transform.position);
								}
							}
						}
					}
					break;
			}
		}
		public void ClearSelfFromSub()
		{
			EnemyKilledSub.getSingleton().removeObserver(this);
		}
	}
}
