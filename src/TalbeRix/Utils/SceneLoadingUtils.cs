/*
 * Static helpers for switching the running scene. loadAlienLevelNetworked unloads the current
 * level and then loads the networked level scene file; loadAlienLevel returns without doing
 * anything.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerDemo;

namespace TalbeRix.Utils
{
    public class SceneLoadingUtils
    {

        static int inc = 0;

        public static void loadAlienLevel()
        {
            return;

        }

        public static void loadAlienLevelNetworked()
        {
            Game.Instance.unload();
            Game.Instance.load(@"data\levels\levelDataNetworked.txscene");

            return;

        }




    }
}
