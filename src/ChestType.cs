namespace Solvenex
{
    /// <summary>
    /// Chest grades, lowest first.
    /// </summary>
    public enum ChestType
    {
        Basis,
        Silver,
        Golden,
        Great_Golden,
    }
}
