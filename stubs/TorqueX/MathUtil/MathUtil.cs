// Stand-in for the Torque X engine: math helpers (epsilon tests, clamping, double-precision rectangles).
using System;

namespace GarageGames.Torque.MathUtil
{
    public static partial class Epsilon
    {
        public const float Value = 0.0001f;
        public static bool FloatIsZero(float f) { return Math.Abs(f) < Value; }
    }

    public static partial class ClampUtil
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
    }

    public partial struct RectD
    {
        public double X, Y, Width, Height;
        public RectD(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
    }
}
