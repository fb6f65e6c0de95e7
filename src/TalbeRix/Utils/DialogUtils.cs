/*
 * Shifts vectors into dialog screen coordinates and sets or reads sixteen numbered unlock flags
 * for a level's dialogs. Only level 1 is tied to stored data,
 * Globals.Globals.UnlockedDialogs.level1. For any other level, both methods work on a freshly
 * constructed SixteenDialogs. Indexes 0 to 15 select the field indexN; other indexes change
 * nothing and read as false.
 */
using Lordato.Globals;
using static TalbeRix.Dialog.UnlockedDialogs;
using TalbeRix.Globals;
using Microsoft.Xna.Framework;

namespace TalbeRix.Utils
{
    public class DialogUtils
    {
        /// <summary>
        /// Subtracts a fixed (64, 36), so (100, 100) becomes (36, 64).
        /// </summary>
        public static Vector2 toScreenCoordinates(Vector2 vec)
        {
            Vector2 off = new Vector2(64, 36);
            float x = vec.X - off.X;
            float y = vec.Y - off.Y;
            return new Vector2(x, y);
        }

        /// <summary>
        /// Takes the level from LordatoGlobals.CurrentLevel rather than a parameter, so it must be
        /// called while that level is current. For level 1 the flag is set on the object read from
        /// UnlockedDialogs.level1; for other levels it is set on the new local.
        /// </summary>
        public static void unlockDialog(int i)
        {
            SixteenDialogs currLevelData = new SixteenDialogs();
            int currLevel = LordatoGlobals.CurrentLevel;
            if (currLevel == 1)
                currLevelData = Globals.Globals.UnlockedDialogs.level1;

            switch (i)
            {
                case 0:
                    currLevelData.index0 = true;
                    break;
                case 1:
                    currLevelData.index1 = true;
                    break;
                case 2:
                    currLevelData.index2 = true;
                    break;
                case 3:
                    currLevelData.index3 = true;
                    break;
                case 4:
                    currLevelData.index4 = true;
                    break;
                case 5:
                    currLevelData.index5 = true;
                    break;
                case 6:
                    currLevelData.index6 = true;
                    break;
                case 7:
                    currLevelData.index7 = true;
                    break;
                case 8:
                    currLevelData.index8 = true;
                    break;
                case 9:
                    currLevelData.index9 = true;
                    break;
                case 10:
                    currLevelData.index10 = true;
                    break;
                case 11:
                    currLevelData.index11 = true;
                    break;
                case 12:
                    currLevelData.index12 = true;
                    break;
                case 13:
                    currLevelData.index13 = true;
                    break;
                case 14:
                    currLevelData.index14 = true;
                    break;
                case 15:
                    currLevelData.index15 = true;
                    break;

            }
        }

        /// <summary>
        /// Unlike unlockDialog, this takes the level as a parameter. For levels other than 1, the
        /// answer is whatever a new SixteenDialogs holds in that field.
        /// </summary>
        public static bool getUnlockedDialog(int level, int i)
        {
            SixteenDialogs currLevelData = new SixteenDialogs();
            if (level == 1)
                currLevelData = Globals.Globals.UnlockedDialogs.level1;

            switch (i)
            {
                case 0:
                    return (currLevelData.index0);
                case 1:
                    return (currLevelData.index1);
                case 2:
                    return (currLevelData.index2);
                case 3:
                    return (currLevelData.index3);
                case 4:
                    return (currLevelData.index4);
                case 5:
                    return (currLevelData.index5);
                case 6:
                    return (currLevelData.index6);
                case 7:
                    return (currLevelData.index7);
                case 8:
                    return (currLevelData.index8);
                case 9:
                    return (currLevelData.index9);
                case 10:
                    return (currLevelData.index10);
                case 11:
                    return (currLevelData.index11);
                case 12:
                    return (currLevelData.index12);
                case 13:
                    return (currLevelData.index13);
                case 14:
                    return (currLevelData.index14);
                case 15:
                    return (currLevelData.index15);

            }

            // Reached for any index outside 0 to 15.
            return false;
        }
    }
}
