/*
 * Defines titleFunctions, the set of actions that title and menu buttons can trigger, from Start
 * through Exit.
 */
namespace TalbeRix.Globals
{
    public class TitleConstants
    {
        public enum titleFunctions
        {
            Start,
            Resume,
            Options,
            Achivements,
            SpyLogs,
            Multiplayer,
            Rankings,
            Invite,
            Quickmatch,
            HostGame,
            FindGame,
            LevelSelect,
            Campaign,
            Network,
            Challenge,
            AgentStatus,
            Credits,
            Exit
        }

    }
}
