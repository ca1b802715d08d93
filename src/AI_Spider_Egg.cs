/*
 * Egg that runs no per-frame logic. When BornSpider is called on the master client, it spawns a
 * random spider prefab over the network just above itself and passes atk_target on to it.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Solvenex {
public class AI_Spider_Egg : MonsterAI {
	public List<GameObject> spider_prefab_list;

	public Transform atk_target;
	
	protected override void Start () {
		base.Start ();
		// Set after base Start so the egg does not move while it has no target.
		this.needNotFoundTargetMove = false;
	}
	
	/// <summary>
	/// Empty override, so the base per-frame logic never runs for the egg.
	/// </summary>
	protected override void Update () {
		
	}

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void BornSpider()
	{
		if (!PhotonNetwork.isMasterClient)
			return;

		Vector3 new_p = this.transform.position;
		new_p.y += 0.05f;
		// The int Random.Range excludes its upper bound, so any list index can be picked; an empty
		// list makes the indexing throw.
		GameObject prefab = this.spider_prefab_list[UnityEngine.Random.Range(0, this.spider_prefab_list.Count)];
		GameObject go = PhotonNetwork.Instantiate(prefab.name, new_p, Quaternion.identity, 0);
		go.transform.position = new_p;
		if (null != atk_target) {
			go.GetComponent<MonsterAI> ().setAttackTarget (atk_target);
		}
		//偶数个分散生产
		if (prefab.name.Contains ("tumour")) {//胶团蜘蛛
			// Prefabs whose name contains "tumour" spawn a pair: the second at x+0.3, and the
			// first moved to x−0.3, so they sit 0.6 apart around the egg.
			new_p.x += 0.3f;
			GameObject go1 = PhotonNetwork.Instantiate (prefab.name, new_p, Quaternion.identity, 0);
			go1.transform.position = new_p;
			new_p.x -= 0.6f;
			go.transform.position = new_p;
			if (null != atk_target) {
				go1.GetComponent<MonsterAI> ().setAttackTarget (atk_target);
			}
		}
	}
}

}
