/*
 * On Start, lets the DamageInfo under noumenon/damageObject take effect more than once.
 */
using UnityEngine;

namespace Solvenex
{

public class SetDamageCanEffectMultiTimes : MonoBehaviour
{
	void Start()
	{
		DamageInfo di = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

		di.isEffectMoreThanOnce = true;
	}
}

}
