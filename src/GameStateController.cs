/*
 * Holds the current GameState in a lazily created singleton; isPlaying reports whether it equals
 * GameState.Play. Until setGameState is first called, the field holds the enum's default value.
 */
namespace Solvenex {
    public class GameStateController
    {
        private GameState gameState;
        private static GameStateController gameStateController;

        private GameStateController()
        { }

        public static GameStateController getsSingleton()
        {
            if (gameStateController == null)
            {
                gameStateController = new GameStateController();
            }

            return gameStateController;
        }

        public GameState getGameState()
        {
            return gameState;
        }

        public void setGameState(GameState state)
        {
            gameState = state;
        }

        public bool isPlaying()
        {
            return GameState.Play == gameState;
        }
    }
}
