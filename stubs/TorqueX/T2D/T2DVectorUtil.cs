// Stand-in for the Torque X engine: angle/vector helpers (degrees, 0 points up (0,-1), clockwise).
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.T2D
{
    public static partial class T2DVectorUtil
    {
        public static Vector2 VectorFromAngle(float degrees)
        {
            double r = MathHelper.ToRadians(degrees);
            return new Vector2((float)Math.Sin(r), (float)-Math.Cos(r));
        }

        public static float AngleFromVector(Vector2 v)
        {
            float deg = MathHelper.ToDegrees((float)Math.Atan2(v.X, -v.Y));
            return deg < 0 ? deg + 360f : deg;
        }

        public static float AngleFromTarget(Vector2 from, Vector2 to) { return AngleFromVector(to - from); }

        /// <summary>Rotates v clockwise by degrees (screen space, y down).</summary>
        public static Vector2 Rotate(Vector2 v, float degrees)
        {
            double r = MathHelper.ToRadians(degrees);
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }
    }
}
