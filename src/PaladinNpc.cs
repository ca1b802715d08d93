using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// A paladin of the imperial war cutscene: an NPC that can be knocked down like a creature.
    /// </summary>
    public class PaladinNpc : Npc
    {
        public void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage = 10, float fellDownHeight = 0.8f)
        {
            Creature creature = GetComponent<Creature>();
            if (creature != null)
            {
                creature.HardValueHandle(hardValue, backDis, fellDownDir, fellDownDis, fellDownDamage, fellDownHeight);
            }
        }
    }
}
