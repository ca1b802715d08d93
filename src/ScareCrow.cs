/*
 * A scarecrow creature that takes hits and debuffs. Start puts it in the hero layer as a
 * player-side creature, or, when isInOtherLayer is set, in the other layer as a neutral one, and
 * loads its HP and defence from the public fields. Neutral scarecrows ignore damage, and no
 * scarecrow is knocked back. The RPCs keep debuffs in step between the owner and the other
 * clients.
 */
using UnityEngine;

using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class ScareCrow : Creature
	{
		Animator animator;
		int loop_times;
		public bool isInOtherLayer = false;//本地测试用

		[SerializeField]
		int loop_time_limits = 5;

		public int max_hp = 1;
		public int defend = 20;

		protected override void Start()
		{
			base.Start();
			loop_times = 0;
			animator = GetComponent<Animator>();
			if (!isInOtherLayer)
			{
				transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
				this.m_creatureType = CreatureType.Player;
			}
			else
			{
				transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
				this.m_creatureType = CreatureType.Neutral;
			}
			
			// max_hp is read here, in Start, which Unity runs after instantiation, so a value set
			// on the new instance right away, as ScareCrowDoll does, takes effect.
			this.propertiesInspector.maxHp = max_hp;
			this.propertiesInspector.CurrentHp = max_hp;
			this.propertiesInspector.defence = defend;
			animator.Play("born", 0, 0);
		}
		
		#region 受击等处理

		public override void DamageCalculate(int damage)
		{
			if (this.m_creatureType == CreatureType.Neutral)
			{
				return;
			}
			else
			{
				base.DamageCalculate(damage);
			}
			
		}

		/// <summary>
		/// On a living scarecrow a hard value goes through both the base handler and
		/// HardValueCalculate. On a dead one the call only runs die.
		/// </summary>
		public override void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float flellDownDis, int fellDownDamage = 10, float fellDownHeight = 0.8F)
		{
			if (IsAlive)
			{
				base.HardValueHandle(hardValue, backDis, fellDownDir, flellDownDis, fellDownDamage, fellDownHeight);
				HardValueCalculate(hardValue, backDis, fellDownDir, flellDownDis, fellDownDamage, fellDownHeight);
			} 
			else
			{
				die();
			}
			
		}

		public override void BeAttacked()
		{
			base.BeAttacked();
			animator.CrossFade("beAttackedA", LastFlyEndInertia_time);
		}

		protected override void KnockBack(float backDis)
		{
			return;
		}

		#endregion

		[PunRPC]
		protected void RpcOtherGetDebuff(Debuff.DebuffType debuff_type, int damage, float duration, float interval)
		{
			if (IsOwner)
			{
				return;
			}
			this.GetDebuff(debuff_type, damage, duration, interval, null);
		}

		/// <summary>
		/// On the owner, if no child named for the debuff exists under the noumenon, only the
		/// asking client is told to end its copy of that debuff.
		/// </summary>
		[PunRPC]
		protected void RpcCheckOwnerIsHadDebuff(Debuff.DebuffType debuff_type, PhotonMessageInfo info)
		{
			if (!IsOwner)
			{
				return;
			}
			string _debuff_name = ddSystem.debuffMgr.GetDebuffName(debuff_type);
			if (null == this.NoumenonTransform.Find(_debuff_name))
			{
				photonView.RPC("OnwerWithoutDebuffAndDestroySlef", info.sender, debuff_type);
			}
		}

		[PunRPC]
		protected void OnwerWithoutDebuffAndDestroySlef(Debuff.DebuffType debuff_type)
		{
			string _debuff_name = ddSystem.debuffMgr.GetDebuffName(debuff_type);
			if (null != this.NoumenonTransform.Find(_debuff_name))
			{
				var _debuff_obj = this.NoumenonTransform.Find(_debuff_name);
				_debuff_obj.GetComponent<Debuff>().debuffOver();
			}
		}

		#region

		[DoNotRename]
		void AnimEvtLoop()
		{
			// With loop_time_limits 5 the idle state restarts six times, for loop_times 0 through
			// 5, and later calls return without replaying it.
			if (loop_times > loop_time_limits)
			{
				return;
			}

			loop_times++;

			animator.Play("Base Layer.idle", 0, 0);
		}

		#endregion
	}
}
