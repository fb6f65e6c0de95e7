/*
 * Plain data for one checkpoint: its position, a holding distance, the side it is approached from,
 * and flags for validated and start points.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

using Lordato.Globals;

namespace TalbeRix.Managers
{
    namespace Checkpoints {
        public class CheckPoint
        {

            public enum ApproachVector { Left, Right, Up, Down }


            public Vector2 Position = Vector2.Zero;
            public float HoldingDistance;
            public ApproachVector ApproachDirection;
            public bool Validated;
            
            



            public bool IsStartPoint;

        }
    }
}
