using TalbeRix.Utils;

namespace Lordato.Globals
{
	/// <summary>
	/// CampaignGlobals holds the event name constants and state
	/// used by the campaign.
	/// </summary>
    public class CampaignGlobals
    {
        public const string LoadingGame = "LoadingGameCampaign";
        public const string LoadedGame = "LoadedGameCampaign";
        public const string StartingConversation = "StartingConversationCampaign";
        public const string EndingConversastion = "EndingConversationCampaign";

        public static bool inCampaign = false;
	}
}
