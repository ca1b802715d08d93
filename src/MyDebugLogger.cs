using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Marks the object that keeps the session's Debug output; TestGameSetting adds one and
    /// switches the output on or off. The engine prints the output itself.
    /// </summary>
    public class MyDebugLogger : MonoBehaviour
    {
    }
}
