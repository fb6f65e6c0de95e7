/*
 * Drives a challenge level and a tutorial level through their round ends and the round dialog's
 * buttons. It checks the stored challenge record, the info panel's texts, where the tutorial hint
 * sits and which scene files get loaded. Level setup, ticking and button presses go through an
 * AbilityJobTests instance and that type's static helpers. Each test sets the static globals it
 * needs before building its level, and the constructor and Dispose put the shared ones back, since
 * every test sees the same statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Lordato;
using Lordato.Globals;
using Lordato.GUI;
using Lordato.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SaveTheCore;
using Xunit;
using static Lordato.Globals.Characters;

namespace Game.Tests
{
    /// <summary>Jobs 7 and 8: a challenge level with its info panel, a tutorial level with its hints. The level is
    /// built as in AbilityJobTests, plus what these levels' scenes hold: the clock, the score, the round dialog.</summary>
    public class ChallengeTutorialJobTests : IDisposable
    {
        /// <summary>
        /// Level and Press are instance calls, so one instance lives for each test and is disposed
        /// with it; Make, Run and Requirement are called on the type.
        /// </summary>
        readonly AbilityJobTests _game = new AbilityJobTests();

        /// <summary>
        /// Clears both mode flags because a test run earlier may have left them set; the challenge
        /// test relies on InTutorial being false.
        /// </summary>
        public ChallengeTutorialJobTests()
        {
            CampaignGlobals.inCampaign = false;
            LordatoGlobals.InTutorial = false;
        }

        /// <summary>
        /// The challenge test leaves CurrentLevel at 3 and the tutorial test leaves InTutorial set,
        /// so both go back to fixed values here for the tests that follow.
        /// </summary>
        public void Dispose()
        {
            _game.Dispose();
            LordatoGlobals.InTutorial = false;
            LordatoGlobals.CurrentLevel = 1;
            LordatoGlobals.NumLevels = 15;
        }

        /// <summary>The clock, the score and the round dialog (found by name), then the level's other objects.</summary>
        static T2DSceneObject[] Hud(params T2DSceneObject[] more)
        {
            // The round dialog needs that name because the tutorial test looks it up in the object
            // database by name; the caller's objects come after the three fixed ones.
            return new[]
            {
                AbilityJobTests.Make(new T2DSceneObject(), 100, -370, 20, 6, new TimerMultiplierComponent()),
                AbilityJobTests.Make(new T2DSceneObject(), 60, -370, 20, 6, new ScoreComponent()),
                AbilityJobTests.Make(new T2DAnimatedSprite { Name = "CampaignRoundDialog" }, -600, 0, 40, 20, new CampaignRoundDialogue()),
            }.Concat(more).ToArray();
        }

        /// <summary>The texts that the element shows over the given seconds.</summary>
        static List<string> Texts(T2DSceneObject obj, float seconds)
        {
            List<string> shown = new List<string>();
            // Sampling after every 0.1 s tick still catches a text the panel shows for only part
            // of the window; 2 seconds give about 20 samples, the exact count depending on float
            // rounding of t.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                AbilityJobTests.Run(0.1f);
                shown.Add(Text(obj).Text);
            }
            return shown;
        }

        static InSceneTextElement Text(T2DSceneObject obj) { return obj.Components.FindComponent<InSceneTextElement>(); }

        [Fact]
        public void AChallengeRoundLostThenWonKeepsItsRecordsAndThePanelShowsThem()
        {
            LordatoGlobals.CampaignStuff = false;
            LordatoGlobals.CurrentLevel = 2;
            // Level 2's record sits at index 1 of ChallengeLevels; keeping the reference lets
            // later asserts read the same object the round ends update.
            StoredStats.Level record = LordatoGlobals.Stats.ChallengeLevels[1] = new StoredStats.Level { LevelTag = 2 };
            T2DSceneObject reqs = AbilityJobTests.Make(new T2DSceneObject(), 0, -340, 40, 6, new InSceneTextElement());
            T2DSceneObject past = AbilityJobTests.Make(new T2DSceneObject(), 0, -330, 40, 6, new InSceneTextElement());
            RequirementComponent level = AbilityJobTests.Requirement(CharacterNames.Steve, CharacterNames.John, CharacterNames.Cassandra);
            level.LevelRequirements = RequirementComponent.Requirements.MaxPoints;
            level.ValueToSatisfy = 1500;
            // The panel writes into the reqs and past text objects it is handed, with
            // TimeToShowAccomplishments at 1; Texts later samples past for 2 seconds.
            _game.Level(level, new[] { new Vector2(0, 80) }, Hud(reqs, past,
                AbilityJobTests.Make(new T2DSceneObject(), 0, -335, 40, 20, new ChallengeModeInfo { CurrentReqs = reqs, PastAccomplishments = past, TimeToShowAccomplishments = 1 })));
            Assert.Equal("Required Score: 1500", Text(reqs).Text);
            Assert.StartsWith("High Score: ", Text(past).Text);

            AbilityJobTests.Run(10);            // the clock counts down from 60 to 50
            level.determineWinLose();            // the win sequence ends with 1000 points: short of 1500
            Assert.Equal(1, record.Losses);
            // A loss is stamped with the clock's reading, 60 − 10 = 50, and as the only loss it is
            // both the fastest and the slowest.
            Assert.Equal(50, record.FastestLost, 0);
            Assert.Equal(50, record.SlowestLosss, 0);
            Assert.False(LordatoGlobals.PlayingGame);
            Assert.Contains("Attempts: 1", Texts(past, 2));

            _game.Press(Buttons.A);             // restart: the level reloads and the clock starts again
            Assert.Contains(@"data\levels\ChallLvl2.txscene", StarterGame2D.Game.Instance.SceneLoader.LoadedScenes);
            // The lost round left PlayingGame false, so the restarted round is marked as playing
            // before its 5 seconds run.
            LordatoGlobals.PlayingGame = true;
            AbilityJobTests.Run(5);
            level.Score = 2000;
            level.determineWinLose();
            Assert.Equal(1, record.Wins);
            Assert.Equal(2000, record.HighScore);
            // The win is stamped at 60 − 5 = 55 on the restarted clock, again both fastest and
            // slowest as the first win.
            Assert.Equal(55, record.FastestTime, 0);
            Assert.Equal(55, record.SlowestTime, 0);

            _game.Press(Buttons.A);             // continue to the next challenge level
            // Continuing adds one to CurrentLevel and loads that level's challenge scene, so
            // ChallLvl2 is followed by ChallLvl3.
            Assert.Equal(3, LordatoGlobals.CurrentLevel);
            Assert.Contains(@"data\levels\ChallLvl3.txscene", StarterGame2D.Game.Instance.SceneLoader.LoadedScenes);
        }

        [Fact]
        public void ATutorialLossShowsTheLevelsHintInsteadOfTheRoundDialogAndARestartPutsItAway()
        {
            LordatoGlobals.InTutorial = true;
            LordatoGlobals.CurrentLevel = 2;
            RequirementComponent level = AbilityJobTests.Requirement(CharacterNames.Cassandra, CharacterNames.John, CharacterNames.Steve);
            level.GameTypeEnum = RequirementComponent.GameType.Tutorial;
            level.LevelRequirements = RequirementComponent.Requirements.MaxPoints;
            level.ValueToSatisfy = 1500;
            T2DAnimatedSprite hint = (T2DAnimatedSprite)AbilityJobTests.Make(new T2DAnimatedSprite(), -600, 0, 60, 40, new ShowHint());
            _game.Level(level, new[] { new Vector2(0, 80) }, Hud(hint));
            AbilityJobTests.Run(1);
            Assert.Equal(2u, hint.CurrentFrame);   // tutorial level 2's hint

            // With no score added, the round ends lost against the 1500 goal: the hint takes the
            // screen at onScreenGUI moved by −400 in Y, while the round dialog stays at offScreen.
            level.determineWinLose();
            T2DSceneObject dialog = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("CampaignRoundDialog");
            Assert.True(hint.Visible);
            Assert.Equal(LordatoGlobals.onScreenGUI - new Vector2(0, 400), hint.Position);
            Assert.Equal(LordatoGlobals.offScreen, dialog.Position);

            _game.Press(Buttons.B);             // to the quit choice: the hint makes way
            Assert.False(hint.Visible);
            _game.Press(Buttons.B);             // back to restart: the hint again
            Assert.True(hint.Visible);
            _game.Press(Buttons.A);             // restart
            Assert.False(hint.Visible);
            // A restart parks the hint back at offScreen and reloads the same level's tutorial
            // scene, TutLvl2.
            Assert.Equal(LordatoGlobals.offScreen, hint.Position);
            Assert.Contains(@"data\levels\TutLvl2.txscene", StarterGame2D.Game.Instance.SceneLoader.LoadedScenes);
        }
    }
}
