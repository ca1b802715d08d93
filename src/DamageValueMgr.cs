/*
 * Pools DamageValue instances as children of this object, instantiating the prefab loaded in Start
 * only when no pooled entry is free. GetDamageValue claims an entry before returning it. Calls
 * made before Start has run find no list or prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class DamageValueMgr : MonoBehaviour
    {
        GameObject damageValueObj;

        List<DamageValue> m_valueList;

        DamageValue.DamageValueInfo m_damageValueInfo = new DamageValue.DamageValueInfo();

        void Start()
        {
            damageValueObj = Resources.Load("UI/DamageValue") as GameObject;
            m_valueList = new List<DamageValue>();
        }

        public DamageValue GetDamageValue()
        {
            int length = m_valueList.Count; 

            // The list is scanned backwards so removing an entry does not shift indices still to
            // be visited. The null check uses Unity's equality, which also matches destroyed
            // objects.
            for (int i = length - 1; i >= 0; i--)
            {
                if(m_valueList[i] == null)
                {
                    m_valueList.Remove(m_valueList[i]);
                }
                else
                {
                    if (m_valueList[i].isCanReuse)
                    {
                        m_valueList[i].isCanReuse = false;
                        return m_valueList[i];
                    }
                }
            }

            GameObject clone = Instantiate(damageValueObj);
            // The DamageValue sits on a child of the clone, which is why it moves its parent.
            DamageValue value = clone.GetComponentInChildren<DamageValue>();
            m_valueList.Add(value);
            value.isCanReuse = false;
            clone.transform.SetParent(transform);
            clone.transform.localScale = Vector3.one;

            return value;
        }
    }
}
