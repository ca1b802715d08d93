/*
 * One second after Start, it raises the attached Monster's attack by 5 and its max HP by 250.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class Slime_King_Level_2 : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(makeSlimeStronger());
        }

        IEnumerator makeSlimeStronger()
        {
            yield return new WaitForSeconds(1f);
            Monster monster = gameObject.GetComponent<Monster>();
            monster.propertiesInspector.attack = monster.propertiesInspector.attack + 5;
            monster.propertiesInspector.maxHp = monster.propertiesInspector.maxHp + 250;
            // HP is set to the new maximum, so the monster starts at full health after the
            // increase.
            monster.propertiesInspector.CurrentHp = monster.propertiesInspector.maxHp;
        }
    }
}
