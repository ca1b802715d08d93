namespace Solvenex
{
    /// <summary>
    /// The tier of the genius tree an NPC unlocks.
    /// </summary>
    public enum GeniusLayer
    {
        Layer_1,
        Layer_2,
        Layer_3,
    }
}
