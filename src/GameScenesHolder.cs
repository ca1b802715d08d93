/*
 * Holds named string lists of scenes for each level area, and does nothing beyond storing and
 * allocating them. Levels 1 to 5, iceCave and ruin each get a boss list plus scenes and rooms
 * lists split by LEFT, UP and DOWN. The hidden level has only a normal list and a boss list, and
 * pvp_scene stands alone. The constructor gives every list except pvp_scene an empty instance, so
 * callers can Add to them without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class GameScenesHolder
    {
        /// <summary>
        /// One boss list per level area. The constructor allocates these in a different order than
        /// they are declared, which changes nothing.
        /// </summary>
        public List<string> level_1_boss;
        public List<string> level_2_boss;
        public List<string> level_3_boss;
        public List<string> level_iceCave_boss;
        public List<string> level_ruin_boss;
        public List<string> level_4_boss;
        public List<string> level_5_boss;


        /// <summary>
        /// For each level the six lists form a 2 by 3 grid: scenes or rooms, crossed with the LEFT,
        /// UP and DOWN directions. So level 1 holds six independent lists that all start empty.
        /// </summary>
        public List<string> level_1_scenes_LEFT;
        public List<string> level_1_scenes_UP;
        public List<string> level_1_scenes_DOWN;
        /// <summary>
        /// The rooms lists are separate objects from the scenes lists of the same direction, so
        /// adding to level_1_rooms_LEFT leaves level_1_scenes_LEFT unchanged.
        /// </summary>
        public List<string> level_1_rooms_LEFT;
        public List<string> level_1_rooms_UP;
        public List<string> level_1_rooms_DOWN;

        public List<string> level_2_scenes_LEFT;
        public List<string> level_2_scenes_UP;
        public List<string> level_2_scenes_DOWN;
        public List<string> level_2_rooms_LEFT;
        public List<string> level_2_rooms_UP;
        public List<string> level_2_rooms_DOWN;

        public List<string> level_3_scenes_LEFT;
        public List<string> level_3_scenes_UP;
        public List<string> level_3_scenes_DOWN;
        public List<string> level_3_rooms_LEFT;
        public List<string> level_3_rooms_UP;
        public List<string> level_3_rooms_DOWN;

        /// <summary>
        /// The iceCave and ruin groups follow the same six-list layout as the numbered levels and
        /// are allocated at the end of the constructor.
        /// </summary>
        public List<string> level_iceCave_scenes_LEFT;
        public List<string> level_iceCave_scenes_UP;
        public List<string> level_iceCave_scenes_DOWN;
        public List<string> level_iceCave_rooms_LEFT;
        public List<string> level_iceCave_rooms_UP;
        public List<string> level_iceCave_rooms_DOWN;

        public List<string> level_4_scenes_LEFT;
        public List<string> level_4_scenes_UP;
        public List<string> level_4_scenes_DOWN;
        public List<string> level_4_rooms_LEFT;
        public List<string> level_4_rooms_UP;
        public List<string> level_4_rooms_DOWN;

        public List<string> level_ruin_scenes_LEFT;
        public List<string> level_ruin_scenes_UP;
        public List<string> level_ruin_scenes_DOWN;
        public List<string> level_ruin_rooms_LEFT;
        public List<string> level_ruin_rooms_UP;
        public List<string> level_ruin_rooms_DOWN;

        public List<string> level_5_scenes_LEFT;
        public List<string> level_5_scenes_UP;
        public List<string> level_5_scenes_DOWN;
        public List<string> level_5_rooms_LEFT;
        public List<string> level_5_rooms_UP;
        public List<string> level_5_rooms_DOWN;

        /// <summary>
        /// The hidden level has no direction split, only a normal list and a boss list.
        /// </summary>
        public List<string> level_hidden_normal;
        public List<string> level_hidden_boss;



        /// <summary>
        /// The constructor does not allocate this list, so it is null on a fresh instance until
        /// something assigns it, and Add on it would throw before then.
        /// </summary>
        public List<string> pvp_scene;



        /// <summary>
        /// Every list starts empty, and each field receives its own List instance, so no two fields
        /// share storage.
        /// </summary>
        public GameScenesHolder()
        {            
            level_1_boss = new List<string>();
            level_2_boss = new List<string>();
            level_3_boss = new List<string>();
            level_4_boss = new List<string>();
            level_5_boss = new List<string>();
            level_iceCave_boss = new List<string>();
            level_ruin_boss = new List<string>();

            level_1_scenes_LEFT = new List<string>();
            level_1_scenes_UP = new List<string>();
            level_1_scenes_DOWN = new List<string>();
            level_1_rooms_LEFT = new List<string>();
            level_1_rooms_UP = new List<string>();
            level_1_rooms_DOWN = new List<string>();

            level_2_scenes_LEFT = new List<string>();            
            level_2_scenes_UP = new List<string>();
            level_2_scenes_DOWN = new List<string>();
            level_2_rooms_LEFT = new List<string>();
            level_2_rooms_UP = new List<string>();
            level_2_rooms_DOWN = new List<string>();

            level_3_scenes_LEFT = new List<string>();
            level_3_scenes_UP = new List<string>();
            level_3_scenes_DOWN = new List<string>();
            level_3_rooms_LEFT = new List<string>();
            level_3_rooms_UP = new List<string>();
            level_3_rooms_DOWN = new List<string>();

            level_4_scenes_LEFT = new List<string>();
            level_4_scenes_UP = new List<string>();
            level_4_scenes_DOWN = new List<string>();
            level_4_rooms_LEFT = new List<string>();
            level_4_rooms_UP = new List<string>();
            level_4_rooms_DOWN = new List<string>();

            level_5_scenes_LEFT = new List<string>();
            level_5_scenes_UP = new List<string>();
            level_5_scenes_DOWN = new List<string>();
            level_5_rooms_LEFT = new List<string>();
            level_5_rooms_UP = new List<string>();
            level_5_rooms_DOWN = new List<string>();

            level_hidden_normal = new List<string>();
            level_hidden_boss = new List<string>();

            level_iceCave_scenes_LEFT = new List<string>();
            level_iceCave_scenes_UP = new List<string>();
            level_iceCave_scenes_DOWN = new List<string>();
            level_iceCave_rooms_LEFT = new List<string>();
            level_iceCave_rooms_UP = new List<string>();
            level_iceCave_rooms_DOWN = new List<string>();


            level_ruin_scenes_LEFT = new List<string>();
            level_ruin_scenes_UP = new List<string>();
            level_ruin_scenes_DOWN = new List<string>();
            level_ruin_rooms_LEFT = new List<string>();
            level_ruin_rooms_UP = new List<string>();
            level_ruin_rooms_DOWN = new List<string>();
        }
    }
}
