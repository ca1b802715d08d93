namespace Solvenex
{
    /// <summary>
    /// Input layer names that the Steam callbacks compare with InputController.inputLayer: the
    /// player controlling the character on the ground is the GAME layer.
    /// </summary>
    public static class InputCtrl
    {
        public static class InputLayer
        {
            public const InputController.InputLayer GroundPlayer = InputController.InputLayer.GAME;
            public const InputController.InputLayer Game = InputController.InputLayer.GAME;
        }
    }
}
