using System;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.Core;
using TalbeRix.Utils;
using Lordato.Globals;
using SaveTheCore;

namespace Lordato.Utils
{
    public class ChallengeUtils
    {
        private static bool restartingLevel = false;
        
        public static bool loadNextChallengeLevel()
        {
            //Increment the level of campaign we are on
            LordatoGlobals.CurrentLevel++;
            //Check and see if the next level exists, otherwise throw to the credits
            if (
                 LordatoGlobals.CurrentLevel <= LordatoGlobals.NumLevels &&
                 !LordatoGlobals.SignInNotValid
               )
            {
                EventRouter.Instance.update("LoadingGameCampaign");
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\ChallLvl" + LordatoGlobals.CurrentLevel + ".txscene", StartUtils.startGameOnePlayer);
                //Return that we did something
                return true;
            }
            else
            {
                TalbeRix.Utils.LevelLoader.Instance.loadLevel(StartUtils.startCreditsScreen);
                //Return that we did not do anything
                return false;
            }
        }

        public static void restartCurrentLevel()
        {
            //THIS SHOULD BE EXACTLY THE SAME CODE AS in createctfmenu, minus the difficulty changer, and gt aquirer
            if (
                 LordatoGlobals.CurrentLevel <= LordatoGlobals.NumLevels &&
                 !LordatoGlobals.SignInNotValid
               )
            {
                EventRouter.Instance.update("LoadingGameCampaign");
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad("data\\levels\\ChallLvl" + LordatoGlobals.CurrentLevel + ".txscene", StartUtils.startGameOnePlayer);
                Music.MusicManager.Instance.PlayMusic(true);
                return;
            }

            QuitUtils.quit();
        }

        //This gets called when we lose a challenge level
        public static void DoLostChallengeLevelDialog()
        {
            Storage.StoredStats.Level levelStats = LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)];

            //Another loss for this challenge level
            levelStats.Losses++;
            //If this was the highest scoring game then update the high score
            if (levelStats.HighScore < RequirementComponent.Instance.Score)
            {
                levelStats.HighScore = RequirementComponent.Instance.Score;
            }
            //Update the level stats with a possibly new lowest and highest time
            if (levelStats.FastestLost < TimerMultiplierComponent.Instance.getTime())
            {
                levelStats.FastestLost = TimerMultiplierComponent.Instance.getTime();
            }
            if (levelStats.SlowestLosss > TimerMultiplierComponent.Instance.getTime())
            {
                levelStats.SlowestLosss = TimerMultiplierComponent.Instance.getTime();
            }

            //If this game was longer than the longest game then update
            if (LordatoGlobals.Stats.ShortestGame < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGame = TimerMultiplierComponent.Instance.getTime();
            }

            //If this was the longest game lost then update the stat
            if (LordatoGlobals.Stats.ShortestGameLost < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGameLost = TimerMultiplierComponent.Instance.getTime();
            }
            //Update the AVG score
            int totalScore;
            if (RequirementComponent.Instance.Score > 1000)
            {
                totalScore = levelStats.AvgScore * levelStats.PointScoringGames;
                totalScore += RequirementComponent.Instance.Score;
                levelStats.PointScoringGames++;
                levelStats.AvgScore = totalScore / levelStats.PointScoringGames;
            }

            //Do Genneric dialog box
            //Get the dialog object
            CampaignRoundDialogue d = campaignDialog();

            //Tell it to show the lost game dialog
            d.CurrentState = CampaignRoundDialogue.dialogState.AtoRestart;
            d.onPosses();

            //Now take control of the device
            BasicController.Instance.ControlledItem = d;
        }

        //This gets called when we win a challenge level
        public static void DoWonChallengeLevelDialog()
        {
            Storage.StoredStats.Level levelStats = LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)];

            //Update where we are so we continue on the campaign level properly
            LordatoGlobals.WonLevel = LordatoGlobals.CurrentLevel;

            if (levelStats.HighScore < RequirementComponent.Instance.Score)
            {
                levelStats.HighScore = RequirementComponent.Instance.Score;
                levelStats.Unlocked = true;   
            }
            //Update the avg score
            int totalScore = levelStats.AvgScore * levelStats.PointScoringGames;
            totalScore += RequirementComponent.Instance.Score;
            levelStats.PointScoringGames++;
            levelStats.AvgScore = totalScore / levelStats.PointScoringGames;

            //Another win for this level
            levelStats.Wins++;
            //Update the time if we have a new fastest or slowest time
            if (levelStats.FastestTime < TimerMultiplierComponent.Instance.getTime())
            {
                levelStats.FastestTime = TimerMultiplierComponent.Instance.getTime();
            }
            if (levelStats.SlowestTime > TimerMultiplierComponent.Instance.getTime())
            {
                levelStats.SlowestTime = TimerMultiplierComponent.Instance.getTime();
            }

            //If this game was longer than the longest game then update
            if (LordatoGlobals.Stats.ShortestGame < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGame = TimerMultiplierComponent.Instance.getTime();
            }

            //If this game was quicker than the shortest time then update the stat
            if (LordatoGlobals.Stats.ShortestGameWon < TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.ShortestGameWon = TimerMultiplierComponent.Instance.getTime();
            }
            //Check if they did faster on this time.
            if (LordatoGlobals.Stats.LongestGameWon > TimerMultiplierComponent.Instance.getTime())
            {
                LordatoGlobals.Stats.LongestGameWon = TimerMultiplierComponent.Instance.getTime();
            }

            if (LordatoGlobals.Stats.HighestScoringChallenge < ScoreComponent.Instance.Score)
            {
                LordatoGlobals.Stats.HighestScoringChallenge = ScoreComponent.Instance.Score;
            }

            //Do Genneric dialog box
            //Get the dialog object
            CampaignRoundDialogue d = campaignDialog();

            //Tell it to show the win game dialog
            d.CurrentState = CampaignRoundDialogue.dialogState.AtoContinue;
            d.onPosses();

            //Now take control of the device
            BasicController.Instance.ControlledItem = d;
        }

        //Gets the campaign Dialog box
        private static CampaignRoundDialogue campaignDialog()
        {
            //Get the dialog object
            T2DSceneObject dialogObject = TorqueObjectDatabase.Instance.FindObject("CampaignRoundDialog") as T2DSceneObject;
            CampaignRoundDialogue dialog = dialogObject.Components.FindComponent<CampaignRoundDialogue>();
            return dialog;
        }
    }
}
