namespace Solvenex
{
    /// <summary>
    /// State held by GameStateController; isPlaying() is true for Play.
    /// </summary>
    public enum GameState
    {
        Play,
    }
}
