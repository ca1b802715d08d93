/*
 * Empty MonsterAI subclass that each ForgottenSoldier variant here derives from.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Basic : MonsterAI
    {
        public AI_ForgottenSoldier_Basic()
        {
        }
    }
}
