/*
 * Carries a public AnimatorOverrideController reference on a GameObject; its Start does nothing.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    [DoNotRenameAttribute]
    public class CategoryInfo : MonoBehaviour
    {

        public AnimatorOverrideController ovrdCtrl;

        void Start()
        {

        }
    }
}
