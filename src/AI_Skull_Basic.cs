/*
 * Shared base for skull monsters that can start dormant. When isSkullNeedBorn is set, Start
 * disables not-found-target movement and puts the animator in its unactivated state. The first
 * target discovery clears the flag and plays the born animation once. While the born state plays,
 * each Update asks the move handler to reset its direction.
 */
using UnityEngine;

namespace Solvenex
{
    using OPS.Obfuscator.Attribute;
    
    public class AI_Skull_Basic : MonsterAI
    {
        public bool isSkullNeedBorn;
        protected override void Start()
        {
            base.Start();
            if (isSkullNeedBorn) {
                needNotFoundTargetMove = false;
                monsterAnim.unactivated();
            }
        }
        protected override void discoverTarget()
        {
            base.discoverTarget();
            if (isSkullNeedBorn) {
                isSkullNeedBorn = false;
                monsterAnim.born();
            }
        }

        protected override void Update()
        {
            base.Update();
            if (monster != null && monsterAnim != null) {
                // isNotInState returning false means the animator is currently in the born state.
                if(!monsterAnim.isNotInState("born"))
                {
                    (monster.moveHandler as MonsterMoveHandler).needResetDir = true;
                }
            }
        }
    }
}
