namespace Solvenex
{
    /// <summary>
    /// Owner names that ExtraObjInNet subclasses compare with their ownerType, which is a
    /// Creature.CreatureType (set from the spawn token): a monster owner is CreatureType.Enemy.
    /// </summary>
    public static class OwnerType
    {
        public const Creature.CreatureType Monster = Creature.CreatureType.Enemy;
    }
}
