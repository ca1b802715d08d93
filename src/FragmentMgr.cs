/*
 * Hands out pooled PhysicalSimulate objects by name: GetFragment reactivates an inactive pooled
 * one with a matching name, or else clones the matching prefab under this object, names the clone
 * after the request and adds it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Pools the flying fragments and remains (on system/SingleSystem/FragmentMgr), by prefab name:
    /// a fragment that has settled and gone inactive is handed out again.
    /// </summary>
    public class FragmentMgr : MonoBehaviour
    {
        public List<PhysicalSimulate> fragment_prefab_list;

        private List<PhysicalSimulate> fragment_pool = new List<PhysicalSimulate>();

        public PhysicalSimulate GetFragment(string prefabName)
        {
            // Destroyed fragments compare equal to null in Unity, so they are dropped before the
            // search.
            fragment_pool.RemoveAll(f => f == null);
            foreach (PhysicalSimulate fragment in fragment_pool)
            {
                // Active fragments count as in use and are skipped.
                if (fragment.name == prefabName && !fragment.gameObject.activeSelf)
                {
                    fragment.gameObject.SetActive(true);
                    return fragment;
                }
            }
            if (fragment_prefab_list != null)
            {
                foreach (PhysicalSimulate prefab in fragment_prefab_list)
                {
                    if (prefab != null && prefab.name == prefabName)
                    {
                        PhysicalSimulate fragment = Instantiate(prefab, transform);
                        // Instantiate appends "(Clone)" to the name, so the name is reset to keep
                        // later pool lookups matching.
                        fragment.transform.name = prefabName;
                        fragment_pool.Add(fragment);
                        return fragment;
                    }
                }
            }
            // With no pooled or prefab match, the caller gets null.
            Debug.LogError("No fragment named " + prefabName);
            return null;
        }
    }
}
