namespace Solvenex
{
    /// <summary>
    /// The boss of a boss stage (BossStageCtrl.boss_type).
    /// </summary>
    public enum BossType
    {
    }
}
