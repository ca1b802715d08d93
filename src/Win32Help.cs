namespace Solvenex
{
    /// <summary>
    /// Calls to the Windows window of the game. There is no such window here, so they do nothing.
    /// </summary>
    public static class Win32Help
    {
        public static void SetImeEnable(bool enable)
        {
        }
    }
}
