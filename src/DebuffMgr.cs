using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Holds one debuff prefab a DebuffType (on system/SingleSystem/DebuffMgr). A debuff on a
    /// creature is a child of its noumenon named as its prefab, so the name tells whether the
    /// creature already has it.
    /// </summary>
    public class DebuffMgr : MonoBehaviour
    {
        public List<Debuff> debuff_prefab_list;

        /// <summary>
        /// The class of each kind of debuff; a prefab is found by its class.
        /// </summary>
        private static readonly Dictionary<Debuff.DebuffType, System.Type> debuff_class = new Dictionary<Debuff.DebuffType, System.Type>
        {
            { Debuff.DebuffType.Burned, typeof(DebuffBurned) },
            { Debuff.DebuffType.Freezing, typeof(DebuffFreezing) },
            { Debuff.DebuffType.Poisoned, typeof(DebuffPoinsoned) },
            { Debuff.DebuffType.Electrical, typeof(DebuffElectrical) },
            { Debuff.DebuffType.Confused, typeof(DebuffConfused) },
            { Debuff.DebuffType.Slippery, typeof(DebuffSlippery) },
            { Debuff.DebuffType.Frozen, typeof(DebuffFrozen) },
            { Debuff.DebuffType.Bleeding, typeof(DebuffBleeding) },
            { Debuff.DebuffType.Petrochemical, typeof(DebuffPetrochemical) },
        };

        private Debuff GetPrefab(Debuff.DebuffType debuffType)
        {
            System.Type type;
            if (!debuff_class.TryGetValue(debuffType, out type) || debuff_prefab_list == null)
            {
                return null;
            }
            foreach (Debuff prefab in debuff_prefab_list)
            {
                if (prefab != null && prefab.GetType() == type)
                {
                    return prefab;
                }
            }
            return null;
        }

        public string GetDebuffName(Debuff.DebuffType debuffType)
        {
            Debuff prefab = GetPrefab(debuffType);
            return prefab != null ? prefab.name : "Debuff" + debuffType;
        }

        /// <summary>
        /// A new debuff of this kind, inactive: the caller sets it up, parents and activates it.
        /// </summary>
        public Debuff GetDebuffByType(Debuff.DebuffType debuffType)
        {
            Debuff prefab = GetPrefab(debuffType);
            if (prefab == null)
            {
                Debug.LogError("No debuff prefab for " + debuffType);
                return null;
            }
            Debuff debuff = Instantiate(prefab, transform);
            debuff.gameObject.SetActive(false);
            debuff.transform.name = prefab.name;
            return debuff;
        }
    }
}
