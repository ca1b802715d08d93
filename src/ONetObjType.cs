namespace Solvenex
{
    /// <summary>
    /// Owner of a networked object, compared with ExtraObjInNet.ownerType (a Creature.CreatureType):
    /// a hero's object is owned by CreatureType.Player.
    /// </summary>
    public static class ONetObjType
    {
        public const Creature.CreatureType OPhotonHero = Creature.CreatureType.Player;
    }
}
