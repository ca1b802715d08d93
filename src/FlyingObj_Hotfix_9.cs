/*
 * Adds nothing to FlyingObj_Hotfix_Base; every member is inherited from it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class FlyingObj_Hotfix_9 : FlyingObj_Hotfix_Base
    {
    }
}
