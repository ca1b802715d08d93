/*
 * Watches a trigger collider for the shadows of fallen teammates so the owning hero knows whom it
 * stands beside. Start reads the Hero from the collider's attached rigidbody. On enter and stay,
 * while the local owner is alive, a same-team Hero whose shadow overlaps, who is not alive and
 * whose layer-0 animation state is past 80%, is stored in AnotherDyingHero. Stay clears it once
 * that hero is alive again, and exit clears it when any shadow leaves.
 */
using UnityEngine;

namespace Solvenex
{
    public class HeroCheckAnotherHero : MonoBehaviour
    {
        private Hero m_hero;

        private void Start ()
        {
            // The Hero is looked up on the object of the rigidbody attached to this BoxCollider2D,
            // not on this object.
            BoxCollider2D bc2d = GetComponent<BoxCollider2D>();
            m_hero = bc2d.attachedRigidbody.GetComponent<Hero>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Enter returns early until Start has found a Hero; only the owning client records a
            // target.
            if (m_hero == null)
                return;

            if (!m_hero.IsOwner)
                return;

            if (!m_hero.IsAlive)
                return;

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                if(other.attachedRigidbody != null)
                {
                    Hero dh = other.attachedRigidbody.GetComponent<Hero>();
                    if (dh != null && !dh.IsAlive && m_hero.IsAlive)
                    {
                        Animator ani = dh.GetComponent<Animator>();
                        // The 0.8 cutoff waits until the down hero's current layer-0 state has
                        // played over 80%.
                        if (ani.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f)
                        {
                            if(m_hero.MyTeamType == dh.MyTeamType)
                            {
                                m_hero.AnotherDyingHero = dh;
                            }
                        }
                    }
                }
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!m_hero.IsOwner)
                return;

            if (!m_hero.IsAlive)
                return;

            // Keeps the first target while it is still down, so a second shadow in range never
            // replaces it.
            if (m_hero.AnotherDyingHero != null && !m_hero.AnotherDyingHero.IsAlive)
                return;

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                if (other.attachedRigidbody != null)
                {
                    Hero dh = other.attachedRigidbody.GetComponent<Hero>();
                    if (dh != null && !dh.IsAlive)
                    {
                        Animator ani = dh.GetComponent<Animator>();
                        if (ani.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f)
                        {
                            if (m_hero.MyTeamType == dh.MyTeamType)
                            {
                                m_hero.AnotherDyingHero = dh;
                            }
                        }
                    }

                    // A stored hero that is alive again is dropped, so a revived teammate stops
                    // being the target.
                    if(dh != null && dh.IsAlive )
                    {
                        if(m_hero.AnotherDyingHero == dh)
                        {
                            m_hero.AnotherDyingHero = null;
                        }
                    }
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!m_hero.IsAlive)
                return;

            if (other.gameObject.CompareTag("hero_shadow"))
            {
                // Any shadow leaving clears the target, whichever hero it belongs to.
                m_hero.AnotherDyingHero = null;
            }
        }
    }

}
