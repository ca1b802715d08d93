/*
 * On its first Update, builds a debuff of the chosen type with strength damage/5 + 1 and attaches
 * it to the DamageInfo; damage 12 gives 3.
 */
using UnityEngine;

namespace Solvenex
{

public class SetDebuff : MonoBehaviour
{
	public Debuff.DebuffType debuffType;

	private bool isInit = false;

	void Start()
	{
	}

	void Update()
	{
		if(isInit)
			return;

		isInit = true;

		initDebuff();
	}

	private void initDebuff()
	{
		DamageInfo di = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

		Debuff.DebuffInfo dfi = Debuff.DebuffInfo.GetDebuffInfoByType(debuffType, di.damage/5 + 1, -1f, -1f);

		if(dfi != null)
		{
			di.debuff_obj = dfi;
		}
	}
}

}
