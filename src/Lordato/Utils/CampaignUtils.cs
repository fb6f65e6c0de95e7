/*
 * Moves the single-player campaign between levels and records per-level statistics at the end of a
 * round. loadNextCampaignLevel advances LordatoGlobals.CurrentLevel, then loads that level's
 * scene, runs the closing dialog, or quits. restartCurrentLevel reloads the current scene. The
 * lost and won handlers update the stored stats for the level, set CampaignStuff and hand control
 * to the CampaignRoundDialogue found in the scene. From level 12 on, the won handler goes straight
 * to the next level instead.
 */
using System;
using SaveTheCore;
using TalbeRix.Dialog;
using TalbeRix.Utils;
using TalbeRix.Globals;
using Microsoft.Xna.Framework.GamerServices;
using TalbeRix;
using StarterGame2D;
using Lordato.Globals;

namespace Lordato.Utils
{
    public class CampaignUtils
    {
        private static bool restartingLevel = false;
        public static bool loadNextCampaignLevel()
        {
            // The counter is advanced before any check, so it stays advanced even when the
            // campaign ends or the game quits.
            LordatoGlobals.CurrentLevel++;
            if (LordatoGlobals.CurrentLevel <= LordatoGlobals.NumLevels && !LordatoGlobals.SignInNotValid)
            {
                CampaignDialogManager newCampDialog = new CampaignDialogManager();
                GarageGames.Torque.Core.TorqueObjectDatabase.Instance.Register(newCampDialog);
                newCampDialog.init();
                // LoadingGame is announced before the asynchronous load starts; startGameOnePlayer
                // is handed to aSyncLoad along with the scene path.
                GarageGames.Torque.GameUtil.EventRouter.Instance.update(CampaignGlobals.LoadingGame);
                // Scene files are named by level number, e.g. level 4 loads
                // data\levels\CampLvl4.txscene.
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\CampLvl"+LordatoGlobals.CurrentLevel+".txscene", StartUtils.startGameOnePlayer);
                Dialog.InGameReqDescriptions.Instance.setDialog(LevelSelectDeserealizer.Instance.getText(LordatoGlobals.CurrentLevel).CampaignReqs2);
                return true;
            }
            else if (!Guide.IsTrialMode && !LordatoGlobals.SignInNotValid)
            {
                // Reached only past the last level, outside trial mode and with a valid sign-in:
                // the closing dialog runs instead of a level load.
                Music.MusicManager.Instance.PlayMusic(false);
                CampaignDialogManager newCampDialog = new CampaignDialogManager();
                GarageGames.Torque.Core.TorqueObjectDatabase.Instance.Register(newCampDialog);
                newCampDialog.doDialog(true);
                StartUtils.setToSceneGraph();
                return true;
            }
            else
            {
                // Trial mode past the last level, or an invalid sign-in, ends up here.
                QuitUtils.quit();
                return false;
            }
        }

        public static void restartCurrentLevel()
        {
            // Unlike loadNextCampaignLevel, the level counter is left unchanged, so the same scene
            // file is loaded again.
            if (LordatoGlobals.CurrentLevel <= LordatoGlobals.NumLevels)
            {
                GarageGames.Torque.GameUtil.EventRouter.Instance.update(CampaignGlobals.LoadingGame);
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\CampLvl" + LordatoGlobals.CurrentLevel + ".txscene", StartUtils.startGameOnePlayer);
                Music.MusicManager.Instance.PlayMusic(true);
            } 
        }


        public static void DoLostCampaignLevelDialog()
        {
            // Stats are indexed from zero while levels count from one: level 3 reads
            // CampLevels[2].
            Storage.StoredStats.Level theLevel = LordatoGlobals.Stats.CampLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)];

            theLevel.Losses++;

            if (theLevel.FastestLost < TimerMultiplierComponent.Instance.getTime())
            {
                theLevel.FastestLost = TimerMultiplierComponent.Instance.getTime();
            }

            if (theLevel.SlowestLosss > TimerMultiplierComponent.Instance.getTime())
            {
                theLevel.SlowestLosss = TimerMultiplierComponent.Instance.getTime();
            }

