/*
 * Keeps the game's shared state in static fields that other code reads and writes directly. The
 * fields cover the signed-in player slot and whether that sign-in still holds, level and score
 * counters, play and tutorial flags, screen and world-limit vectors, the loaded stats, and
 * per-level unlock flags. CampaignStuff resets the level count by mode and trial state, and init
 * refills the unlock list.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Lordato.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Lordato.Globals
{
    public class LordatoGlobals
    {
        [TorqueXmlSchemaType]
        public enum AnimationTemplates
        {
            WinExplosion,
            BigExplosionTemplate,
            SmallExplosionTemplate
        }

        /// <summary>
        /// Stays -1 until set. Game's sign-out handler matches values 0 to 3 against controllers
        /// One to Four.
        /// </summary>
        public static int PlayerId = -1;
        public static bool SignInNotValid = false;
        public static int PowersRemaining = 2;
        public static int CurrentLevel = 1;
        public static int NumLevels = 15;
        public static int TotalScore = 0;
        public static int WonLevel = 0;
        public static bool PlayingGame = false;

        public static Vector2 onScreenGUI = new Vector2(0, -350);
        public static Vector2 offScreen = new Vector2(-600, 0);

        public static StoredStats Stats;

        public static List<bool> UnlockedLevels = new List<bool>();

        public const string RoundStarted = "RoundStarted";
        public const string PlayStarted = "PlayStarted";
        public const string SkipDialogs = "SkipDialogs";

        public static Vector2 PieceWorldLimitMax = new Vector2(400, 128);
        public static Vector2 PieceWorldLimitMin = new Vector2(-400, -280);

        public static bool InTutorial = false;

        /// <summary>
        /// Write-only. True gives 1 level in trial or 12 in the full game; false gives 4 or 42.
        /// Guide.IsTrialMode is read at the moment of the set, so a later change of trial state
        /// does not update NumLevels by itself.
        /// </summary>
        public static bool CampaignStuff { set {
            if (value)
            {
                if (Guide.IsTrialMode)
                    NumLevels = 1;
                else
                    NumLevels = 12;
            }
            else
            {

                if (Guide.IsTrialMode)
                    NumLevels = 4;
                else
                    NumLevels = 42;
            }
        }}

        public static void init()
        {
            // Clearing first means repeated calls always leave exactly 13 entries, all true.
            UnlockedLevels.Clear();
            for (int i = 0; i < 13; i++)
                UnlockedLevels.Add(true);
        }
    }
}
