namespace Solvenex
{
    /// <summary>
    /// Move names the summoned monsters' AIs compare with MonsterAI.m_moveType.
    /// </summary>
    public static class MOVE_TYPE
    {
        public const MonsterAI.MonsterMoveType NONE = MonsterAI.MonsterMoveType.None;
    }
}