            // Only losing rounds scoring over 1000 enter the running average.
            if (RequirementComponent.Instance.Score > 1000)
            {
                // Running mean with integer division: an average of 500 over 2 games plus a new
                // 800 gives 1800 / 3 = 600, and remainders are dropped.
                int getPoints = theLevel.AvgScore * theLevel.PointScoringGames;
                getPoints += RequirementComponent.Instance.Score;
                theLevel.PointScoringGames++;

                theLevel.AvgScore = getPoints / theLevel.PointScoringGames;
            }
            if (LordatoGlobals.Stats.ShortestGame < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGame = TimerMultiplierComponent.Instance.getTime();
            }
            if (LordatoGlobals.Stats.ShortestGameLost < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGameLost = TimerMultiplierComponent.Instance.getTime();
            }

            LordatoGlobals.CampaignStuff = true;
            // Control passes to the round dialog in its restart state; onPosses runs before it
            // becomes the controlled item.
            CampaignRoundDialogue theDialog = campaignDialog();
            theDialog.CurrentState = CampaignRoundDialogue.dialogState.AtoRestart;
            theDialog.onPosses();
            BasicController.Instance.ControlledItem = theDialog;
        }

        
        public static void DoWonCampaignLevelDialog()
        {
            Storage.StoredStats.Level theLevel = LordatoGlobals.Stats.CampLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)];
            LordatoGlobals.WonLevel = LordatoGlobals.CurrentLevel;
            if (theLevel.HighScore < RequirementComponent.Instance.Score)
            {
                theLevel.HighScore = RequirementComponent.Instance.Score;
                // Unlocked is set only when this round beats the stored high score.
                theLevel.Unlocked = true;
            }
            int getPoints = theLevel.AvgScore * theLevel.PointScoringGames;
            getPoints += RequirementComponent.Instance.Score;
            theLevel.PointScoringGames++;

            theLevel.AvgScore = getPoints / theLevel.PointScoringGames;
            theLevel.Wins++;
            if (theLevel.FastestTime < TimerMultiplierComponent.Instance.getTime())
            {
                theLevel.FastestTime = TimerMultiplierComponent.Instance.getTime();
            }
            if (LordatoGlobals.Stats.ShortestGame < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGame = TimerMultiplierComponent.Instance.getTime();
            }
            if (LordatoGlobals.Stats.ShortestGameWon < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGameWon = TimerMultiplierComponent.Instance.getTime();
            }
            if (theLevel.SlowestTime > TimerMultiplierComponent.Instance.getTime())
            {
                theLevel.SlowestTime = TimerMultiplierComponent.Instance.getTime();
            }
            if (LordatoGlobals.Stats.LongestGameWon > TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.LongestGameWon = TimerMultiplierComponent.Instance.getTime();
            }
            if (LordatoGlobals.Stats.HighestScoringCampaign < ScoreComponent.Instance.Score)
            {
                LordatoGlobals.Stats.HighestScoringCampaign =  ScoreComponent.Instance.Score;
            }
            LordatoGlobals.CampaignStuff = true;
            // Levels below 12 show the continue dialog; from 12 on, the next level is loaded at
            // once without it.
            if (LordatoGlobals.CurrentLevel < 12)
            {
                CampaignRoundDialogue theDialog = campaignDialog();
                theDialog.CurrentState = CampaignRoundDialogue.dialogState.AtoContinue;
                theDialog.onPosses();
                BasicController.Instance.ControlledItem = theDialog;
            }
            else
            {
                loadNextCampaignLevel();
            }
            
        }

        static private CampaignRoundDialogue campaignDialog()
        {
            // Looks up the scene object named CampaignRoundDialog; if it is absent, the Components
            // access throws NullReferenceException.
            GarageGames.Torque.T2D.T2DSceneObject theDialogObject = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("CampaignRoundDialog") as GarageGames.Torque.T2D.T2DSceneObject;
            CampaignRoundDialogue theDialog = theDialogObject.Components.FindComponent<CampaignRoundDialogue>();
            return theDialog;
        }
	}
}
