/*
 * A treasure that charges the owner's feet for a stomp. After pickup, the view-owning client sends
 * an RPC when the timer runs out while IsTitanStompTrigger is false. On every client, that RPC
 * sets the flag, attaches a power effect to each foot and turns on the foot effects. Trigger is
 * reachable through the owner's titanStomp field. It spawns the stomp damage effect, turns the
 * foot effects off, destroys both power effects, and shakes the camera and joystick. The timer
 * only runs while the flag is false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Solvenex
{
	public class TitanStomp : PropTreasure 
	{
		public GameObject jump_effect_prefab;
		public GameObject titanPower_prefab;
		
		public float duration = 8;//持续时间
		public int damage = 10;
		private GameObject LTitanPower_obj;
		private GameObject RTitanPower_obj;
		private float timer; 
		private Transform owner_lFoot_effect;
		private Transform owner_rFoot_effect;		
		
		
		public TitanStomp()
		{
			
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			props.owner.IsTitanStompTrigger = false;
			// The first charge comes 0.3 seconds after pickup. Each later one waits duration, 8
			// seconds, counted only while the flag is false.
			timer = 0.3f;
			
			props.owner.titanStomp = this;
			
			// These foot effect transforms may be absent, so every later use checks them for null.
			owner_lFoot_effect = props.owner.transform.Find("noumenon/Lfoot/spEffectLfoot");
			owner_rFoot_effect = props.owner.transform.Find("noumenon/Rfoot/spEffectRfoot");
		}
		
		private void Update()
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
				
			if(props.owner.IsAlive 
				&& !props.owner.IsTitanStompTrigger)
			{
				timer -= Time.deltaTime; 
				if(timer <= 0)
				{
					timer = duration;				
					photonView.RPC("OnEventTitanStompTrigger", PhotonTargets.All);
				}
			}											
		}
		
		[PunRPC]
		protected void OnEventTitanStompTrigger()
		{
			props.owner.IsTitanStompTrigger = true;
			
			LTitanPower_obj = (GameObject)MonoBehaviour.Instantiate(titanPower_prefab);
			RTitanPower_obj = (GameObject)MonoBehaviour.Instantiate(titanPower_prefab);
			
			LTitanPower_obj.transform.parent = props.owner.transform.Find("noumenon/Lfoot");
			RTitanPower_obj.transform.parent = props.owner.transform.Find("noumenon/Rfoot");
			
			// Both power effects sit at local z -1, rotated -90 degrees about x relative to their
			// foot.
			Vector3 p = Vector3.zero; p.z = -1;
			LTitanPower_obj.transform.localPosition = p;
			RTitanPower_obj.transform.localPosition = p;
			
			Quaternion R = Quaternion.Euler(new Vector3(-90, 0, 0));
			LTitanPower_obj.transform.localRotation = R;
			RTitanPower_obj.transform.localRotation = R;
						
			if(owner_lFoot_effect != null)
				owner_lFoot_effect.gameObject.SetActive(true);
			if(owner_rFoot_effect != null)
				owner_rFoot_effect.gameObject.SetActive(true);
				
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}									
		}
		
		public void Trigger()
		{
			if(props.owner != null)
			{
				StartCoroutine(TriggerDelay());
			}
		}
		
		IEnumerator TriggerDelay()
		{
			GameObject effect_obj = ddSystem.effectsMgr.getEffectByName(jump_effect_prefab.name);
			effect_obj.transform.position = props.owner.transform.position;
			effect_obj.GetComponent<Entity>().changeDir(props.owner.getDir());
			DamageInfo e_d_info = effect_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// Stomp damage is the item's damage plus the owner's attack: 10 plus an attack of 15
			// gives 25.
			e_d_info.damage = damage + props.owner.Attribute.Attack;
			e_d_info.tag = "mDamage_collider";
			e_d_info.attacker_team_type = props.owner.MyTeamType;
			
			if(owner_lFoot_effect != null)
				owner_lFoot_effect.gameObject.SetActive(false);
			if(owner_rFoot_effect != null)
				owner_rFoot_effect.gameObject.SetActive(false);	
			
			Destroy(LTitanPower_obj);
			Destroy(RTitanPower_obj);
			
			ddSystem.camCtrl.Shake();
			ddSystem.joystickCtrl.ShakeJoystick();
			// The short wait is the coroutine's last step; nothing runs after it.
			yield return new WaitForSeconds(.1f);
		}
	}
}
