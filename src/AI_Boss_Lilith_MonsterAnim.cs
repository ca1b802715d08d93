/*
 * Specializes MonsterAnim so that a hit only refreshes the current state info and starts no other
 * reaction.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_Lilith_MonsterAnim : MonsterAnim
    {
        public AI_Boss_Lilith_MonsterAnim()
        {
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The times argument is ignored.
        /// </summary>
        public override void beAttackedA(int times)
        {
            base.UpdateCurrentStateInfo();
        }
    }
}
