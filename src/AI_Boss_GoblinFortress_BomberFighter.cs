/*
 * Gives a bomber spawned by the boss fight its bomb-attack state at Start. On the master it
 * watches for the bomber's death, and 0.5 s after dying the bomber drops a Bomb prop at its local
 * position 80% of the time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class AI_Boss_GoblinFortress_BomberFighter : MonoBehaviour
    {
        private Monster monster;
        private DDSystem ddSystem;

        private bool isHadDropped;

        void Start ()
        {
            monster = GetComponent<Monster>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            AI_Goblin_Bomber bomber = GetComponent<AI_Goblin_Bomber>();
            bomber.SetStateToBombAtk();
        }
	
        void Update ()
        {
            if (!PhotonNetwork.isMasterClient) return;
            if (isHadDropped) return;
            if (!monster.photonView.isActived) return;

            if (!monster.IsAlive)
            {
                // isHadDropped makes the roll happen only once.
                isHadDropped = true;
                StartCoroutine(DropBomb());
            }
        }

        private IEnumerator DropBomb()
        {
            yield return new WaitForSeconds(0.5f);

            int ranInt = Random.Range(0, 100);
            // ranInt is 0–99, so the values 0–79 pass, which is 80 out of 100.
            if (ranInt < 80)
            {
                ddSystem.itemDropSys.props_dropSys.GetActivePropsByType(transform.localPosition, Props.ActiveCategory.Bomb);
            }
        }
    }
}
