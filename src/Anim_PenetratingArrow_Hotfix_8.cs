/*
 * Adds nothing to Anim_PenetratingArrow_Hotfix_Base; every member is inherited from it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class Anim_PenetratingArrow_Hotfix_8 : Anim_PenetratingArrow_Hotfix_Base
    {
    }
}
