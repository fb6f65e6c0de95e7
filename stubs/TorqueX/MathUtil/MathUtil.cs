// Stand-in for the Torque X engine: math helpers (epsilon tests, clamping, double-precision rectangles).
using System;

namespace GarageGames.Torque.MathUtil
{
    public static partial class Epsilon
    {
        public static bool FloatIsZero(float f) { return Math.Abs(f) < 0.0001f; }
    }

    public static partial class ClampUtil
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
    }

    /// <summary>Only named by the game's using aliases.</summary>
    public partial struct RectD
    {
    }
}
