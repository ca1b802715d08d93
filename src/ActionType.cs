namespace Solvenex
{
    /// <summary>
    /// Action names some AIs compare with MonsterAI.m_moveType: shift is the moment the AI has no
    /// move running and picks the next one (MonsterMoveType.None), as the other AIs' move() test.
    /// </summary>
    public static class ActionType
    {
        public const MonsterAI.MonsterMoveType shift = MonsterAI.MonsterMoveType.None;
    }
}
