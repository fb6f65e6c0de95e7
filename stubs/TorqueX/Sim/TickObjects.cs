// Stand-in for the Torque X engine: tick callbacks, the per-tick move (stick values) and the pause marker.
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.Sim
{
    public interface ITickObject
    {
        void ProcessTick(Move move, float dt);
        void InterpolateTick(float k);
    }

    /// <summary>Marks tick objects that stop ticking while ProcessList.IsPaused.</summary>
    public interface IPauseable { }

    public partial class Move
    {
        public const int MaxSticks = 4;
        public Vector2[] Sticks = new Vector2[MaxSticks];
    }
}
