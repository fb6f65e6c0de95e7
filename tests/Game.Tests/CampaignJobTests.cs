using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Lordato;
using Lordato.Dialog;
using Lordato.Globals;
using Lordato.GUI;
using Lordato.Music;
using Lordato.Storage;
using Lordato.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SaveTheCore;
using TalbeRix.Dialog;
using TalbeRix.PauseGUI;
using TalbeRix.Utils;
using Xunit;
using CharacterNames = Lordato.Globals.Characters.CharacterNames;

namespace Game.Tests
{
    /// <summary>
    /// Issue 13, jobs 5 (a campaign level), 9 (quit prompt), 10 (pausing) and 12 (music and voice). The campaign
    /// overlay and the levels are built as their scenes would hold them, when the game loads those scenes; the
    /// player plays through the stand-in's gamepad bindings.
    /// </summary>
    public class CampaignJobTests
    {
        const string Overlay = @"data\levels\CampaignOverlay.txscene";
        static string Level(int n) { return @"data\levels\CampLvl" + n + ".txscene"; }

        static GamePadState _pad;

        /// <summary>What a campaign level's scene holds besides its pieces (a row on the ground, the first under the core).</summary>
        class LevelSpec
        {
            public int Pieces = 3;
            public Vector2 Core = new Vector2(0, 40);
            public RequirementComponent.AvatarSelectionType Pick = RequirementComponent.AvatarSelectionType.AvatarsAutoSet;
            public int Powers;
        }

