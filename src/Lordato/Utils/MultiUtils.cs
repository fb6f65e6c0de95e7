/*
 * Runs a four-level multiplayer match. loadFirstMultiLevel builds the level order in
 * MultiGlobals.MultiLevels and starts an asynchronous scene load, and nextMultiAsync finishes each
 * load by unpausing and setting up the scene. When a level ends, DoWonMultiLevelDialog or
 * DoLostMultiLevelDialog folds the result into the stored per-level stats and calls
 * loadNextMultiLevel. That method advances MultiGlobals.MultiIndex and either loads the next level
 * or, past the last one, sends a taunt chosen from the two scores and marks play finished. Loading
 * state is shared through MultiGlobals flags and named EventRouter updates.
 */
using System;
using TalbeRix;
using TalbeRix.Utils;
using Lordato.Globals;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.GameUtil;
using Lordato.Storage;

namespace Lordato.Utils
{
    public class MultiUtils
    {
        #region Lordato 4.0 Actions
        /// <summary>
        /// Load the next multiplayer level, or send the final taunt when all levels are played
        /// </summary>
        public static void loadNextMultiLevel()
        {
            // The finish event is raised before the index moves, for every level including the
            // last.
            GarageGames.Torque.GameUtil.EventRouter.Instance.update("LevelFinished");
            MultiGlobals.MultiIndex++;
            // Indexes 0 to 3 address the four entries added by loadFirstMultiLevel, so once the
            // increment reaches 4 the match is over.
            if (MultiGlobals.MultiIndex <= 3)
            {
                MultiGlobals.wereLoadingLevel = true;
                GarageGames.Torque.GameUtil.EventRouter.Instance.update("WereLoadingLevel");
                
                    // The scene file name is built from the level identifier at the new index;
                    // nextMultiAsync runs when the load completes.
                    GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\MultiLvl" + MultiGlobals.MultiLevels[MultiGlobals.MultiIndex] + ".txscene",
                        new AsyncCallback(nextMultiAsync));
            }
            else
            {
                int ourScore = Lordato.ScoreComponent.Instance.Score;
                int theirScore = Lordato.MultiStuff.TheirStatComponent.Score.NumPoints;
                // Checks run from best to worst with integer division. With our 9 and their 4, 9 /
                // 2 = 4 is not greater than 4, so the result is Win rather than BigWin. Defeated
                // needs our score below half of theirs, and every other case, including any tie,
                // gives Lose.
                if (ourScore / 2 > theirScore)
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.BigWin);
                }
                else if (ourScore > theirScore)
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.Win);
                }
                else if (ourScore < theirScore / 2)
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.Defeated);
                }
                else
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.Lose);
                }
                // Set only here, after the final taunt has been queued.
                MultiGlobals.WeFinishedPlaying = true;
            }
        }

        /// <summary>
        /// Load the first multilevel
        /// </summary>
        public static void loadFirstMultiLevel()
        {
            // Resetting to 0 makes the first load use the first entry of the list built below.
            MultiGlobals.MultiIndex = 0;
            // The host lists the Our levels first and the joining side lists the Their levels
            // first, so the two lists are mirror orders of the same four identifiers.
            if (NetworkingGlobals.isHost)
            {
                MultiGlobals.MultiLevels.Clear();
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.OurLevel1);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.OurLevel2);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.TheirLevel1);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.TheirLevel2);
            }
            else
            {
                MultiGlobals.MultiLevels.Clear();
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.TheirLevel1);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.TheirLevel2);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.OurLevel1);
                MultiGlobals.MultiLevels.Add(MultiStuff.MultiLevelIdentifierComponent.OurLevel2);
            }
            // Set before the load starts and cleared again in nextMultiAsync.
            MultiGlobals.wereLoadingLevel = true;
            GarageGames.Torque.GameUtil.EventRouter.Instance.update("WereLoadingLevel");

            GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\MultiLvl" + MultiGlobals.MultiLevels[MultiGlobals.MultiIndex] + ".txscene",
                new AsyncCallback(nextMultiAsync));
        }

        /// <summary>
        /// Materialize the next multiplayer level
        /// </summary>
        /// <param name="result"></param>
        public static void nextMultiAsync(IAsyncResult result)
        {
            // Runs as the completion callback of aSyncLoad; clears the loading flag and unpauses
            // the process list so ticking resumes in the new level.
            MultiGlobals.wereLoadingLevel = false;
            //set pause stuff
            GarageGames.Torque.Sim.ProcessList.Instance.IsPaused = false;

            GarageGames.Torque.GameUtil.EventRouter.Instance.update("WeLoadedLevel");

            //set networkviews etc
            StartUtils.networkdView();
            StartUtils.initPhysicsProperties();
            StartUtils.setToSceneGraph();
        }

        #endregion

        /// <summary>
        /// Clears move managers and unloads all scenes before dropping the controller instance and
        /// showing the title screen.
        /// </summary>
        public static void quit()
        {
            GarageGames.Torque.Sim.ProcessList.Instance.clearMoveManagers();
            GarageGames.Torque.PlatformerDemo.Game.Instance.unloadAll();
            SaveTheCore.BasicController.Instance = null;
            StartUtils.startTitleScreen();
        }


        /// <summary>
        /// Record the stats of a lost multiplayer level and load the next one
        /// </summary>
        public static void DoLostMultiLevelDialog()
        {
            // The identifier at the current index minus one selects the stored stats, so
            // identifiers act as 1-based indexes into Stats.MultiLevels.
            StoredStats.Level ourstat = LordatoGlobals.Stats.MultiLevels[MultiGlobals.MultiLevels[MultiGlobals.MultiIndex] - 1];
            LordatoGlobals.WonLevel = LordatoGlobals.CurrentLevel;

            // The high score is replaced only when strictly beaten, and beating it also unlocks
            // the level.
            if (ourstat.HighScore < RequirementComponent.Instance.Score)
            {
                ourstat.HighScore = RequirementComponent.Instance.Score;
                ourstat.Unlocked = true;
            }
            // A taunt is sent only for indexes 0 to 2; after the last level, loadNextMultiLevel
            // sends the final taunt instead.
            if (MultiGlobals.MultiIndex <= 2)
            {
                if (GarageGames.Torque.Util.TorqueUtil.GetFastRandomInt(0, 2) == 1)
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.Panic);
                }
                else
                {
                    Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, Managers.TauntNetworking.TauntNetworking.Taunts.Disoriented);

                }
            }

            // Rebuilds the running total from the stored average. An average of 50 over 2 games
            // gives 100, adding a score of 80 gives 180, and dividing by 3 games stores 60;
            // integer division drops any remainder.
            int oldall = ourstat.AvgScore * ourstat.PointScoringGames;

            oldall += RequirementComponent.Instance.Score;

            ourstat.PointScoringGames++;
            ourstat.AvgScore = oldall / ourstat.PointScoringGames;
            ourstat.Losses++;
            if (ourstat.FastestTime < TimerMultiplierComponent.Instance.getTime())
            {
                ourstat.FastestTime = TimerMultiplierComponent.Instance.getTime();
            }
            if (ourstat.SlowestTime > TimerMultiplierComponent.Instance.getTime())
            {
                ourstat.SlowestTime = TimerMultiplierComponent.Instance.getTime();
            }
            // Stats are written before the next load starts, so they describe the level that just
            // ended.
            loadNextMultiLevel();
        }

        /// <summary>
        /// Record the stats of a won multiplayer level and load the next one
        /// </summary>
        public static void DoWonMultiLevelDialog()
        {
            if (MultiGlobals.MultiIndex <= 2)
            {
                // The cast requires the active requirement component to be a
                // MultiRequirmentComponent; any other type throws InvalidCastException.
                Managers.TauntNetworking.TauntNetworking.Instance.addTaunt(MainAvatar.Instance.MainAvatarName, ((MultiStuff.MultiRequirmentComponent)RequirementComponent.Instance).getTaunt());
            }
                
            StoredStats.Level ourstat =
                LordatoGlobals.Stats.MultiLevels[MultiGlobals.MultiLevels[MultiGlobals.MultiIndex] - 1];
            LordatoGlobals.WonLevel = LordatoGlobals.CurrentLevel;

            if (ourstat.HighScore < RequirementComponent.Instance.Score)
            {
                ourstat.HighScore = RequirementComponent.Instance.Score;
                ourstat.Unlocked = true;
            }

            // Same running-average update as in DoLostMultiLevelDialog; only the Wins counter
            // differs.
            int oldall = ourstat.AvgScore * ourstat.PointScoringGames;

            oldall += RequirementComponent.Instance.Score;

            ourstat.PointScoringGames++;
            ourstat.AvgScore = oldall / ourstat.PointScoringGames;
            ourstat.Wins++;
            if (ourstat.FastestTime < TimerMultiplierComponent.Instance.getTime())
            {
                ourstat.FastestTime = TimerMultiplierComponent.Instance.getTime();
            }
            if (ourstat.SlowestTime > TimerMultiplierComponent.Instance.getTime())
            {
                ourstat.SlowestTime = TimerMultiplierComponent.Instance.getTime();
            }

            loadNextMultiLevel();
        }

        /// <summary>
        /// Looks up the scene object named CampaignRoundDialog and returns its
        /// CampaignRoundDialogue component.
        /// </summary>
        private static CampaignRoundDialogue campaignDialog()
        {
            GarageGames.Torque.T2D.T2DSceneObject camp = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("CampaignRoundDialog") as GarageGames.Torque.T2D.T2DSceneObject;
            CampaignRoundDialogue crd = camp.Components.FindComponent<CampaignRoundDialogue>();
            return crd;
        }

        /// <summary>
        /// Raises TheirLoadingLevel or TheyLoadedLevel when the value changes, then stores it, and
        /// raises TheirLoadingLevel once more whenever the stored value is true, even if it was
        /// already true.
        /// </summary>
        public static void setTheirLoadingLevel(bool value)
        {
            if (MultiGlobals.theirLoadingLevel != value)
            {
                if (value == true)
                {
                    GarageGames.Torque.GameUtil.EventRouter.Instance.update("TheirLoadingLevel");
                }
                else
                {
                    GarageGames.Torque.GameUtil.EventRouter.Instance.update("TheyLoadedLevel");
                }
                
            }

            MultiGlobals.theirLoadingLevel = value;
            if (MultiGlobals.theirLoadingLevel)
            {
                GarageGames.Torque.GameUtil.EventRouter.Instance.update("TheirLoadingLevel");
            }
        }
        
    }
}
