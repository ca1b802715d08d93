/*
 * Looks up prefabs in NatureObjPrefabs by name, either listing every name or instantiating the
 * first match.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class NatureObjMgr : MonoBehaviour
    {
        public GameObject[] NatureObjPrefabs;

        public string[] getNatureObjPrefabNames()
        {
            // Names come back in array order, so names[i] matches NatureObjPrefabs[i].
            string[] names = new string[NatureObjPrefabs.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = NatureObjPrefabs[i].name;
            }
            return names;
        }

        public GameObject instantiateNatureObj(string prefab_name)
        {
            for (int i = 0; i < NatureObjPrefabs.Length; i++)
            {
                // Exact match. With duplicate names the earliest entry wins, and no match returns
                // null.
                if (NatureObjPrefabs[i].name.Equals(prefab_name))
                {
                    GameObject obj = Instantiate(NatureObjPrefabs[i]);
                    // Unity appends (Clone) to instantiated copies, and stripping it gives the
                    // copy its prefab's name again.
                    obj.name = obj.name.Replace("(Clone)",string.Empty);
                    return obj;
                }
            }
            return null;
        }
    }
}
