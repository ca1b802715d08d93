namespace Solvenex
{
    /// <summary>
    /// Input layer names compared with InputController.inputLayer: input going to the hero is the
    /// GAME layer.
    /// </summary>
    public static class DDInput
    {
        public static class InputLayer
        {
            public const InputController.InputLayer Hero = InputController.InputLayer.GAME;
        }
    }
}
