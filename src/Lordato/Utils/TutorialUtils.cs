/*
 * Loads tutorial levels and shows the tutorial round dialog. The level helpers build the scene
 * path data\levels\TutLvl{n}.txscene from LordatoGlobals.CurrentLevel. They fire
 * LoadingGameCampaign, start an async load with the one-player start as its callback, and start
 * the music. They quit instead when past level 5 or when sign-in is not valid. The dialog helpers
 * configure the registered CampaignRoundDialog component and hand it control.
 */
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;

namespace Lordato.Utils
{
    public class TutorialUtils
    {
        static bool restartingLevel = false;

        public static bool loadNextTutorialLevel()
        {
            // The counter advances before the check and stays advanced when the game quits; for
            // example, CurrentLevel 5 becomes 6, and QuitUtils.quit runs instead of a load.
            Globals.LordatoGlobals.CurrentLevel++;

            if (Globals.LordatoGlobals.CurrentLevel <= 5 &&
                !Globals.LordatoGlobals.SignInNotValid)
            {
                EventRouter.Instance.update("LoadingGameCampaign");
                string gameLevel = "data\\levels\\TutLvl" +
                Globals.LordatoGlobals.CurrentLevel + ".txscene";
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad(gameLevel, TalbeRix.Utils.StartUtils.startGameOnePlayer);
                Music.MusicManager.Instance.PlayMusic(false);
                return true;
            }
            else
            {
                QuitUtils.quit();
                return false;
            }
        }

        public static void restartCurrentLevel()
        {
              
            // Same limit as loadNextTutorialLevel but without incrementing, so at level 3 it
            // reloads TutLvl3.txscene.
            if (Globals.LordatoGlobals.CurrentLevel <= 5 && !Globals.LordatoGlobals.SignInNotValid)
            {
                EventRouter.Instance.update("LoadingGameCampaign");
                string gameLevel = "data\\levels\\TutLvl" + Globals.LordatoGlobals.CurrentLevel + ".txscene";
                GarageGames.Torque.PlatformerDemo.Game.Instance.aSyncLoad(gameLevel, TalbeRix.Utils.StartUtils.startGameOnePlayer);
                
                Music.MusicManager.Instance.PlayMusic(false);
            }
            else
            {
                QuitUtils.quit();
            }
        }

        public static void DoLostTutorialLevelDialog()
        {
            CampaignRoundDialogue camDialog = campaignDialog();
            // The state is set before onPosses, and the controller is handed the dialog only after
            // it has been possessed.
            camDialog.CurrentState = CampaignRoundDialogue.dialogState.AtoRestart;

            camDialog.onPosses();
            SaveTheCore.BasicController.Instance.ControlledItem = camDialog;
        }

        public static void DoWonTutorialLevelDialog()
        {
            CampaignRoundDialogue camDialog = campaignDialog();
            camDialog.CurrentState = CampaignRoundDialogue.dialogState.AtoContinue;

            camDialog.onPosses();
            SaveTheCore.BasicController.Instance.ControlledItem = camDialog;
        }

        private static CampaignRoundDialogue campaignDialog()
        {
            T2DSceneObject campaignDialogRegisteredObject = TorqueObjectDatabase.Instance.FindObject("CampaignRoundDialog") as T2DSceneObject;

            // Setting inTutorial on every lookup marks the shared component for tutorial use on
            // both the lost and won paths.
            CampaignRoundDialogue camDialog = campaignDialogRegisteredObject.Components.FindComponent<CampaignRoundDialogue>();
            camDialog.inTutorial = true;

            return camDialog;
        }
    }
}
