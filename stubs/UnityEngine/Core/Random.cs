// Stand-in for UnityEngine's Random (deterministic: a seeded System.Random, reseeded by Host.Reset).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        internal static void Reset()
        {
            _random = new System.Random(0);
        }

        public static float value => (float)_random.NextDouble();

        // Inclusive of both ends, as Unity's float Range.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        // Max exclusive, as Unity's int Range (min returned when max <= min).
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    }
}
