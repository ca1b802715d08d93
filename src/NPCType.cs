namespace Solvenex
{
    /// <summary>
    /// What a genius NPC gives or unlocks.
    /// </summary>
    public enum NPCType
    {
        Weapon,
        Treature,
        Potion,
    }
}
