namespace Solvenex
{
    /// <summary>
    /// Passive props kinds, compared with Props.passive_type (a Props.PassiveType).
    /// </summary>
    public static class PASSIVE_TYPE
    {
        public const Props.PassiveType COMMON_PASSIVE = Props.PassiveType.Common;
    }
}
