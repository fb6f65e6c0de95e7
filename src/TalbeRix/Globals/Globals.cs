/*
 * Static game-wide state shared across the game: whether the preloader has loaded, the names of
 * the current scene and overlay (both empty at start), the last level (starting at 1), unlocked
 * dialogs and a list of unlocked menu item flags.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using TalbeRix.Dialog;

namespace TalbeRix.Globals
{
    public class Globals
    {

        #region Variables

        public static bool preLoaderLoaded = false;
       
        public static string currentScene = "";
        public static string currentOverlay = "";
        public static int lastLevel = 1;

        public static UnlockedDialogs UnlockedDialogs = new UnlockedDialogs();

        // DotX Menu
        public static List<bool> UnlockedItems = new List<bool>();

        #endregion

        public Globals()
        {
            
        }
    }
}
