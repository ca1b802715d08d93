using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// The property block of a creature's network state. Its values are public fields because
    /// EntityStatePun addresses them by field index ("creatureProperty.MaxHP") and sets them by
    /// reflection.
    /// </summary>
    [DoNotObfuscateClass]
    [DoNotObfuscateMethodBody]
    [DoNotUseClassForFakeCode]
    public class CreatureProperty
    {
        public int MaxHP;
        public int Attack;
        public int Defence;
        public int Critical;
        public int WhiteHp;

        public CreatureProperty()
        {
        }

        public CreatureProperty(CreatureProperty other)
        {
            MaxHP = other.MaxHP;
            Attack = other.Attack;
            Defence = other.Defence;
            Critical = other.Critical;
            WhiteHp = other.WhiteHp;
        }
    }
}
