namespace Solvenex
{
    /// <summary>
    /// What caused a damage (DamageSourceInfo.source).
    /// </summary>
    public enum DamageSourceType
    {
        Skill,
    }
}
