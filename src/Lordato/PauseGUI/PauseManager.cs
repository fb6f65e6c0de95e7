/*
 * Pauses the Torque process list during campaign play whenever a conversation is open or a game is
 * loading, and unpauses it once neither is true. init subscribes four handlers to named campaign
 * events on the EventRouter. Each handler sets one of two flags and then calls checkPauseCampaign,
 * which recomputes the pause from both flags together.
 */
using System.Xml.Serialization;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using Lordato.PauseGUI;


namespace Lordato.PauseGUI
{
    public class PauseManager
    {
        private static PauseManager _instance;
        public static PauseManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PauseManager();
                return _instance;
            }
        }
        /// <summary>
        /// The two reasons are tracked in separate flags so that one ending does not unpause while
        /// the other still holds, e.g. a conversation finishing during a load.
        /// </summary>
        public bool converstionDialog = false;
        public bool gameLoading = false;
        /// <summary>
        /// The handlers only react to events after this registration has run.
        /// </summary>
        public void init()
        {
            EventRouter.Instance.add("LoadedGameCampaign", loadedGame);
            EventRouter.Instance.add("LoadingGameCampaign", loadingGame);
            EventRouter.Instance.add("StartingConversationCampaign", startingConversation);
            EventRouter.Instance.add("EndingConversationCampaign", finishedConversation);
        }
        /*
         * LOADING GAME
         */
        public void loadingGame()
        {
            gameLoading = true;
            checkPauseCampaign();
        }
        public void loadedGame()
        {
            gameLoading = false;
            checkPauseCampaign();
        }

        /*
         * DIALOG
         */
        public void startingConversation()
        {
            converstionDialog = true;
            checkPauseCampaign();
        }
        public void finishedConversation()
        {
            converstionDialog = false;
            checkPauseCampaign();
        }
        /*
         * PAUSING STUFF
         */
        private void checkPauseCampaign()
        {
            // Outside a campaign the method returns at once, leaving IsPaused at whatever value it
            // already had.
            if (!Lordato.Globals.CampaignGlobals.inCampaign)
            {
                return;
            }
            // The pause is rebuilt from both flags on every call rather than toggled, so the order
            // in which the events arrive does not matter.
            if (converstionDialog || gameLoading)
            {
                GarageGames.Torque.Sim.ProcessList.Instance.IsPaused = true;
            }
            else
            {
                GarageGames.Torque.Sim.ProcessList.Instance.IsPaused = false;
            }
        }

        public void kill()
        {
        }
    }
}
