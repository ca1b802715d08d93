namespace Solvenex
{
    /// <summary>
    /// The chapter of the run. Code does arithmetic on it (level + 1, level - 1, (int)level) and
    /// clamps into 0..level_hidden, so the values run 0..5 in order.
    /// </summary>
    public enum StageLevel
    {
        level_1,
        level_2,
        level_3,
        level_4,
        level_5,
        level_hidden,
    }
}
