/*
 * Holds static, process-wide state for a versus match: event-name strings used as router keys,
 * plus flags and counters that track the local side ("We") and the remote side ("Their"). Each
 * field has its start value set once, in its declaration. Nothing in this class resets a field, so
 * any value written during a match stays until other code assigns it again.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;

namespace Lordato.Globals
{
    public class MultiGlobals
    { 
        /// <summary>
        /// Level numbers for versus play; the list starts empty.
        /// </summary>
        public static List<int> MultiLevels = new List<int>();

        #region Event Strings

        /// <summary>
        /// Each constant's value equals its name, so the event string and the identifier always
        /// match.
        /// </summary>
        public const string StartChooseAvatar = "StartChooseAvatar";
        public const string StartChooseAlly1 = "StartChooseAlly1";
        public const string StartChooseAlly2 = "StartChooseAlly2";
        public const string ConfirmSecondAlly = "ConfirmSecondAlly";
        public const string StartPickLevel = "StartPickLevel";
        public const string ChooseLevel = "ChooseLevel";
        public const string StartGameWait = "StartGameWait";
        public const string HostLevelsSet = "HostLevelsSet";
        public const string GameStarted = "GameStarted";
        public const string GameEndedWait = "GameEndedWait";
        public const string GameEnded = "GameEnded";
        public const string ChooseMultiLevel = "ChooseMultiLevel";
        public const string LevelFinished = "LevelFinished";
        public const string FinallyPickedCharacters = "FinallyPickedCharacters";

        /// <summary>
        /// These come in matched our/their pairs for the loading and loaded steps of each side.
        /// </summary>
        public const string TheirLoadingLevel = "TheirLoadingLevel";
        public const string WereLoadingLevel = "WereLoadingLevel";
        public const string TheyLoadedLevel = "TheyLoadedLevel";
        public const string WeLoadedLevel = "WeLoadedLevel";

        #endregion

        /// <summary>
        /// Starts as the text "Loading" before any state for the opponent has been stored.
        /// </summary>
        public static string TheirCurrentState = "Loading";

        public static int MultiIndex = 0;

        public static int TheirMultiIndex = 0;

        /// <summary>
        /// Defaults to 700 units of horizontal offset and no vertical offset.
        /// </summary>
        public static Vector2 theirCameraOffset = new Vector2(700, 0);

        public static bool wereLoadingOverlay = false;
        public static bool theirLoadingOverlay = false;

        public static bool TheyConfirmedLevelPicked = false;
        /// <summary>
        /// Each lock float starts at 0 and sits beside its matching confirmed flag, for the level
        /// pick and the character pick on both sides.
        /// </summary>
        public static float TheyCofirmLevelLock = 0f;

        public static bool WeConfirmedLevelPicked = false;
        public static float WeCofirmLevelLock = 0f;

        public static bool TheyConfirmedCharPicked = false;
        public static float TheyCofirmCharLock = 0f;

        public static bool WeConfirmedCharPicked = false;
        public static float WeCofirmCharLock = 0f;

        /// <summary>
        /// Both flags start true, so each side begins in the loading state.
        /// </summary>
        public static bool wereLoadingLevel = true;
        public static bool theirLoadingLevel = true;

        public static bool WeFinishedPlaying = false;
        public static bool TheyFinishedPlaying = false;

        /// <summary>
        /// The opponent's record and average score start at zero.
        /// </summary>
        public static int TheirMultiWins = 0;
        public static int TheirMultiLosses = 0;
        public static int TheirDNFs = 0;
        public static int TheirAvgScore = 0;

        public static bool sessionTerminated = false;

        public static bool youWon = false;
    }
}
