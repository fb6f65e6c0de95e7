/*
 * Detects the switch from trial to the full version. While inTrialMode is still true and
 * Guide.IsTrialMode reports false, it unloads everything, restarts at the title screen, clears the
 * flag and returns true. That can happen only once, and every other call returns false.
 */
using Microsoft.Xna.Framework.GamerServices;
using TalbeRix.Utils;
using GarageGames.Torque.PlatformerDemo;

namespace Lordato.Utils
{
    public class TrialUtils
    {
        public static bool inTrialMode = true;

        public static bool testAgainstTrialActivation()
        {
            if (!inTrialMode)
                return false;

            if (inTrialMode && !Guide.IsTrialMode)
            {
                GarageGames.Torque.PlatformerDemo.Game.Instance.unloadAll();
                StartUtils.startTitleScreen();
                inTrialMode = false;
                return true;
            }
            return false;
        }
    }
}
