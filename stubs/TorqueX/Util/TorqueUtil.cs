// Stand-in for the Torque X engine: small utilities (fast random numbers, rounding).
using System;

namespace GarageGames.Torque.Util
{
    public static partial class TorqueUtil
    {
        static readonly Random _random = new Random();

        /// <summary>A random int from min to max, both included (min when max &lt;= min). The callers' ranges need the
        /// upper bound: (0, Count - 1) picks any list index, and a loop that waits for a different index than
        /// the last one (two entries, (0, 1)) must be able to draw 1.</summary>
        public static int GetFastRandomInt(int min, int max)
        {
            if (max <= min) return min;
            lock (_random) return _random.Next(min, max + 1);
        }

        public static float GetFastRandomFloat(float min, float max)
        {
            lock (_random) return min + (float)_random.NextDouble() * (max - min);
        }

        public static float ToDecimalPlaces(float value, int places)
        {
            return (float)Math.Round(value, places);
        }
    }
}
