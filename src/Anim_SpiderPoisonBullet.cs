/*
 * A fire bullet that forces its animator into born at frame zero in Awake, before Start runs; the
 * other overrides only call the base.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_SpiderPoisonBullet : Anim_FireBullet
    {
        void Awake()
        {
            base.GetComponent<Animator>().Play("born", 0, 0);
        }

        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }
    }
}
