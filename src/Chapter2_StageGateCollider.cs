/*
 * Starts the stage change once every hero's shadow collider is inside this trigger at the same
 * time. Enter and stay events add the hero to hero_list without duplicates, and exit events remove
 * it. When the list size equals the system's hero count, isBeginTranslate latches so the check
 * fires once per client. Only the master client then sends the RPC, which runs RpcTranslateToHall
 * on all clients. That method stops position sync and hands control to the parent's
 * Chapter2_StageChangeCtrl.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Solvenex
{
    public class Chapter2_StageGateCollider : Photon.MonoBehaviour
    {
        private Chapter2_StageChangeCtrl stageChangeCtrl;
        private List<Hero> hero_list;
        private DDSystem ddSystem;
        private bool isBeginTranslate;

        // Initialization
        void Start()
        {
            hero_list = new List<Hero>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            stageChangeCtrl = transform.parent.GetComponent<Chapter2_StageChangeCtrl>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only hero_shadow colliders count. The Hero is read from the attached rigidbody, so
            // the shadow collider must belong to the hero's Rigidbody2D.
            if (!other.gameObject.CompareTag("hero_shadow")) return;
            Hero hero = other.attachedRigidbody.GetComponent<Hero>();
            if(!hero_list.Contains(hero))
            {
                hero_list.Add(hero);
            }
            if(hero_list.Count == ddSystem.heros.Count && !isBeginTranslate)
            {
                isBeginTranslate = true;
                if(PhotonNetwork.isMasterClient)
                {
                    photonView.RPC("RpcTranslateToHall", PhotonTargets.All);
                }
            }
        }

        /// <summary>
        /// Same check as OnTriggerEnter2D, repeated while a hero stays inside, so the all-heroes
        /// condition is retried even when no new hero enters.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                if (!hero_list.Contains(hero))
                {
                    hero_list.Add(hero);
                }
                if (hero_list.Count == ddSystem.heros.Count && !isBeginTranslate)
                {
                    isBeginTranslate = true;
                    if (PhotonNetwork.isMasterClient)
                    {
                        photonView.RPC("RpcTranslateToHall", PhotonTargets.All);
                    }
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                // Because leaving removes the hero, the count reaches the total only while all
                // heroes stand inside together. Once isBeginTranslate is set, exits no longer
                // change anything.
                hero_list.Remove(hero);
            }
        }

        [PunRPC]
        private void RpcTranslateToHall()
        {
            foreach (Hero hero in ddSystem.heros)
            {
                // Sync is switched off on every client before heroes are teleported.
                // SetupToNextStage switches it back on afterwards.
                hero.IsSyncPos = false;
            }
            stageChangeCtrl.TranslateToNextStage();
        }
    }
}
