using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;

namespace TalbeRix.Utils
{
    public class PentagonUtils
    {
        #region Finding points
        /*
         *
         *  Takes the @center point
         *  uses the size of @distance to find a pentagon
         *
         *          A
         *
         *      E       B
         *
         *        D   C
         *
         *  And then returns a list of those points
         */
        public static List<Vector2> Points(Vector2 center, float distance)
        {
            //Point declerations
            List<Vector2> myPoints = new List<Vector2>();
            Vector2 middleUp;
            Vector2 middleDown;

            //We will find this by using the basic trig functions.
            //A is straight up, the others are each 72 degrees further round

            //A
            middleUp = center + new Vector2(0, -distance);
            myPoints.Add(middleUp);
            //B
            Vector2 topRight = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(72), distance) + center;
            myPoints.Add(topRight);
            //C
            Vector2 bottomRight = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(72 * 2), distance) + center;
            myPoints.Add(bottomRight);
            //D            
            Vector2 bottomLeft = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(72 * 3), distance) + center;
            myPoints.Add(bottomLeft);
            //E
            Vector2 topLeft = Vector2.Multiply(T2DVectorUtil.VectorFromAngle(72 * 4), distance) + center;
            myPoints.Add(topLeft);

            return myPoints;

        }
        #endregion
    }
}
