namespace Solvenex
{
    /// <summary>
    /// A human figure's sex (HumanAppearanceDataMgr).
    /// </summary>
    public enum Sex
    {
        MALE,
        FEMALE,
    }
}
