/*
 * Holds four directional magnitudes for one hero. IsZero is true only when all four are exactly
 * zero, which Update writes below its threshold.
 */
using UnityEngine;
using InControl;

namespace Solvenex
{
    public class InputDirValue
    {
        public float up = 0;
        public float down = 0;
        public float left = 0;
        public float right = 0;

        public bool IsZero
        {
            get {
                if (up == 0 && down == 0 && left == 0 && right == 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
