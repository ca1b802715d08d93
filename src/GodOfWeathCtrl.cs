/*
 * Drives a summoned companion that follows a hero around the stage. Start parents it to the
 * stage's props layer and plays a summon effect at its feet. Each Update searches for the nearest
 * living hero once per second while there is no owner, then steers toward the owner. Disappear
 * plays the same effect and removes the object after 0.4 seconds, and isOver then stops further
 * updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Solvenex
{
    public class GodOfWeathCtrl : Entity
    {
        private float timer;
        [System.NonSerialized]
        public Hero owner;
        private bool isOver;
        /// <summary>
        /// Counts down while no owner is set; it starts at zero, so the first search happens on the
        /// first frame.
        /// </summary>
        private float findOwner_timer;
        /// <summary>
        /// speed scales the follow speed, and dist is the scaled gap inside which the companion
        /// stops moving.
        /// </summary>
        public float speed = 3f;
        public float dist = 2.5f;
        private Vector3 to_pos = Vector3.zero;

        protected override void Start()
        {
            base.Start();
            transform.parent = ddSystem.stageCtrl.cur_stage.props_layer;
            GameObject defaultSpawnEff = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 defaultSpawnPre = transform.position;
            // The effect is placed 0.1 units below the companion's position.
            defaultSpawnPre.y -= 0.1f;
            defaultSpawnEff.transform.position = defaultSpawnPre;
        }

        protected override void Update()
        {
            base.Update();
            if (isOver)
            {
                return;
            }
            if (owner == null)
            {
                findOwner_timer -= Time.deltaTime;
                if (findOwner_timer < 0)
                {
                    // Searching again only after one second keeps the hero scan out of every
                    // frame.
                    findOwner_timer = 1;
                    FindOwner();
                }
            }
            Move();
        }

        public void Disappear()
        {
            GameObject defaultSpawnEff = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 defaultSpawnPre = transform.position;
            defaultSpawnPre.y -= 0.1f;
            defaultSpawnEff.transform.position = defaultSpawnPre;
            StartCoroutine(DeleteDelay());
        }
        
        private IEnumerator DeleteDelay()
        {
            yield return new WaitForSeconds(0.4f);
            DestorySelf();
            isOver = true;
        }

        private void FindOwner()
        {
            // Heroes 8 units away or more are ignored, so owner stays null until one comes nearer.
            owner = GetNearestHero(transform.localPosition, 8);
        }

        private Hero GetNearestHero(Vector3 pos, float discover_dis)
        {
            Hero res = null;
            // temp starts at the search radius and shrinks to the best distance found, so only a
            // strictly nearer hero replaces res; on a tie the earlier child wins.
            float temp = discover_dis;
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
            {
                var hero_trans = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                var aime_hero = hero_trans.GetComponent<Hero>();
                // Inactive children, children without a Hero, and dead heroes are skipped.
                if (hero_trans.gameObject.activeInHierarchy && null != aime_hero && aime_hero.IsAlive)
                {
                    var dist = MyMath.Distance(hero_trans.position, pos);
                    if (dist < temp)
                    {
                        res = aime_hero;
                        temp = dist;
                    }
                }
            }
            return res;
        }

        private void Move()
        {
            if (owner == null)
            {
                return;
            }
            to_pos = owner.transform.localPosition;
            Vector3 direction = to_pos - transform.localPosition;
            Vector3 distance_ctrl = direction;
            // Vertical gaps count 2.5 times as much, so the companion starts moving sooner when
            // the owner is above or below; for example, a gap of (0, 1) scales to length 2.5,
            // which already reaches dist.
            distance_ctrl.y *= 2.5f;
            var lenght = distance_ctrl.magnitude;
            if (lenght < dist)
            {
                return;
            }
            // Speed grows with how far past dist the gap is. With speed 3 and a scaled length of
            // 3, it is 3 * (0.1 + 0.5 / 1.5) = 1.3 units per second; right at dist it is 0.3.
            float move_speed = speed * (0.1f + (lenght - dist) / 1.5f);
            // The direction is normalized from the unscaled gap, so the vertical scaling only
            // changes when and how fast the companion moves, not where it heads.
            direction = direction.normalized * move_speed * Time.deltaTime;
            var pos = transform.localPosition;
            // Only x and y change; z is kept.
            pos.x = transform.localPosition.x + direction.x;
            pos.y = transform.localPosition.y + direction.y;
            transform.localPosition = pos;
            // Opposite signs mean the companion faces against the owner's facing, so it is turned
            // to match.
            if (getDir() * owner.getDir() < 0)
            {
                changeDir(owner.getDir());
            }
        }
    }
}
