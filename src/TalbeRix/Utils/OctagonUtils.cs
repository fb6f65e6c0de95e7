using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Lordato.Globals;

namespace TalbeRix.Utils
{
    public class OctagonUtils
    {
        public static List<Vector2> Points(Vector2 center, float distance)
        {
            List<Vector2> returnList = new List<Vector2>();
            // first comes point at top where the x is center.x and the y is distance from the center.y.
            Vector2 topPoint = center + new Vector2(0, -distance);
            returnList.Add(topPoint);

            // then we get the point at the right of the top..
            // all we need to do is calculate the Vector2 which when added to our center vector
            // will have the desired effect
            Vector2 RightOfTop = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(45f), distance) + center;
            returnList.Add(RightOfTop);
            
            // right
            Vector2 CenterRight = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(90f), distance) + center;
            returnList.Add(CenterRight);
            
            // bottom right
            Vector2 BottomRight = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(135f), distance) + center;
            returnList.Add(BottomRight);
            
            // bottom
            Vector2 BottomCenter = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(180f), distance) + center;
            returnList.Add(BottomCenter);
            
            // bottom left
            Vector2 BottomLeft = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(225f), distance) + center;
            returnList.Add(BottomLeft);
            
            // left
            Vector2 CenterLeft = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(270f), distance) + center;
            returnList.Add(CenterLeft);
            
            // top left
            Vector2 TopLeft = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(315f), distance) + center;
            returnList.Add(TopLeft);

            return returnList;
        }
    }
}
