namespace Solvenex
{
    /// <summary>
    /// The animals a hero can turn into (Hero.becomeAnimal).
    /// </summary>
    public enum CharaAnimType
    {
        CharaDog,
        CharaFrog,
        CharaShadow,
        CharaYoyo,
    }
}
