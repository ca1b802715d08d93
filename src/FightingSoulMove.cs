/*
 * Makes a soul object fly to the nearest living hero and play its activate animation on arrival.
 * Update runs as a state machine: it waits for an active network view, initialises once, and waits
 * 0.45 seconds. It then searches for a hero in range, chases it, and after arrival keeps the soul
 * just below that hero. Whenever it claims a hero, it turns off soul position syncing so that
 * local movement drives the position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class FightingSoulMove : MonoBehaviour
    {
        private DDSystem ddSystem;
        private Soul soul;

        private Animator animator;

        private bool isInit;
        private bool isOver;
        private bool isStartMove;

        private Hero hero;

        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            soul = GetComponent<Soul>();
            animator = GetComponent<Animator>();
        }

        private void Init()
        {
            transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;

            Transform effect = transform.Find("item_effect");
            if (effect != null)
            {
                effect.gameObject.SetActive(false);
            }

            StartCoroutine(StartMoveDelay());
        }

        private IEnumerator StartMoveDelay()
        {
            yield return new WaitForSeconds(0.45f);

            isStartMove = true;
        }

        private void Update()
        {
            // A networked soul does nothing until its photon view is active.
            if (soul.isHasPun && !soul.photonView.isActived) return;

            if (!isInit)
            {
                // Init runs on the first active frame, and that frame does nothing else.
                isInit = true;
                Init();
                return;
            }

            if (!isStartMove) return;

            // This is checked before isPickup, so a soul that has arrived keeps following its hero
            // even after it is picked up.
            if (isOver)
            {
                if (null != hero)
                {
                    soul.IsSyncPos = false;
                    Vector3 pos = hero.transform.position; pos.y -= 0.05f;
                    transform.position = pos;
                }
                return;
            }

            if (soul.isPickup)
            {
                // A picked-up soul with no hero is parked at a fixed position.
                if (null == hero)
                {
                    soul.IsSyncPos = false;
                    Vector3 pos = new Vector3(50, 100, 1);
                    transform.position = pos;
                }
                return;
            }

            if (hero == null)
            {
                findHero();
                return;
            }

            // A dead target is dropped, and a new search begins on the next frame.
            if (!hero.IsAlive)
            {
                hero = null;
                return;
            }

            MoveToHero();
        }

        private void findHero()
        {
            // Only living heroes count. The nearest is claimed only if it is closer than 4 units;
            // otherwise the search runs again next frame.
            float distance = float.MaxValue;
            Hero resultHero = null;
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null && ddSystem.heros[i].IsAlive)
                {
                    float newDistance = MyMath.DistanceYHalf(ddSystem.heros[i].transform.position, transform.position);
                    if (newDistance < distance)
                    {
                        distance = newDistance;
                        resultHero = ddSystem.heros[i];
                    }
                }
            }

            if (distance < 4f)
            {
                hero = resultHero;
                soul.IsSyncPos = false;
            }
        }

        private void MoveToHero()
        {
            float distance = MyMath.DistanceYHalf(transform.position, hero.transform.position);

            // Speed grows with distance, so at 3 units it is 5 + 1 = 6 units per second.
            float baseSpeed = 5f + distance / 3f;

            Vector3 dir = hero.transform.position - transform.position;
            dir.x = hero.transform.position.x - transform.position.x;
            // The vertical gap is weighted by 1.2 before normalising, so vertical movement takes a
            // larger share of the speed. These three lines replace dir's initial value.
            dir.y = (hero.transform.position.y - transform.position.y) * 1.2f;
            dir.z = 0;
            dir = dir.normalized * baseSpeed;

            Vector3 pos = transform.position;
            pos.x += dir.x * Time.deltaTime;
            pos.y += dir.y * Time.deltaTime;
            transform.position = pos;

            // Within 0.1 units the chase ends, and from then on Update switches to following the
            // hero.
            if (distance < 0.1f)
            {
                isOver = true;
                animator.CrossFade("activate", 0.1f);
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        private void EvtHeroPick()
        {
            // Only the hero's owning client sends the pickup, passing this soul's view id. hero
            // must be set when this runs.
            if (!hero.IsOwner) return;
            hero.OwnerPickUp(soul.photonView.viewID);
        }
    }
}
