// Stand-in for the Torque X engine: small utilities (fast random numbers, rounding).
using System;

namespace GarageGames.Torque.Util
{
    public static partial class TorqueUtil
    {
        static readonly Random _random = new Random();

        /// <summary>A random int from min up to, not including, max (min when max &lt;= min).</summary>
        public static int GetFastRandomInt(int min, int max)
        {
            if (max <= min) return min;
            lock (_random) return _random.Next(min, max);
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
