// Stand-in for the Unity engine: the random source, seedable with InitState.

namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random(1234);

        /// <summary>Starts the sequence over from a seed, so a run can be repeated.</summary>
        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value => (float)(source.Next(0, 16777217) / 16777216.0);

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max): max is excluded; min when max is not above it.</summary>
        public static int Range(int min, int max) => max > min ? source.Next(min, max) : min;

        public static Vector3 onUnitSphere
        {
            get
            {
                // uniform height and angle give a uniform point on the sphere
                float y = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float ring = Mathf.Sqrt(Math.Max(0f, 1f - y * y));
                return new Vector3(ring * Mathf.Cos(angle), y, ring * Mathf.Sin(angle));
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(value);
                return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
            }
        }
    }
}
