/*
 * Pools money popup objects under this transform. GetMoneyValue reactivates the first inactive
 * pooled object, or instantiates a new copy of the "UI/MoneyEffect" prefab when all are in use.
 * The pool only grows, and it must not be used before Start has created the list.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Solvenex
{
	public class MoneyValueMgr : MonoBehaviour 
	{
		private List<GameObject> m_effectList;
		private GameObject moneyEffectObj;

		void Start () 
		{
			m_effectList = new List<GameObject>();
			moneyEffectObj = Resources.Load("UI/MoneyEffect") as GameObject;
		}

		public GameObject GetMoneyValue()
		{
			int count = m_effectList.Count;
			for(var i = 0; i < count; i++)
			{
				if(!m_effectList[i].activeSelf)
				{
					m_effectList[i].SetActive(true);
					return m_effectList[i];
				}
			}
			GameObject moneyEffect = GameObject.Instantiate(moneyEffectObj);
			m_effectList.Add(moneyEffect);

			// Parenting can change the copy's scale, so it is reset to one right after.
			moneyEffect.transform.SetParent(transform);
			moneyEffect.transform.localScale = Vector3.one;

			return moneyEffect;
		}
	}
}
