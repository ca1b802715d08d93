/*
 * Retags the inherited shadow object's GameObject with whatever tag string the caller passes.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class Anim_skillImpactGeneral : FlyingObj
    {
        [DoNotRename]
        public void ChangeShadowTag(string tag)
        {
            shadow.gameObject.tag = tag;
        }
    }
}
