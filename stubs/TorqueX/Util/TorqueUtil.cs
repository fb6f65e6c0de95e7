// Stand-in for the Torque X engine: small utilities (fast random numbers, rounding), and the stand-ins' copy of a
// list that is locked on itself.
using System;
using System.Collections.Generic;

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

        /// <summary>A copy of the list, taken while holding the list's own lock.</summary>
        internal static List<T> Snapshot<T>(List<T> list) { lock (list) return new List<T>(list); }
    }
}
