/*
 * Network state snapshot for a hero that adds a move speed field to the creature state.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    [DoNotUseClassForFakeCode]
    [DoNotObfuscateClass]
    [DoNotObfuscateMethodBody]
    public class HeroStatePun : CreatureStatePun
    {
        public float hero_move_speed;

        public HeroStatePun()
        {
        }

        /// <summary>
        /// Copies the creature fields one by one and builds a new CreatureProperty from the
        /// source's; hero_move_speed is not set and stays 0.
        /// </summary>
        public HeroStatePun(CreatureStatePun creature_state)
        {
            currentHp = creature_state.currentHp;
            anim_speed_factor = creature_state.anim_speed_factor;
            isAlive = creature_state.isAlive;
            animator_cur_state = creature_state.animator_cur_state;
            creatureProperty = new CreatureProperty(creature_state.creatureProperty);
        }

        /// <summary>
        /// Hands the entity state to the base constructor.
        /// </summary>
        public HeroStatePun(EntityStatePun entity_state) : base(entity_state)
        {
        }
    }
}
