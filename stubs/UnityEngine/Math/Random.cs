// Stand-in for UnityEngine (math): Random, an xorshift128 generator like the engine's.
using System;

namespace UnityEngine
{
    public static class Random
    {
        struct State { internal uint s0, s1, s2, s3; }
        static State s = Seeded(Environment.TickCount);

        static State Seeded(int seed)
        {
            // A Mersenne-Twister-style initialiser spreads the seed over the four words.
            var st = new State { s0 = (uint)seed };
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }
        public static void InitState(int seed) { s = Seeded(seed); }

        static uint Next()
        {
            uint t = s.s0 ^ (s.s0 << 11);
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
            return s.s3;
        }

        // 0..1 inclusive.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)(maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - Next() % (uint)(minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
