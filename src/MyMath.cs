using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Distances on the game's 2D plane (x, y; z only orders the sprites).
    /// </summary>
    public static class MyMath
    {
        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Distance with the y part halved, for the flattened view: a point 1 unit above counts as
        /// 0.5 away.
        /// </summary>
        public static float DistanceYHalf(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = (a.y - b.y) * 0.5f;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }
    }
}
