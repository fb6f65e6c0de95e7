/*
 * Holds dialog type name constants and the shared current level dialog options.
 */
using TalbeRix.Dialog;

namespace TalbeRix.Globals
{
    public class DialogGlobals
    {
        public const string cassette = "Cassette";
        public const string film = "Film";
        public const string tutorial = "Tutorial";
        public const string notes = "Notes";
        public static LevelDialog currentLevelOptions;
    }
}
