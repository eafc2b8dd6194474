// Stands in for UnityEngine.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// The generator is unseeded and can't be reached from outside, so unlike Unity's
        /// Random.InitState, no run can be repeated.
        /// </summary>
        static readonly System.Random rng = new System.Random();

        // 0..1 with both ends included.
        static float Unit() => rng.Next(0, 16777217) / 16777216f;

        public static float Range(float min, float max) => min + (max - min) * Unit();

        // max excluded; min when the range is empty.
        public static int Range(int min, int max) => max > min ? min + rng.Next(max - min) : min;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2.0 - 1.0, angle = rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }
}
