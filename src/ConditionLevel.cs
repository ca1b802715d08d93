namespace Solvenex
{
    /// <summary>
    /// Which rule picks the drop table for a random equipment or props drop (EquipmentMgr, PropsMgr).
    /// </summary>
    public enum ConditionLevel
    {
        StageLevel,
        StageIndex,
        GameRound,
        CurStageLevel,
        NextStageLevel,
        LastStageLevel,
        PVPLevel,
    }
}
