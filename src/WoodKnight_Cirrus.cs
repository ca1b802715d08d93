using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A root the wood knights raise from the ground; it hits with m_damage.
	/// </summary>
	public class WoodKnight_Cirrus : MonoBehaviour
	{
		public int m_damage = 10;

		void Start()
		{
			Transform damageObject = transform.Find("noumenon/damageObject");
			if (damageObject != null)
			{
				DamageInfo info = damageObject.GetComponent<DamageInfo>();
				if (info != null)
				{
					info.damage = m_damage;
				}
			}
		}
	}
}
