namespace Solvenex
{
    /// <summary>
    /// Level names compared with GameStageCtrl.level (a StageLevel). The normal level is the first
    /// one, 0, as PasserbyNpcFunction tests the same rule with level == 0.
    /// </summary>
    public static class LevelType
    {
        public const StageLevel Normal = StageLevel.level_1;
    }
}
