/*
 * Kills a monster outright when its body collider enters this trigger while its HP is at or below
 * trigger_hp_percent of its maximum.
 */
using UnityEngine;

namespace Solvenex
{
    public class SoulQuakeCollider : MonoBehaviour
    {

        DamageInfo damageInfo;
        Monster monsterInfo;

        //cutter!!
        public int trigger_hp_percent = 20;
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "eBody_collider")
            {
                monsterInfo = (other.transform.parent).GetComponent<Monster>();
                if (monsterInfo == null)
                    return;

                // The float casts avoid integer division; for example, 150 of 1000 HP gives 15,
                // which is at or below 20, so the monster's HP is set to 0.
                float progress = (float)monsterInfo.propertiesInspector.CurrentHp / (float)monsterInfo.propertiesInspector.maxHp * 100.0f;
                if (progress <= trigger_hp_percent)
                {
                    monsterInfo.propertiesInspector.CurrentHp = 0;
                    Debug.LogWarning("Cutter!!!");
                }
            }
        }
    }
}
