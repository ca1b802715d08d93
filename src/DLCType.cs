namespace Solvenex
{
    /// <summary>
    /// The DLC a gate belongs to (Gate.dlcType).
    /// </summary>
    public enum DLCType
    {
    }
}
