namespace Solvenex
{
    /// <summary>
    /// The bosses' page of the manual: the monster manual's page over the boss list (the same
    /// MonsterInfo entries, from ManualDataMgr.boss_manual_list and boss_list).
    /// </summary>
    public class UIBossManual : UIMonsterManual
    {
    }
}
