/*
 * Tears down a running game and returns to a menu screen. quit raises the QuitingGame event and
 * holds the public quiting flag true while it clears move managers, unloads the game and marks
 * every registered scene object for deletion. It also drops the controller and menus, opens the
 * start or title screen depending on sign-in state, and calls PlayMusic(false).
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using StarterGame2D;
using GarageGames.Torque.T2D;
using Lordato.GUI;
using TalbeRix.Dialog;
using SaveTheCore;
using Microsoft.Xna.Framework;
using Lordato.Globals;
using TalbeRix.Menu;
using TalbeRix.Utils;
using Lordato.Music;

namespace Lordato.Utils
{
    public class QuitUtils
    {
        public const string QuitingGame = "QuitingGame";

        /// <summary>
        /// Other code, such as the dialog checker thread, polls this flag to stop its work while a
        /// quit is in progress.
        /// </summary>
        public static bool quiting = false;
        public static void quit()
        {
            quiting = true;
            EventRouter.Instance.update(QuitingGame);

            GarageGames.Torque.Sim.ProcessList.Instance.clearMoveManagers();
            GarageGames.Torque.PlatformerDemo.Game.Instance.unloadAll();

            foreach (T2DSceneObject obj in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
            {
                if (obj.IsRegistered)
                    obj.MarkForDelete = true;
            }
            BasicController.Instance = null;
            
            MenuController.Instance.kill();
            if (LordatoGlobals.SignInNotValid)
            {
                StartUtils.startStartScreen();
            }
            else
            {
                StartUtils.startTitleScreen();
            }
            MusicManager.Instance.PlayMusic(false);

            quiting = false;
        }
    }
}
