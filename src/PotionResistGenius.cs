/*
 * Genius that, when applied, sets the hero's bad-potion resistance to the fixed resist_percent,
 * regardless of its level.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class PotionResistGenius : Genius
    {
        public int resist_percent;

        [DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);

            h.badPotionResistPercent = resist_percent;
        }
    }
}
