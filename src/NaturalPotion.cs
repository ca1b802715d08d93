/*
 * Cures the drinker by destroying every direct child of the owner's noumenon whose name starts
 * with "Debuff", right after the base use.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class NaturalPotion : Potion
    {
        public NaturalPotion()
        {

        }

        [DoNotRenameAttribute]
        public override void UseItem(int seed)
        {
            base.UseItem(seed);

            //移除玩家头上负面恶搞药剂
            List<Transform> debuffs = new List<Transform>();
            Transform noumenon = owner.transform.Find("noumenon");
            foreach (Transform t in noumenon)
            {
                if (t.name.StartsWith("Debuff"))
                {
                    debuffs.Add(t);
                }
            }
            // Matches are collected first and destroyed in a second loop, so the children are not
            // removed while being enumerated; deactivating hides each at once.
            foreach (Transform t in debuffs)
            {
                t.gameObject.SetActive(false);
                Destroy(t.gameObject);
            }
        }
    }
}
