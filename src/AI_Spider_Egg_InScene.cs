/*
 * Scene-placed spider egg. After base Start it turns off movement without a target and starts the
 * base toOtherLayer coroutine with 0.5. It picks the nearest hero within 8 only while it has no
 * target. Its BornSpider spawns a random spider prefab on the master client without assigning a
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using System.Runtime.CompilerServices;

namespace Solvenex {
public class AI_Spider_Egg_InScene : MonsterAI
{
	public List<GameObject> spider_prefab_list;


	protected override void Start ()
	{
		base.Start ();
		this.needNotFoundTargetMove = false;
		// toOtherLayer is a base coroutine; it starts here, after base Start.
		base.StartCoroutine (toOtherLayer (0.5f));
	}
	
	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			// Only fills an empty target; an existing target is never replaced.
			attack_target = MyAI.getNearestTransform (this.hero_layer.transform,this.transform,8);
		}
	}

	[DoNotRenameAttribute]
	[MethodImpl(MethodImplOptions.NoInlining)]
	void BornSpider()
	{
		if (!PhotonNetwork.isMasterClient)
						return;

		Vector3 new_p = this.transform.position;
		new_p.y += 0.05f;
		// The upper bound is exclusive, so any list index can be picked; an empty list throws.
		GameObject prefab = this.spider_prefab_list[UnityEngine.Random.Range(0, this.spider_prefab_list.Count)];
		GameObject go = PhotonNetwork.Instantiate(prefab.name, new_p, Quaternion.identity, 0);
		go.transform.position = new_p;
		//偶数个分散生产
		if (prefab.name.Contains ("tumour")) {//胶团蜘蛛
			// A "tumour" prefab spawns a pair 0.6 apart on x, centered on the egg.
			new_p.x += 0.3f;
			GameObject go1 = PhotonNetwork.Instantiate (prefab.name, new_p, Quaternion.identity, 0);
			go1.transform.position = new_p;
			new_p.x -= 0.6f;
			go.transform.position = new_p;
		}
	}
}

}