        static void StartClean()
        {
            foreach (TorqueObject o in TorqueObjectDatabase.Instance.FindObjects<TorqueObject>())
                try { TorqueObjectDatabase.Instance.Unregister(o); } catch (Exception) { }
            TheGame.StartClean();
            StarterGame2D.Game.Instance.SceneLoader.Content.Clear();
            StarterGame2D.Game.Instance.SceneLoader.UnloadAllScenes();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            InputManager.Instance.Clear();
            PlayerManager.Instance.Clear();
            TalbeRix.Globals.Globals.currentScene = "";
            StarterGame2D.Game.Instance.Engine.GameTimeScale = 1f;
            LordatoGlobals.Stats = new StoredStats();
            StoredStats.firstTimeInit(LordatoGlobals.Stats);
            LordatoGlobals.PlayerId = 0;
            LordatoGlobals.SignInNotValid = false;
            LordatoGlobals.PlayingGame = false;
            LordatoGlobals.InTutorial = false;
            CampaignGlobals.inCampaign = false;
            QuitUtils.quiting = false;
            BasicController.Instance = null;
            ControllablePiece.firstLocatoin = null;
            ControllablePiece.Pieces.Clear();
            ActiveAbility.IsActive = false;
            RequirementComponent.Instance = null;
            CampaignDialogComponent.TopDialog = null;
            CampaignDialogComponent.LastDialog = null;
            ((List<T2DSceneObject>)typeof(CampaignDialogComponent).GetField("_dialogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(CampaignRoundDialogue).GetField("parityOfRestart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            MusicManager.Instance.PlayMusic(false);
            if (LoadingScreen.Instance.GUI == null) LoadingScreen.Instance.init();
            _pad = new GamePadState();
            XGamePadDevice.StateSource = i => i == 0 ? _pad : new GamePadState();
            // The campaign level select reads the level text and sets the number of levels (StartUtils.startLevelSelectScreen).
            LevelSelectDeserealizer.Instance.doCampaign();
            LordatoGlobals.CampaignStuff = true;
        }

        static void EndClean()
        {
            XGamePadDevice.StateSource = null;
            Guide.IsVisible = false;
            Guide.IsTrialMode = true;
            LordatoGlobals.PlayerId = -1;
            CampaignGlobals.inCampaign = false;
            MusicManager.Instance.PlayMusic(false);
        }

        // ---- what the scenes hold ----

        static T Add<T>(T obj, Vector2 position, Vector2 size, params TorqueComponent[] components) where T : T2DSceneObject
        {
            obj.Position = position;
            obj.Size = size;
            foreach (TorqueComponent c in components) obj.Components.AddComponent(c);
            Assert.True(TorqueObjectDatabase.Instance.Register(obj));
            return obj;
        }

        static T Template<T>(T obj, string name, params TorqueComponent[] components) where T : T2DSceneObject
        {
            obj.Name = name;
            obj.IsTemplate = true;
            return Add(obj, obj.Position, obj.Size, components);
        }

        /// <summary>Link points LinkPoint1..n down the object's left half, the last ones at its corners.</summary>
        static T2DLinkPointComponent Links(int n)
        {
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            for (int i = 1; i <= n; i++) links.AddLinkPoint("LinkPoint" + i, new Vector2(-0.2f, -0.8f + 0.4f * i), 0);
            return links;
        }

        static T2DSceneObject Text(Vector2 position, Vector2 size)
        {
            return Add(new T2DSceneObject(), position, size, new InSceneTextElement());
        }

        /// <summary>CampaignOverlay.txscene: the controller and the HUD, pick screens, prompts and dialog box
        /// templates at the GUI spot (LordatoGlobals.onScreenGUI), the order the notes give.</summary>
        static void BuildOverlay()
        {
            Vector2 gui = LordatoGlobals.onScreenGUI, off = LordatoGlobals.offScreen;
            Add(new T2DSceneObject(), Vector2.Zero, new Vector2(4, 4), new BasicController());
            MainAvatar avatar = new MainAvatar();
            Add(new T2DAnimatedSprite(), gui + new Vector2(-56, -28), new Vector2(12, 12), avatar);
            Add(new T2DAnimatedSprite(), gui + new Vector2(-44, -28), new Vector2(8, 8), new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.B });
            Add(new T2DAnimatedSprite(), gui + new Vector2(-36, -28), new Vector2(8, 8), new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.Y });
            foreach (string hint in new[] { "A169GUI", "B169GUI", "X169GUI", "Y169GUI" })
                Add(new T2DStaticSprite { Name = hint }, gui + new Vector2(50, -28), new Vector2(6, 6));
            Add(new T2DSceneObject(), gui, new Vector2(60, 30), new AvatarSelector
            {
                AvatarSelectorObj = Add(new T2DSceneObject(), off, new Vector2(12, 12)),
                AvatarSelectorMessage = Add(new T2DSceneObject(), off, new Vector2(40, 6)),
                ConfirmMessage = Add(new T2DSceneObject(), off, new Vector2(40, 6)),
            });
            Add(new T2DSceneObject(), off, new Vector2(60, 30), new AllySelector
            {
                FirstAllySelector = Add(new T2DSceneObject(), off, new Vector2(12, 12)),
                SecondAllySelector = Add(new T2DSceneObject(), off, new Vector2(12, 12)),
                FirstAllySelectorMessage = Add(new T2DSceneObject(), off, new Vector2(40, 6)),
                SecondAllySelectorMessage = Add(new T2DSceneObject(), off, new Vector2(40, 6)),
                ConfirmMessage = Add(new T2DSceneObject(), off, new Vector2(40, 6)),
            });
            Add(new T2DSceneObject(), gui + new Vector2(50, -32), new Vector2(20, 5), new ScoreComponent());
            Add(new T2DSceneObject(), gui + new Vector2(50, 32), new Vector2(10, 5), new TimerMultiplierComponent());
            Add(new T2DSceneObject(), gui + new Vector2(0, 30), new Vector2(60, 8), Links(2), new InGameReqDescriptions
            {
                Is169Obj = true,
                DialogSnippet1 = Text(gui + new Vector2(0, 28), new Vector2(60, 4)),
                DialogSnippet2 = Text(gui + new Vector2(0, 32), new Vector2(60, 4)),
            });
            Add(new T2DSceneObject(), off, new Vector2(40, 20), new QuitOrContinue());
            Add(new T2DAnimatedSprite { Name = "CampaignRoundDialog" }, off, new Vector2(40, 20), new CampaignRoundDialogue());
            Template(new T2DAnimatedSprite { Position = new Vector2(0, -770), Size = new Vector2(100, 20) }, "DialogBox169", Links(6),
                new CampaignDialogComponent
                {
                    DialogTitle169 = Template(new T2DSceneObject { Size = new Vector2(20, 3) }, "DialogTitle169", new InSceneTextElement()),
                    DialogSnippet169 = Template(new T2DSceneObject { Size = new Vector2(70, 3) }, "DialogSnippet169", new InSceneTextElement()),
                    DialogFaces169 = Template(new T2DAnimatedSprite { Size = new Vector2(16, 16) }, "DialogFaces169"),
                });
        }

