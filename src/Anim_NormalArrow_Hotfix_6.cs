/*
 * Adds nothing to Anim_NormalArrow_Hotfix_Base; every member is inherited from it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class Anim_NormalArrow_Hotfix_6 : Anim_NormalArrow_Hotfix_Base
    {
    }
}
