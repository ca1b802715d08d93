namespace Solvenex
{
    /// <summary>
    /// Languages in the order of the settings menu, whose index is cast straight to this.
    /// None stays last: its int value is the language count (GameSettingUI).
    /// </summary>
    public enum GameLanguage
    {
        English,
        SimplifiedChinese,
        Spanish,
        Russian,
        Japanese,
        German,
        Traditional_Chinese,
        Italian,
        French,
        None,
    }
}
