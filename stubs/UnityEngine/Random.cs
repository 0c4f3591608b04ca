// Engine stand-in: UnityEngine.Random, one shared generator (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// This generator takes System.Random's default seed and cannot be reseeded here, unlike
        /// Unity's Random, whose sequence InitState or state can fix.
        /// </summary>
        private static readonly System.Random s_Random = new System.Random();

        // Uniform in [0, 1], both ends included.
        private static float Value()
        {
            lock (s_Random)
            {
                return (float)(s_Random.Next() / (double)(int.MaxValue - 1));
            }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * Value();
        }

        // [min, max) when min < max, (max, min] when min > max, min when equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long dif = Math.Abs((long)max - min);
            long t;
            lock (s_Random)
            {
                t = s_Random.NextInt64(dif);
            }
            return min < max ? (int)(min + t) : (int)(min - t);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Value() * Math.PI * 2.0;
                float radius = (float)Math.Sqrt(Value());
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                return onUnitSphere * (float)Math.Pow(Value(), 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                double angle = Value() * Math.PI * 2.0;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
            }
        }
    }
}
