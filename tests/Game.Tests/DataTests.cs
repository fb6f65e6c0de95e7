/*
 * Checks the game's data files against what the code expects. It covers the level-select text's
 * numbering for the campaign and challenge lists, and checks that level and end-game dialog pages
 * name only known titles and faces. It also checks that every sound cue named by a dialog page or
 * by CodeCues plays in its group. The level-select singleton is switched between its lists and
 * killed at the end of its test, and the sound test starts the game first so the groups exist.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework.Audio;
using TalbeRix.Dialog;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        // Keys of Characters.CharacterFrameIndexes and Characters.imageDescriptToImageFrame (Lordato/Globals/Characters.cs)
        static readonly string[] Titles = { "Gertrude", "Cassandra", "John", "Steve", "Scientist", "CaptiveZero", "Captive Zero" };
        /// <summary>
        /// The pieces are joined with trailing spaces and split on single spaces, giving 32 face
        /// names; a missing space would fuse two names into one.
        /// </summary>
        static readonly string[] Faces = ("PelverenHappy PelverenNormal PelverenThought PelverenEnthus PelverenDrunk PelverenPain "
            + "CassDistracted CassNormal CassBubbly CassOooh CassPanick CassDissapoint JohnAmused JohnNormal JohnWarn JohnKickass "
            + "JohnTired SteveNormal SteveSuave SteveHellya SteveWary SteveDamnit ScientistEnthus ScientistNormal ScientistThought "
            + "ScientistFluster ScientistDefeat CaptvEnthus CaptvNormal CaptvThought CaptvFluster CaptvDefeat").Split(' ');

        [Fact]
        public void LevelSelectTextHoldsOneEntryPerLevelFromOne()
        {
            // getText counts from 1: 12 is the last campaign entry, 13 runs past the list, and 0
            // fails with the game's own "Bad index" exception rather than a range error.
            LevelSelectDeserealizer.Instance.doCampaign();
            Assert.Equal("12", LevelSelectDeserealizer.Instance.getText(12).Level);
            Assert.Throws<ArgumentOutOfRangeException>(() => LevelSelectDeserealizer.Instance.getText(13));
            Assert.Equal("Bad index", Assert.Throws<Exception>(() => LevelSelectDeserealizer.Instance.getText(0)).Message);

            LevelSelectDeserealizer.Instance.doChallenge();
            Assert.Equal("42", LevelSelectDeserealizer.Instance.getText(42).Level);
            Assert.NotEqual("", LevelSelectDeserealizer.Instance.getText(42).ChallangeFlavor);
            LevelSelectDeserealizer.Instance.Kill();
        }

        [Fact]
        public void LevelAndEndGameDialogsSpeakThroughKnownCharacters()
        {
            // Level 3's dialog is loaded by number and the end-game dialog by file name; both then
            // go through the same page checks.
            foreach (LevelDialog dialog in new[] { LevelDialog.LoadFromXml(3), LevelDialog.LoadFromXml("EndGameDialog") })
            {
                Assert.NotEmpty(dialog.Dialogs);
                foreach (Page page in dialog.Dialogs)
                {
                    Assert.Contains(page.Title, Titles);
                    Assert.Contains(page.Image, Faces);
                    Assert.NotEqual("", page.Text);
                    Assert.NotEqual("", page.Cue);
                }
            }
        }

        // Group, then the cues that the title menu (TitleButton), the start screen (StartScreenComponent) and the
        // abilities (the six *Active) play from it.
        static readonly string[] CodeCues = {
            "effects|MenuMove|Select|negativeBloop",
            "scientist|Scientist 18|Scientist 7|Scientist 8|Scientist 9|Scientist 10",
            "cass|Cass 8_1|Cass 9_1|Cass 10_1|Cass 11_1",
            "john|John 8|John 9|John 10|John 11",
            "steve|Steve 8|Steve 9|Steve 10|Steve 11|Steve_Setup_1_a|Steve_Setup_2_a|Steve_Setup_1_b|Steve_Setup_2_b"
                + "|Steve_Final_1_a|Steve_Final_2_a|Steve_Final_1_b|Steve_Final_2_b",
            "zero|Captive Zero 8|Captive Zero 9|Captive Zero 10|Captive Zero 11",
            "wisp|wisp5_1|wisp6_1|wisp7_1|wisp9_1|wisp12_1" };

        [Fact]
        public void SoundGroupsPlayTheDialogCuesAndThoseOfTheMenusAndAbilities()
        {
            TheGame.StartClean();   // the game's BeginRun registered the sound groups
            List<string[]> cues = new List<string[]>();
            List<LevelDialog> dialogs = new List<LevelDialog> { LevelDialog.LoadFromXml("EndGameDialog") };
            // Every page of the end-game dialog and of levels 1 to 12 adds one group and cue pair.
            for (int level = 1; level <= 12; level++) dialogs.Add(LevelDialog.LoadFromXml(level));
            foreach (LevelDialog dialog in dialogs)
                foreach (Page page in dialog.Dialogs) cues.Add(new[] { page.Group, page.Cue });
            foreach (string line in CodeCues)
            {
                string[] names = line.Split('|');
                // The first field is the group, so counting starts at 1: "john|John 8|John 9|John
                // 10|John 11" yields four pairs, each with group john.
                for (int i = 1; i < names.Length; i++) cues.Add(new[] { names[0], names[i] });
            }

            foreach (string[] c in cues)
            {
                Cue cue = SoundManager.Instance.PlaySound(c[0], c[1]);
                // The message names the failing group and cue, and each cue is stopped at once
                // after its check so no more than one plays at a time.
                Assert.True(cue.IsPlaying, c[0] + "/" + c[1]);
                cue.Stop(AudioStopOptions.Immediate);
            }
        }
    }
}
