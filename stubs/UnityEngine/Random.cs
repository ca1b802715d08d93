// Stand-in for the Unity engine (UnityEngine): Random (seedable xorshift128, as the engine's).
using System;

namespace UnityEngine
{
    public partial class Random
    {
        [Serializable]
        public partial struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State s_State = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            var st = new State();
            unchecked
            {
                st.s0 = (uint)seed;
                st.s1 = 1812433253u * st.s0 + 1u;
                st.s2 = 1812433253u * st.s1 + 1u;
                st.s3 = 1812433253u * st.s2 + 1u;
            }
            return st;
        }

        private static uint NextUInt()
        {
            unchecked
            {
                uint t = s_State.s0 ^ (s_State.s0 << 11);
                s_State.s0 = s_State.s1;
                s_State.s1 = s_State.s2;
                s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
                return s_State.s3;
            }
        }

        // In [0, 1], both ends included.
        private static float NextFloat() => (NextUInt() & 0x7FFFFFu) / 8388607f;

        public static void InitState(int seed) { s_State = Seeded(seed); }

        [Obsolete("Use Random.InitState")]
        public static int seed
        {
            get => (int)s_State.s0;
            set => InitState(value);
        }

        public static State state
        {
            get => s_State;
            set => s_State = value;
        }

        public static float value => NextFloat();

        public static float Range(float min, float max) => min + (max - min) * NextFloat();

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return min + (int)(NextUInt() % (uint)(max - min));
            return min - (int)(NextUInt() % (uint)(min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(NextFloat());
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

    }
}
