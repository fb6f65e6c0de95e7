/*
 * Classifies the canvas for layout choices, by aspect ratio and by width.
 */
using System;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace Lordato.Utils
{
    public class ResolutionUtils
    {
        public static bool is16x9()
        {
            float _sixteenNine = 16 / 9.0f;
            float _fourThree = 4 / 3.0f;

            // Picks whichever ratio is nearer. For example, 1280x720 gives 1.778, a distance of 0
            // from 16:9, so the result is true; 640x480 gives 1.333, so it is false. A tie counts
            // as 4:3.
            float aspectRatioToCompare = GUICanvas.Instance.Area.X / GUICanvas.Instance.Area.Y;

            // see if it's closer to four:three.
            double fourThreeDiff = Math.Abs(_fourThree - aspectRatioToCompare);
            // if not, see if it's closer to sixteen:nine.
            double sixteenNineDiff = Math.Abs(_sixteenNine - aspectRatioToCompare);
            if (sixteenNineDiff < fourThreeDiff)
                return true;
            return false;
        }

        public static bool is1080()
        {
            // Only the width is checked: 1920 counts, 1280 does not.
            if (GUICanvas.Instance.Area.X > 1400) return true;
            return false;
        }
    }
}
