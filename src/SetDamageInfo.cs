/*
 * On Start, replaces the DamageInfo damage with the inspector value unless that value is left at
 * -1.
 */
using UnityEngine;

namespace Solvenex
{

public class SetDamageInfo : MonoBehaviour
{
	public int damage = -1;
	
	void Start()
	{
		DamageInfo di = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

		if(damage != -1)
		{
			di.damage = damage;
		}
	}
}

}
