using System;
using TalbeRix.Dialog;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        // Keys of Characters.CharacterFrameIndexes and Characters.imageDescriptToImageFrame (Lordato/Globals/Characters.cs)
        static readonly string[] Titles = { "Gertrude", "Cassandra", "John", "Steve", "Scientist", "CaptiveZero", "Captive Zero" };
        static readonly string[] Faces = ("PelverenHappy PelverenNormal PelverenThought PelverenEnthus PelverenDrunk PelverenPain "
            + "CassDistracted CassNormal CassBubbly CassOooh CassPanick CassDissapoint JohnAmused JohnNormal JohnWarn JohnKickass "
            + "JohnTired SteveNormal SteveSuave SteveHellya SteveWary SteveDamnit ScientistEnthus ScientistNormal ScientistThought "
            + "ScientistFluster ScientistDefeat CaptvEnthus CaptvNormal CaptvThought CaptvFluster CaptvDefeat").Split(' ');

        [Fact]
        public void LevelSelectTextHoldsOneEntryPerLevelFromOne()
        {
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
    }
}
