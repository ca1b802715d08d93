/*
 * Adds nothing to FlyingObjWithDebuff_Hotfix_Base; every member is inherited from it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class FlyingObjWithDebuff_Hotfix_8 : FlyingObjWithDebuff_Hotfix_Base
    {
    }
}
