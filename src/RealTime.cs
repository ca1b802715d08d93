using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Frame time that does not stop with the game clock, for UI that must fade while paused.
    /// </summary>
    public static class RealTime
    {
        public static float deltaTime
        {
            get { return Time.unscaledDeltaTime; }
        }
    }
}
