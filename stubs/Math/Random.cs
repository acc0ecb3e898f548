// Stand-in for UnityEngine's Random (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // In [0, 1], both ends included.
        public static float value => rng.Next(0, 16777217) / 16777216f;

        // min included, max excluded (min when they are equal).
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive < minInclusive) { int t = minInclusive; minInclusive = maxExclusive; maxExclusive = t; }
            return maxExclusive == minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;
    }
}
