/*
 * Makes a missile that waits explodeTime seconds, then jumps straight to a chosen creature and
 * plays its explode animation, doing so only once. The creature field must be set before the timer
 * runs out, because target selection reads its type and transform. isPlayer decides whether
 * monsters or heroes are preferred.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_FireWolfMissile : FlyingObj
    {
        [System.NonSerialized]
        public Vector3 target_pos;

        public float explodeTime = 1;
        public float discoverDis = 30;

        private bool isBombed;
        private float timer;

        public bool isPlayer = false;

        public Creature creature;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            if (!isBombed)
            {
                timer += Time.deltaTime;
                if (timer > explodeTime)
                {
                    SetTargetPos();
                    // The missile moves all at once, with no flight path, so it appears on the
                    // target.
                    transform.localPosition = target_pos;
                    animator.CrossFade("explode", 0.1f);
                    isBombed = true;
                }
            }
        }

        private void SetTargetPos()
        {
            Transform hero = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, discoverDis);
            Transform monster = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.monster_layer, transform, discoverDis);

            // The slot matching the creature's own type is replaced by the creature itself. For
            // example, with a hero creature and isPlayer false, the target is that hero and not a
            // random nearby one.
            if (creature.MyCreateureType == Creature.CreatureType.Hero)
            {
                hero = creature.transform;
            }
            else {
                monster = creature.transform;
            }

            Transform target = null;
            // A player missile prefers monsters and falls back to the hero slot. Any other missile
            // prefers heroes and falls back to the monster slot.
            if (isPlayer)
            {
                target = monster;
                if (monster == null) 
                    target = hero;
            }
            else {
                target = hero;
                if (hero == null)
                    target = monster;
            }

            if (target != null)
            {
                target_pos = target.position;
            }
            else
            {
                Debug.LogWarning("FireWolf Missile can't find target");
                target_pos = this.transform.position;
            }
        }
    }
}
