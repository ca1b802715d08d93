/*
 * A barrel that lights up when any hero comes within dist_to_hero_light, plays its light
 * animation, and is broken through lightToBomb. Start caches the system, the animator and the
 * child DamageInfo damage, Update polls the heroes until the barrel is lit, and Bomb plays the
 * explosion animation.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex{

    public class BombBarrelLight : MonoBehaviour
    {
        private DDSystem ddSystem;

        Animator animator;
        bool isLight;
        public float dist_to_hero_light;
        public int bombDamge = 30;
        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            animator = GetComponent<Animator>();

            DamageInfo dInfo = GetComponentInChildren<DamageInfo>();
            dInfo.damage = bombDamge;
            dInfo.hard_value = 50;
        }

        // Update is called once per frame
        void Update()
        {
            // Once isLight is set it is never cleared, so the light animation starts at most once
            // per barrel.
            if (!isLight)
            {
                foreach (var hero in ddSystem.heros)
                {
                    if (MyMath.Distance(hero.transform.position, transform.position) < dist_to_hero_light)
                    {
                        isLight = true;
                        animator.CrossFade("light", 0.1f);
                        break;
                    }
                }
            }
        }

        [DoNotRename]
        void lightToBomb()
        {
            // The integer overload of Random.Range excludes its upper bound and returns -1 or 0,
            // and 0 is mapped to 1, so the break goes left or right with equal odds.
            int dir = Random.Range(-1, 1);
            if(dir == 0)
            {
                dir = 1;
            }
            GetComponent<BreakableEntity>().Break(dir, 1);
        }

        public void Bomb()
        {
            animator.CrossFade("bomb", 0.03f);
        }
    }
}
