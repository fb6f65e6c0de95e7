/*
 * Runs the screen or action chosen on the title menu. Each case calls one StartUtils entry point
 * or sets a game flag, and several enum values share a case.
 */
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerDemo;
using TalbeRix.Globals;
using StarterGame2D;

namespace TalbeRix.Utils
{
    class TitleUtils
    {
        public static void doTitleFuction(TitleConstants.titleFunctions functionName)
        {
            //Execute the function name
            switch (functionName)
            {
                // Start and Campaign both open the level select screen.
                case TitleConstants.titleFunctions.Start:
                case TitleConstants.titleFunctions.Campaign:
                    StartUtils.startLevelSelectScreen();
                    break;
                case TitleConstants.titleFunctions.Multiplayer:
                case TitleConstants.titleFunctions.Network:
                    // Multiplayer and Network unload the game instance before opening the
                    // multiplayer screen, passing false.
                    GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
                    StartUtils.startMultiScreen(false);
                    break;
                case TitleConstants.titleFunctions.SpyLogs:
                case TitleConstants.titleFunctions.AgentStatus:
                    StartUtils.setupSpyLog();
                    break;

                    

                case TitleConstants.titleFunctions.Quickmatch:

                    StartUtils.startQuickmatchScreen();
                    break;

                case TitleConstants.titleFunctions.Invite:
                    StartUtils.startInviteScreen();
                    break;

                case TitleConstants.titleFunctions.HostGame:
                    StartUtils.startHostmatchScreen();
                    break;

                case TitleConstants.titleFunctions.FindGame:
                    StartUtils.startFindmatchScreen();
                    break;

                case TitleConstants.titleFunctions.LevelSelect:
                    // LevelSelect starts the tutorial directly at level 0 rather than opening a
                    // selection screen.
                    StartUtils.startTutorialAtLevel(0);
                    break;

            case TitleConstants.titleFunctions.Challenge:
 
                    StartUtils.startChallengeLevelSelectScreen();
                    break;
            case TitleConstants.titleFunctions.Options:
                    StartUtils.startOptionsScreen();
                break;

            case TitleConstants.titleFunctions.Credits:
            // Credits first shows the load screen, then queues startCreditsScreen through
            // LevelLoader. LevelLoader calls it a few ticks later and kills the loading screen.
            StartUtils.startLoadScreen();
            LevelLoader.Instance.loadLevel(StartUtils.startCreditsScreen);
                
                break;

            case TitleConstants.titleFunctions.Exit:
                    // Exit only sets the global gameOver flag.
                    StarterGame2D.Game.gameOver = true;
                    break;
            // Resume, Achivements and Rankings do nothing, as does any value not listed in the
            // switch.
            case TitleConstants.titleFunctions.Resume:
            case TitleConstants.titleFunctions.Achivements:
            case TitleConstants.titleFunctions.Rankings:
                    break;
            }
        }
        
    }
}
