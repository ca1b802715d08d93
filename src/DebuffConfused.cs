/*
 * Confusion debuff that deals no damage. It sets hero_disorientation on a Hero creature for its
 * duration and clears it when the debuff ends.
 */
using UnityEngine;

namespace Solvenex
{
    public class DebuffConfused : Debuff
    {
        void Awake()
        {
            debuff_type = DebuffType.Confused;
        }

        // Use this for initialization
        protected override void Start()
        {
            base.Start();

        }

        protected override bool init()
        {
            bool result = base.init();
            if (!result)
            {
                return false;
            }
            //英雄混乱后失去方向感
            if (!needInit && creature != null)
            {
                // Reached only after the base accepted the debuff; creatures without a Hero
                // component get no effect.
                Hero temp_hero = creature.GetComponent<Hero>();
                if (temp_hero != null)
                {
                    temp_hero.hero_disorientation = true;
                }
            }
            return true;
            
        }

        public override void debuffOver()
        {
            //英雄失去方向感消失
            if (creature != null)
            {
                // Runs before base.debuffOver, which drops the creature reference; a second call
                // finds creature null and skips.
                Hero temp_hero = creature.GetComponent<Hero>();
                if (temp_hero != null)
                {
                    temp_hero.hero_disorientation = false;
                    Debug.Log("hero recover dir");
                }
            }
            base.debuffOver();
        }
    }

}
