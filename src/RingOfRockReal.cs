/*
 * On the master client, each fellDown of the owner, limited to once per trigger_cd seconds,
 * broadcasts an RPC. Every client then waits 0.3 seconds, raises the owner's WhiteHp to
 * shield_percent of maxHp if it is lower, and adds a shield effect under noumenon.
 */
using UnityEngine;
using System.Collections;

public class RingOfRockReal : Solvenex.PropTreasure {
	public int shield_percent;
	public float trigger_cd;
	public GameObject shield_effect;
	float trigger_timer=0;

	void Update(){
		if(!PhotonNetwork.isMasterClient)
			return;
		if(!props.isPickup)		//还没被拾取
			return;
		if(props.owner==null)
			return;
		if(trigger_timer > 0){
			trigger_timer -= Time.deltaTime;
			return;
		}

		//掉落的时候
		if(props.owner.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash==Animator.StringToHash("Base Layer.fellDown")){
			trigger_timer = trigger_cd;
			ddSystem.CallRpcByViewID(PhotonTargets.All,RpcAddShield,photonView.viewID);
		}
	}

	void RpcAddShield(){
		StartCoroutine(AddShieldProcess());
	}

	IEnumerator AddShieldProcess(){
		yield return new WaitForSeconds(0.3f);
		// Example: maxHp 150 at 33% gives 49.5, floored to 49; a higher existing WhiteHp is kept.
		int whiteHp = Mathf.FloorToInt(props.owner.propertiesInspector.maxHp*shield_percent/100f);
		if(props.owner.propertiesInspector.WhiteHp<whiteHp)
			props.owner.propertiesInspector.WhiteHp = whiteHp;
		
		//添加效果
		GameObject effect_obj = (GameObject)GameObject.Instantiate(shield_effect);
		effect_obj.transform.parent = props.owner.transform.Find("noumenon");
		effect_obj.transform.localPosition = new Vector3(-0.3f,-0.3f,-0.02f);
	}
}
