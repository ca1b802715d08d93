namespace Solvenex
{
    /// <summary>
    /// Whether a stage belongs to the base game or a DLC.
    /// </summary>
    public enum StageType
    {
        Normal,
        DLC,
    }
}
