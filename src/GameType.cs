namespace Solvenex
{
    /// <summary>
    /// How the game is played. The menus set single player as SingelPlayer; the other single
    /// player spellings read in the code (SinglePlayer, Singleplayer, SingleGame, SingleMode,
    /// OfflineSinglePlayer, STORY) are the same value, so what the menus set is what they read.
    /// </summary>
    public enum GameType
    {
        SingelPlayer,
        LocalMutilPlayer,
        OnlineMutilPlayer,
        LanMutilPlayer,

        SinglePlayer = SingelPlayer,
        Singleplayer = SingelPlayer,
        SingleGame = SingelPlayer,
        SingleMode = SingelPlayer,
        OfflineSinglePlayer = SingelPlayer,
        STORY = SingelPlayer,
    }
}
