namespace Solvenex
{
    /// <summary>
    /// Holds the difficulty of the running game. DDSystem sets it from the saved records before a
    /// game (SetModeBeforeGame, by RPC on every client); a choice made during the game
    /// (ChangeModeInGame, e.g. the EvilMage's Nightmare offer) takes effect at once and is kept in
    /// the records, so the next game starts with it. Monsters, bosses, debuffs, chests and the
    /// score read Mode.
    /// </summary>
    public class GameDifficultyMode
    {
        /// <summary>
        /// Normal is what an empty record gives (0). Expert is read by one boss next to Nightmare
        /// where its sibling reads Normal, and nothing sets it: it is Normal.
        /// </summary>
        public enum DifficultyMode
        {
            Normal,
            Nightmare,
            Easy,
            Hell,

            Expert = Normal,
        }

        private static GameDifficultyMode singleton;

        private DifficultyMode mode = DifficultyMode.Normal;

        private GameDifficultyMode()
        {
        }

        public static GameDifficultyMode getSingleton()
        {
            if (singleton == null)
            {
                singleton = new GameDifficultyMode();
            }
            return singleton;
        }

        public DifficultyMode Mode
        {
            get { return mode; }
        }

        public void SetModeBeforeGame(DifficultyMode difficulty, DDSystem ddSystem)
        {
            mode = difficulty;
        }

        public void ChangeModeInGame(DifficultyMode difficulty, DDSystem ddSystem)
        {
            mode = difficulty;
            ddSystem.gameDataMgr.SetGameMode(difficulty);
        }
    }
}
