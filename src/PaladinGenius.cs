/*
 * Talent that adds 5 defence and 5 attack to a hero, in both its Attribute and its properties
 * inspector, each time it is applied.
 */
using Photon;
using System;
using UnityEngine;

namespace Solvenex
{
    public class PaladinGenius : Genius
    {
        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            h.Attribute.Defence += 5;
            h.propertiesInspector.defence += 5;

            h.Attribute.Attack += 5;
            h.propertiesInspector.attack += 5;
        }
    }
}
