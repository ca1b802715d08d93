namespace Solvenex
{
    /// <summary>
    /// Kind of a stage exit or entry (StageWay.wayType).
    /// </summary>
    public enum StageWayType
    {
    }
}
