/*
 * Handles the ItemDrop message that BreakableEntity sends after a break. On the master client it
 * rolls each coin slot and each supply slot once, and spawns the drops at this object's position.
 */
using UnityEngine;
using System;

using Solvenex;

namespace Solvenex {
public class CrystalItemDrop : MonoBehaviour {

	private DDSystem ddSystem;

	public int coin_num = 2;
	public int coin_drop_prob = 30;
	public int supply_drop_num = 2;
	public int supply_drop_prob = 30;

	void Start () {
		ddSystem = GameObject.Find ("system").GetComponent<DDSystem>();
	}

	void ItemDrop()
	{
		if(PhotonNetwork.isMasterClient){
			for(int i=0; i<coin_num; i++){
				// The roll is 0 to 99, so a probability of 30 gives a 30% chance per slot.
				int randomChance = UnityEngine.Random.Range(0,100);
				if (randomChance < coin_drop_prob) {
					ddSystem.itemDropSys.coin_dropSys.GetCoinByRandom (this.transform.position);
				}
			}
			
			for(int i=0; i<supply_drop_num; i++){
				int randomChance = UnityEngine.Random.Range(0,100);
				if (randomChance < supply_drop_prob) {
					ddSystem.itemDropSys.supply_dropSys.GetSupply (this.transform.position);
				}
			}
		}

	}
}
}
