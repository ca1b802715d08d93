using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// The game clock's scale: the pause menu sets it to 0 to stop the game and back to resume,
    /// so it is the engine's Time.timeScale.
    /// </summary>
    public static class MyTime
    {
        public static float timeScale
        {
            get { return Time.timeScale; }
            set { Time.timeScale = value; }
        }
    }
}
