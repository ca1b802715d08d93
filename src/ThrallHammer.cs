/*
 * A treasure that periodically strikes with a hammer effect. The client owning the photon view
 * counts up to cd_time while its checks pass. It then broadcasts an RPC that spawns the hammer
 * prefab under every client's copy of the owner's body, dealing damage with an electrical debuff.
 */
using UnityEngine;

namespace Solvenex
{
	public class ThrallHammer : PropTreasure
	{
		public GameObject thrall_hammer_prefab;
		public float cd_time = 10;
		/// <summary>
		/// Starting at 9 against cd_time 10 makes the first strike come about one second after the
		/// checks first pass.
		/// </summary>
		private float cd_timer = 9;
		public int damage = 20;
	
		public ThrallHammer()
		{
		}
		
		void Update()
		{
			if(!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
				return;
			if(!photonView.isActived)
				return;
			if(!photonView.isMine)
				return;
			if(!props.isPickup)
				return;
			if(props.owner == null)
				return;
				
			cd_timer += Time.deltaTime;		
			// The timer keeps counting while the owner is dead, so a strike fires on the first
			// frame the owner is alive again.
			if((cd_timer >= cd_time) && props.owner.IsAlive)
			{
				cd_timer = 0;
				
				photonView.RPC("OnEventThunder", PhotonTargets.All);
			}			
		}
		
		[PunRPC]
		protected void OnEventThunder()
		{
			GameObject effect = (GameObject)MonoBehaviour.Instantiate(thrall_hammer_prefab);
			effect.transform.parent = props.owner.NoumenonTransform;
			Vector3 pos = props.owner.NoumenonTransform.position;
			// The effect is placed 0.3 behind the owner's facing direction and 0.2 up.
			pos.x = pos.x - props.owner.getDir() * 0.3f;
			pos.y += 0.2f;
			effect.transform.position = pos;
			DamageInfo dinfo = effect.GetComponent<DamageInfo>();
			dinfo.damage = damage;
			dinfo.attacker_team_type = props.owner.MyTeamType;
			
			// The debuff value is half the damage with integer division: 20 gives 10.
			Debuff.DebuffInfo debuff = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Electrical, damage/2);
			dinfo.debuff_obj = debuff;
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}			
		}
		
	}
}
