namespace Solvenex
{
    /// <summary>
    /// Names for flying and extra objects. Its OwnerType is compared with ExtraObjInNet.ownerType,
    /// a Creature.CreatureType, so each name is that type's value.
    /// </summary>
    public class FlyingobjInfo
    {
        public static class OwnerType
        {
            public const Creature.CreatureType Monster = Creature.CreatureType.Enemy;
        }
    }
}