        /// <summary>CampLvlN.txscene: the physics manager, explosion templates, ground, a row of pieces on it (the
        /// first possessed first and under the core), the core, the red wisp, the music style and, last, the rules.</summary>
        static void BuildLevel(LevelSpec spec)
        {
            Add(new T2DSceneObject { Name = "FSManager" }, Vector2.Zero, Vector2.One, new FSPhysicsManagerComponent { Gravity = new Vector2(0, 24) });
            Template(new T2DAnimatedSprite(), "SmallExplosionTemplate", new LifetimeComponent { LifeTime = 0.2f });
            Template(new T2DAnimatedSprite { AnimationData = new T2DAnimationData { FrameCount = 4, AnimationDuration = 0.4f, AnimationCycle = false } }, "BigExplosionTemplate");
            Template(new T2DAnimatedSprite(), "WinExplosion", new LifetimeComponent { LifeTime = 0.2f });
            Template(new T2DSceneObject(), "CassActiveTemplate", new CassActive { BalloonTemplate = Template(new T2DSceneObject(), "BalloonTemplate") });
            Add(new T2DSceneObject(), new Vector2(0, 100), new Vector2(400, 20), new FSGeomComponent());
            for (int i = 0; i < spec.Pieces; i++)
                Add(new T2DAnimatedSprite(), new Vector2(60 * i, 80), new Vector2(30, 20),
                    new FSBodyComponent(), new FSGeomComponent(), new ControllablePiece { FirstPiece = i == 0 });
            Add(new T2DAnimatedSprite(), spec.Core, new Vector2(20, 20), new FSBodyComponent(),
                new FSGeomComponent { OnCollision = CorePieceComponent.OnCollisionDelegateWinZone }, new CorePieceComponent());
            Add(new T2DSceneObject(), new Vector2(0, -60), new Vector2(6, 6), new Lordato.particles.RedWisp());
            Add(new T2DSceneObject(), Vector2.Zero, Vector2.One, new LevelStyleComponent { MusicStyle = LevelStyleComponent.MusicStyles.OtherMusic, GameType = LevelStyleComponent.GameTypes.Campaign });
            Add(new T2DSceneObject(), Vector2.Zero, Vector2.One, new RequirementComponent
            {
                GameTypeEnum = RequirementComponent.GameType.Campaign,
                LevelRequirements = RequirementComponent.Requirements.CharacterLimit,
                AvatarSelectionEnum = spec.Pick,
                RequiredAvatar = CharacterNames.Cassandra,
                RequiredBAlly = CharacterNames.John,
                RequiredYAlly = CharacterNames.Steve,
                NumPowersYouCanUse = spec.Powers,
            });
        }

        static void Scene(string path, Action build) { StarterGame2D.Game.Instance.SceneLoader.Content[path] = build; }

        // ---- playing ----

        static void Ticks(int n) { for (int i = 0; i < n; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds); }

        /// <summary>Runs the game's frames (the audio engine, then the process list at the frame's time) until the
        /// condition holds: voice lines and music take real time.</summary>
        static void TickUntil(Func<bool> done, float maxSeconds = 5f)
        {
            DateTime end = DateTime.Now.AddSeconds(maxSeconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                TheGame.Instance.Tick();
            }
        }

        /// <summary>Presses and releases a button once the controller's input cooldown is over.</summary>
        static void Press(Buttons button)
        {
            Ticks(15);
            _pad = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            Ticks(1);
            _pad = new GamePadState();
            Ticks(1);
        }

        static void Stick(Vector2 direction, int ticks)
        {
            _pad = new GamePadState(direction, Vector2.Zero, 0, 0, new Buttons[0]);
            Ticks(ticks);
            _pad = new GamePadState();
            Ticks(1);
        }

        static CampaignDialogManager Conversation { get { return TorqueObjectDatabase.Instance.FindObjects<CampaignDialogManager>().FirstOrDefault(); } }

