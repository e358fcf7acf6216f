// Stand-in for Unity's UnityEngine.Random, drawn from one System.Random.
namespace UnityEngine {
    public static class Random {
        static readonly System.Random rng = new System.Random();

        /// Between 0 and 1, both inclusive.
        public static float value { get { return (float)rng.Next(0, 16777217) / 16777216f; } }

        /// min inclusive, max inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// min inclusive, max exclusive; min when they are equal.
        public static int Range(int min, int max) {
            if (min < max) return rng.Next(min, max);
            if (min > max) return rng.Next(max + 1, min + 1);
            return min;
        }
    }
}
