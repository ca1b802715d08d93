/*
 * Talent that, when applied to a hero, sets the hero's pro heavy armour flag.
 */
using Photon;
using System;
using UnityEngine;

namespace Solvenex
{
    public class HeavyArmourGenius : Genius
    {
        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            h.isProHeavyArmour = true;
        }
    }
}