        /// <summary>The texts shown on a dialog box: its title and lines, mounted on it.</summary>
        static List<string> TextsOn(T2DSceneObject box)
        {
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => o.MountedTo == box && o.Components.FindComponent<InSceneTextElement>() != null)
                .Select(o => o.Components.FindComponent<InSceneTextElement>().Text).ToList();
        }

        static string RequirementText()
        {
            string all = string.Join(" ", TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => o.MountedTo != null && o.MountedTo.Components.FindComponent<InGameReqDescriptions>() != null)
                .Select(o => o.Components.FindComponent<InSceneTextElement>().Text));
            return string.Join(" ", all.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>From the level select: the loading screen, then the level with its conversation playing.</summary>
        static void StartCampaignAt(int level)
        {
            StartUtils.startCampiagnAtLevel(level);
            Ticks(4);
            Assert.NotNull(Conversation);
        }

        static T2DSceneObject RoundDialog { get { return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("CampaignRoundDialog"); } }

        static List<T2DSceneObject> LivePieces()
        {
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => !o.IsTemplate && o.Components.FindComponent<ControllablePiece>() != null).ToList();
        }

        // ---- job 5: a campaign level ----

        [Fact]
        public void CampaignLevelTalksThenTheWispDestroysAPieceAndTheCoreWinsIntoTheNextLevel()
        {
            StartClean();
            Guide.IsTrialMode = false;
            try
            {
                LordatoGlobals.CampaignStuff = true;
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec()));
                Scene(Level(2), () => BuildLevel(new LevelSpec()));

                StartCampaignAt(1);
                Assert.Equal("Level 1 goal", RequirementText());
                Assert.True(ProcessList.Instance.IsPaused);
                Ticks(1);
                T2DSceneObject box = CampaignDialogComponent.TopDialog;
                Assert.NotNull(box);
                Assert.Contains("Gertrude", TextsOn(box));
                Assert.Contains("Level 1, line 1.", TextsOn(box));

                TickUntil(() => Conversation == null);
                Assert.False(box.IsRegistered);
                Assert.False(ProcessList.Instance.IsPaused);
                Ticks(30);   // the controller takes the first piece once its input cooldown is over
                ControllablePiece first = BasicController.Instance.ControlledItem as ControllablePiece;
                Assert.True(first != null, "" + BasicController.Instance.ControlledItem);
                Assert.Equal(0f, first.SceneObject.Position.X, 0);

                // Steer the wisp right until the next piece is the one controlled, and destroy it.
                Stick(new Vector2(1, 0), 10);
                ControllablePiece second = BasicController.Instance.ControlledItem as ControllablePiece;
                Assert.NotSame(first, second);
                Assert.True(ControllablePiece.RedWisp.Position.X > 20);
                Press(Buttons.A);
                Assert.False(second.SceneObject.IsRegistered);
                Assert.Equal(1, RequirementComponent.Instance.PiecesDestroyed);
                Assert.Equal(1, LordatoGlobals.Stats.BlocksDestroyed);
                Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);

                // The core lands on the first piece and rests; the win sequence blows up the two pieces left.
                TickUntil(() => RoundDialog.Position == LordatoGlobals.onScreenGUI, 10f);
                Assert.Empty(LivePieces());
                Assert.Equal(1000 + 100 + 200, ScoreComponent.Instance.Score);
                StoredStats.Level record = LordatoGlobals.Stats.CampLevels[0];
                Assert.Equal(1, record.Wins);
                Assert.Equal(1300, record.HighScore);
                Assert.InRange(record.FastestTime, 50f, 59f);
                Assert.Equal(1300f, LordatoGlobals.Stats.HighestScoringCampaign);
                Assert.False(LordatoGlobals.PlayingGame);

                Press(Buttons.A);
                Assert.Equal(2, LordatoGlobals.CurrentLevel);
                Assert.Equal("Level 2 goal", RequirementText());
                TickUntil(() => CampaignDialogComponent.TopDialog != null);
                Assert.Contains("Level 2, line 1.", TextsOn(CampaignDialogComponent.TopDialog));
                Assert.Equal(3, LivePieces().Count);
            }
            finally { EndClean(); }
        }
    }
}
