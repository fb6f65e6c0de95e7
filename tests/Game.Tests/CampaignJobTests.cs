/*
 * These tests drive campaign play through the running game loop and check the results in the
 * game's globals, saved stats and registered objects. Each test first resets the process-wide
 * state with StartClean and registers scene builders in the scene loader's content, keyed by scene
 * path, so the game builds those objects when it loads that path. The test then plays with gamepad
 * presses and stick pushes and asserts what changed. Run advances game time only, while TickUntil
 * runs whole frames against a wall-clock deadline because voice lines and music need real time.
 * Each test cleans up with EndClean in a finally block, and the tests run one at a time because
 * parallelization is disabled for the whole assembly.
 */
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
        /// <summary>
        /// Key under which BuildOverlay is stored in the loader's content; it must match, character
        /// for character and backslashes included, the path the game asks the loader for.
        /// </summary>
        const string Overlay = @"data\levels\CampaignOverlay.txscene";
        /// <summary>
        /// For example, Level(3) gives data\levels\CampLvl3.txscene; the tests number levels from 1
        /// and go up to 12.
        /// </summary>
        static string Level(int n) { return @"data\levels\CampLvl" + n + ".txscene"; }

        /// <summary>What a campaign level's scene holds besides its pieces (a row on the ground, the first under the core).</summary>
        class LevelSpec
        {
            /// <summary>
            /// With the default of 3, BuildLevel puts pieces at x 0, 60 and 120, 60 apart.
            /// </summary>
            public int Pieces = 3;
            /// <summary>
            /// At (0, 40) the core sits above the first piece at (0, 80). With gravity pointing
            /// down (+y), it falls onto that piece and rests there, which wins the level.
            /// </summary>
            public Vector2 Core = new Vector2(0, 40);
            /// <summary>
            /// The default fixes the avatars. The loss test uses CanSelectAvatar, which brings up
            /// the avatar and ally pick screens after its restart.
            /// </summary>
            public RequirementComponent.AvatarSelectionType Pick = RequirementComponent.AvatarSelectionType.AvatarsAutoSet;
            /// <summary>
            /// Zero unless a test sets it; the music test sets 1 so that Cassandra's ability can be
            /// used once.
            /// </summary>
            public int Powers;
            public LevelStyleComponent.MusicStyles Music = LevelStyleComponent.MusicStyles.OtherMusic;
        }

        /// <summary>Unregisters what the last test left (its listeners and threads go with it) and unloads its scenes.</summary>
        static void UnregisterAll()
        {
            // The builders are dropped first, so a path left over from the last test cannot
            // rebuild that test's layout while scenes unload.
            StarterGame2D.Game.Instance.SceneLoader.Content.Clear();
            StarterGame2D.Game.Instance.SceneLoader.UnloadAllScenes();
            TheGame.UnregisterAll();
        }

        /// <summary>
        /// Order matters: everything is unregistered before the pad is installed and the statics
        /// are reset, so the next scene's components find nulled singletons and empty lists.
        /// </summary>
        static void StartClean()
        {
            // Only touches TheGame.Instance so the singleton exists before UnregisterAll and
            // StartWithPad use it; the string is thrown away.
            TheGame.Instance.ToString();
            UnregisterAll();
            TheGame.StartWithPad();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            // Cleared so that assertions on currentScene see only scenes loaded by the current
            // test.
            TalbeRix.Globals.Globals.currentScene = "";
            // The Guide test lets a watcher thread set the time scale to 0. If that value were
            // left over, the next test's frames would not advance game time.
            StarterGame2D.Game.Instance.Engine.GameTimeScale = 1f;
            // A fresh stats object, so records such as CampLevels[0].Wins start from zero in every
            // test.
            LordatoGlobals.Stats = new StoredStats();
            StoredStats.firstTimeInit(LordatoGlobals.Stats);
            LordatoGlobals.SignInNotValid = false;
            LordatoGlobals.PlayingGame = false;
            LordatoGlobals.InTutorial = false;
            CampaignGlobals.inCampaign = false;
            QuitUtils.quiting = false;
            // These statics hold one instance each. Nulling them lets the components of the next
            // scene take the slots, and a stale controller or rule object from the last test
            // cannot answer instead.
            BasicController.Instance = null;
            ControllablePiece.firstLocatoin = null;
            ControllablePiece.Pieces.Clear();
            ActiveAbility.IsActive = false;
            RequirementComponent.Instance = null;
            CampaignDialogComponent.TopDialog = null;
            CampaignDialogComponent.LastDialog = null;
            ((List<T2DSceneObject>)typeof(CampaignDialogComponent).GetField("_dialogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // This private static field of the round dialog lives across rounds. It is set back to
            // 0 so a restart in one test cannot change how the next test's round dialog acts.
            typeof(CampaignRoundDialogue).GetField("parityOfRestart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            MusicManager.Instance.PlayMusic(false);
            // The loading screen's GUI survives unregistering, so it is built only the first time
            // a test runs in the process.
            if (LoadingScreen.Instance.GUI == null) LoadingScreen.Instance.init();
            // The campaign level select reads the level text and sets the number of levels (StartUtils.startLevelSelectScreen).
            LevelSelectDeserealizer.Instance.doCampaign();
            LordatoGlobals.CampaignStuff = true;
        }

        /// <summary>
        /// Puts back what tests change outside the object database: the pad, the Guide and the
        /// music. IsTrialMode goes back to true, so any test that wants the full game must turn
        /// trial mode off after StartClean.
        /// </summary>
        static void EndClean()
        {
            UnregisterAll();
            TheGame.EndWithPad();
            Guide.IsVisible = false;
            Guide.IsTrialMode = true;
            CampaignGlobals.inCampaign = false;
            MusicManager.Instance.PlayMusic(false);
        }

        // ---- what the scenes hold ----

        static T Add<T>(T obj, Vector2 position, Vector2 size, params TorqueComponent[] components) where T : T2DSceneObject
        {
            // Position and size are set before registering so the object registers at its final
            // place.
            obj.Position = position;
            obj.Size = size;
            // Components are attached before Register, so they are in place when the object
            // registers.
            foreach (TorqueComponent c in components) obj.Components.AddComponent(c);
            // Register returns false when the object cannot be added, and the assertion stops the
            // build there instead of leaving a half-built scene.
            Assert.True(TorqueObjectDatabase.Instance.Register(obj));
            return obj;
        }

        /// <summary>
        /// Name and IsTemplate are set before Add, so the object registers as a named template. The
        /// scene code looks these objects up by name, and LivePieces leaves them out.
        /// </summary>
        static T Template<T>(T obj, string name, params TorqueComponent[] components) where T : T2DSceneObject
        {
            obj.Name = name;
            obj.IsTemplate = true;
            // A template keeps the position and size it was created with.
            return Add(obj, obj.Position, obj.Size, components);
        }

        /// <summary>Link points LinkPoint1..n, one under the other.</summary>
        static T2DLinkPointComponent Links(int n)
        {
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            // Link points run down in steps of 0.4 from y -0.4. For n = 2 they sit at y -0.4 and
            // 0, and for n = 6 at -0.4, 0, 0.4, 0.8, 1.2 and 1.6; the x offset is -0.2 and the
            // rotation is 0.
            for (int i = 1; i <= n; i++) links.AddLinkPoint("LinkPoint" + i, new Vector2(-0.2f, -0.8f + 0.4f * i), 0);
            return links;
        }

        static T2DSceneObject Text(Vector2 position, Vector2 size)
        {
            // RequirementText and TextsOn find such an object only while it is mounted on the
            // object whose text it shows.
            return Add(new T2DSceneObject(), position, size, new InSceneTextElement());
        }

        /// <summary>CampaignOverlay.txscene: the controller and the HUD, pick screens, prompts and dialog box
        /// templates at the GUI spot (LordatoGlobals.onScreenGUI), the order the notes give.</summary>
        static void BuildOverlay()
        {
            // Everything in the overlay is placed either around the GUI spot or at the off-screen
            // spot. Tests compare positions with these two values to tell whether a screen is
            // showing.
            Vector2 gui = LordatoGlobals.onScreenGUI, off = LordatoGlobals.offScreen;
            // The controller object is registered first, so BasicController.Instance exists before
            // any item registers that it can control.
            Add(new T2DSceneObject(), Vector2.Zero, new Vector2(4, 4), new BasicController());
            Add(new T2DAnimatedSprite(), gui + new Vector2(-56, -28), new Vector2(12, 12), new MainAvatar());
            // Two swappers, one bound to B and one to Y. The pick tests later read their
            // NextCharacter through CharSwapperB and CharSwapperY.
            Add(new T2DAnimatedSprite(), gui + new Vector2(-44, -28), new Vector2(8, 8), new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.B });
            Add(new T2DAnimatedSprite(), gui + new Vector2(-36, -28), new Vector2(8, 8), new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.Y });
            // Four button hints share one spot and differ only by name.
            foreach (string hint in new[] { "A169GUI", "B169GUI", "X169GUI", "Y169GUI" })
                Add(new T2DStaticSprite { Name = hint }, gui + new Vector2(50, -28), new Vector2(6, 6));
            // The nested Add calls run before the outer one, so the pick marker and messages are
            // registered before the selector that holds them. The avatar picker starts at the GUI
            // spot, and the ally picker starts off screen.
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
            // Two link points for the two text lines. With Dialog empty, the objective text comes
            // from the level's rules; the first test expects it to read "Level 1 goal".
            Add(new T2DSceneObject(), gui + new Vector2(0, 30), new Vector2(60, 8), Links(2), new InGameReqDescriptions
            {
                Is169Obj = true,
                Dialog = "",
                DialogSnippet1 = Text(gui + new Vector2(0, 28), new Vector2(60, 4)),
                DialogSnippet2 = Text(gui + new Vector2(0, 32), new Vector2(60, 4)),
            });
            Add(new T2DSceneObject(), off, new Vector2(40, 20), new QuitOrContinue());
            // The name is how RoundDialog finds this object. Its position shows whether the round
            // is decided, and its animation frame shows which choice it offers.
            Add(new T2DAnimatedSprite { Name = "CampaignRoundDialog" }, off, new Vector2(40, 20), new CampaignRoundDialogue());
            // Named templates for the conversation's dialog box: the box itself sits far above the
            // view at y -770 with six link points, and its title, line and face parts are
            // templates too.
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
            // Positive y is down. The ground at y 100 is 20 high, so its top is at 90. A piece 20
            // high centred at y 80 spans 70 to 90 and already rests on the ground.
            Add(new T2DSceneObject { Name = "FSManager" }, Vector2.Zero, Vector2.One, new FSPhysicsManagerComponent { Gravity = new Vector2(0, 24) });
            Template(new T2DAnimatedSprite(), "SmallExplosionTemplate", new LifetimeComponent { LifeTime = 0.2f });
            // This explosion has no lifetime component; its four frames play once over 0.4
            // seconds.
            Template(new T2DAnimatedSprite { AnimationData = new T2DAnimationData { FrameCount = 4, AnimationDuration = 0.4f, AnimationCycle = false } }, "BigExplosionTemplate");
            Template(new T2DAnimatedSprite(), "WinExplosion", new LifetimeComponent { LifeTime = 0.2f });
            // Template for Cassandra's ability. In the music test, pressing X hands the controller
            // to a CassActive.
            Template(new T2DSceneObject(), "CassActiveTemplate", new CassActive { BalloonTemplate = Template(new T2DSceneObject(), "BalloonTemplate") });
            // The ground is 400 wide and centred at x 0, so it covers x -200 to 200. A core placed
            // outside that range has nothing under it and falls out of the level.
            Add(new T2DSceneObject(), new Vector2(0, 100), new Vector2(400, 20), new FSGeomComponent());
            // Piece i goes to x 60·i, and only piece 0 is marked first. The explosion enums name
            // the templates registered above.
            for (int i = 0; i < spec.Pieces; i++)
                Add(new T2DAnimatedSprite(), new Vector2(60 * i, 80), new Vector2(30, 20),
                    new FSBodyComponent(), new FSGeomComponent(), new ControllablePiece
                    {
                        FirstPiece = i == 0, SmallExplosionEnum = LordatoGlobals.AnimationTemplates.SmallExplosionTemplate,
                        BigExplosionEnum = LordatoGlobals.AnimationTemplates.BigExplosionTemplate, WinExplosionEnum = LordatoGlobals.AnimationTemplates.WinExplosion,
                    });
            // The win-zone collision handler is what decides the round when the core touches
            // something. Resting on a piece wins, and falling out of the level loses, as the loss
            // test shows.
            Add(new T2DAnimatedSprite(), spec.Core, new Vector2(20, 20), new FSBodyComponent(),
                new FSGeomComponent { OnCollision = CorePieceComponent.OnCollisionDelegateWinZone },
                new CorePieceComponent { BigExplosionEnum = LordatoGlobals.AnimationTemplates.BigExplosionTemplate, WinExplosionEnum = LordatoGlobals.AnimationTemplates.WinExplosion });
            Add(new T2DSceneObject(), new Vector2(0, -60), new Vector2(6, 6), new Lordato.particles.RedWisp());
            // Decides which music the level plays after its conversation and marks the level as a
            // campaign one.
            Add(new T2DSceneObject(), Vector2.Zero, Vector2.One, new LevelStyleComponent { MusicStyle = spec.Music, GameType = LevelStyleComponent.GameTypes.Campaign });
            // Added last, after everything it refers to. The three required characters are what
            // the pick test expects to see after its restart: Cassandra as avatar, Steve starting
            // the B pick and John the Y pick.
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

        /// <summary>
        /// Storing a builder under a path that is already set replaces the earlier builder.
        /// </summary>
        static void Scene(string path, Action build) { StarterGame2D.Game.Instance.SceneLoader.Content[path] = build; }

        // ---- playing ----

        /// <summary>Ticks (game time only) until the condition holds.</summary>
        static void Run(Func<bool> done, int maxTicks = 1200)
        {
            // The condition is checked before each tick, so nothing is ticked if it already holds.
            // At 60 ticks per second, the default limit of 1200 ticks is 20 seconds of game time.
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < maxTicks, "not reached in " + maxTicks + " ticks");
                // Only the process list is ticked, so the audio engine and the Guide watcher do
                // not advance here.
                ProcessList.Instance.Tick(ProcessList.TickSeconds);
            }
        }

        /// <summary>Runs the game's frames (the audio engine, then the process list at the frame's time) until the
        /// condition holds: voice lines and music take real time.</summary>
        static void TickUntil(Func<bool> done, float maxSeconds = 5f)
        {
            // The deadline is wall-clock time, because cues play at real speed whatever the game
            // does.
            DateTime end = DateTime.Now.AddSeconds(maxSeconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // One whole frame, the same as the game loop runs.
                TheGame.Instance.Tick();
            }
        }

        /// <summary>Presses and releases a button once the controller's input cooldown is over.</summary>
        static void Press(Buttons button)
        {
            // 15 ticks, a quarter of a second at 60 ticks per second, lets the controller's input
            // cooldown run out before the tap, so the press is not swallowed.
            TheGame.Ticks(15);
            Pad.Tap(button, 1);
        }

        /// <summary>One step of a menu-like item: the stick pushed for one tick once the cooldown is over.</summary>
        static void Nudge(Vector2 direction)
        {
            TheGame.Ticks(15);
            // The stick is held for one tick at full strength, which moves a menu-like item one
            // step.
            Pad.Stick(direction, 1, 1);
        }

        /// <summary>
        /// Returns null when no conversation manager is registered. Tests wait for null to know the
        /// conversation has ended.
        /// </summary>
        static CampaignDialogManager Conversation { get { return TorqueObjectDatabase.Instance.FindObjects<CampaignDialogManager>().FirstOrDefault(); } }

        /// <summary>The texts shown on a dialog box: its title and lines, mounted on it.</summary>
        static List<string> TextsOn(T2DSceneObject box)
        {
            // Titles and lines are separate objects mounted on the box, so they are found by what
            // they are mounted to, not by searching inside the box.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => o.MountedTo == box && o.Components.FindComponent<InSceneTextElement>() != null)
                .Select(o => o.Components.FindComponent<InSceneTextElement>().Text).ToList();
        }

        static string RequirementText()
        {
            // Joins the text of every object mounted on any objective box.
            string all = string.Join(" ", TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => o.MountedTo != null && o.MountedTo.Components.FindComponent<InGameReqDescriptions>() != null)
                .Select(o => o.Components.FindComponent<InSceneTextElement>().Text));
            // Splitting on spaces and joining again squeezes runs of spaces and drops the ones at
            // the ends. For example, "Level 1 goal" plus an empty second line gives "Level 1 goal
            // " at first, and "Level 1 goal" after this step.
            return string.Join(" ", all.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>From the level select: the loading screen, then the level with its conversation playing.</summary>
        static void StartCampaignAt(int level)
        {
            StartUtils.startCampiagnAtLevel(level);
            // Four ticks are enough to get through the loading screen and load the level.
            TheGame.Ticks(4);
            // The level has to start with its conversation; the rest of the tests rely on that.
            Assert.NotNull(Conversation);
        }

        static T2DSceneObject RoundDialog { get { return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("CampaignRoundDialog"); } }

        static List<T2DSceneObject> LivePieces()
        {
            // Templates are left out, so the explosion and piece templates never count as pieces
            // on the board.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => !o.IsTemplate && o.Components.FindComponent<ControllablePiece>() != null).ToList();
        }

        // ---- job 5: a campaign level ----

        [Fact]
        public void CampaignLevelTalksThenTheWispDestroysAPieceAndTheCoreWinsIntoTheNextLevel()
        {
            StartClean();
            // Set before the try, so continuing after level 1 leads on to level 2 instead of the
            // trial's title screen.
            Guide.IsTrialMode = false;
            try
            {
                LordatoGlobals.CampaignStuff = true;
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec()));
                Scene(Level(2), () => BuildLevel(new LevelSpec()));

                StartCampaignAt(1);
                Assert.Equal("Level 1 goal", RequirementText());
                // The conversation holds the process list paused, so the level stands still until
                // it ends.
                Assert.True(ProcessList.Instance.IsPaused);
                TickUntil(() => CampaignDialogComponent.TopDialog != null);
                T2DSceneObject box = CampaignDialogComponent.TopDialog;
                Assert.Contains("Gertrude", TextsOn(box));
                Assert.Contains("Level 1, line 1.", TextsOn(box));

                TickUntil(() => Conversation == null);
                // Once the conversation has ended, its box is gone as well as the manager.
                Assert.False(box.IsRegistered);
                Assert.False(ProcessList.Instance.IsPaused);
                TheGame.Ticks(30);   // the controller takes the first piece once its input cooldown is over
                ControllablePiece first = BasicController.Instance.ControlledItem as ControllablePiece;
                Assert.True(first != null, "" + BasicController.Instance.ControlledItem);
                // The controller takes the piece marked first, the one at x 0.
                Assert.Equal(0f, first.SceneObject.Position.X, 0);

                // Steer the wisp right until the next piece is the one controlled, and destroy it.
                Pad.Stick(new Vector2(1, 0), 10, 1);
                ControllablePiece second = BasicController.Instance.ControlledItem as ControllablePiece;
                Assert.NotSame(first, second);
                Assert.True(ControllablePiece.RedWisp.Position.X > 20);
                // A destroys the controlled piece; both the level's count and the saved stats go
                // up by one.
                Press(Buttons.A);
                Assert.False(second.SceneObject.IsRegistered);
                Assert.Equal(1, RequirementComponent.Instance.PiecesDestroyed);
                Assert.Equal(1, LordatoGlobals.Stats.BlocksDestroyed);
                // With its piece gone, the controller moves on to one of the pieces that are left.
                Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);

                // The core lands on the first piece and rests; the win sequence blows up the two pieces left.
                Run(() => RoundDialog.Position == LordatoGlobals.onScreenGUI);
                Assert.Empty(LivePieces());
                // 1300 is the starting 1000 plus 100 and 200 for the two pieces the win sequence
                // blows up.
                Assert.Equal(1000 + 100 + 200, ScoreComponent.Instance.Score);
                StoredStats.Level record = LordatoGlobals.Stats.CampLevels[0];
                Assert.Equal(1, record.Wins);
                Assert.Equal(1300, record.HighScore);
                // Times are stored as seconds left on the 60-second clock, so 50 to 59 means the
                // level was won within 1 to 10 seconds of play.
                Assert.InRange(record.FastestTime, 50f, 59f);
                Assert.Equal(1300f, LordatoGlobals.Stats.HighestScoringCampaign);
                Assert.False(LordatoGlobals.PlayingGame);

                // With trial mode off, A on the win dialog loads level 2, which gets three fresh
                // pieces of its own.
                Press(Buttons.A);
                Assert.Equal(2, LordatoGlobals.CurrentLevel);
                Assert.Equal("Level 2 goal", RequirementText());
                TickUntil(() => CampaignDialogComponent.TopDialog != null);
                Assert.Contains("Level 2, line 1.", TextsOn(CampaignDialogComponent.TopDialog));
                Assert.Equal(3, LivePieces().Count);
            }
            finally { EndClean(); }
        }

        [Fact]
        public void LostCampaignLevelIsRecordedRestartsAndThenTheAvatarAndAlliesArePicked()
        {
            StartClean();
            try
            {
                // The overlay's avatar is set, as after an earlier level: a first level whose rules ask for the pick
                // finds no avatar when its physics are set (StartUtils.initPhysicsProperties).
                Scene(Overlay, () => { BuildOverlay(); MainAvatar.Instance.MainAvatarName = CharacterNames.Gertrude; });
                // At x 300 the core is past the ground's end at x 200, and at y -150 it starts
                // above the view, so it falls with nothing to stop it.
                LevelSpec spec = new LevelSpec { Core = new Vector2(300, -150), Pick = RequirementComponent.AvatarSelectionType.CanSelectAvatar };
                Scene(Level(1), () => BuildLevel(spec));
                StartCampaignAt(1);
                TickUntil(() => Conversation == null);

                // The core has nothing under it: it falls out of the level, explodes and the round is lost.
                Run(() => RoundDialog.Position == LordatoGlobals.onScreenGUI);
                // Frame 2 of the round dialog is the restart choice.
                Assert.Equal(2u, ((T2DAnimatedSprite)RoundDialog).CurrentFrame);   // restart
                StoredStats.Level record = LordatoGlobals.Stats.CampLevels[0];
                Assert.Equal(1, record.Losses);
                Assert.Equal(0, record.Wins);
                Assert.Equal(0, record.PointScoringGames);   // a loss at the starting 1000 points is no scoring game
                // 50 to 57 seconds left on the clock means the core took 3 to 10 seconds to fall
                // out.
                Assert.InRange(record.FastestLost, 50f, 57f);
                // After a single loss, the fastest and slowest loss times are that one round's
                // time, and it is also the shortest loss overall.
                Assert.Equal(record.FastestLost, record.SlowestLosss);
                Assert.Equal(record.FastestLost, LordatoGlobals.Stats.ShortestGameLost);

                List<T2DSceneObject> lost = LivePieces();
                // A restarts: the old pieces are unregistered and three new ones are built.
                // Because the rules allow a pick, the controller goes to the avatar picker, which
                // first shows the required Cassandra in place of the Gertrude set earlier.
                Press(Buttons.A);
                Assert.False(ProcessList.Instance.IsPaused);
                Assert.All(lost, p => Assert.False(p.IsRegistered));
                Assert.Equal(3, LivePieces().Count);
                Assert.IsType<AvatarSelector>(BasicController.Instance.ControlledItem);
                Assert.Equal(CharacterNames.Cassandra, MainAvatar.Instance.MainAvatarName);

                Nudge(new Vector2(0, -1));                  // down: the Scientist
                Press(Buttons.A);
                Press(Buttons.A);                           // avatar confirmed; the B ally starts at Steve
                Assert.IsType<AllySelector>(BasicController.Instance.ControlledItem);
                Assert.Equal(CharacterNames.Steve, CharacterSwapper.CharSwapperB.NextCharacter);
                Nudge(new Vector2(1, 0));                   // right, past the avatar: Captive Zero
                Press(Buttons.A);                           // the Y ally starts at John
                Press(Buttons.A);
                Press(Buttons.A);                           // allies confirmed: play goes on with the first piece
                // The last confirm moves both pickers off screen, and these ticks let the
                // controller hand play back to the first piece.
                TheGame.Ticks(15);

                Assert.Equal(CharacterNames.Scientist, MainAvatar.Instance.MainAvatarName);
                Assert.Equal(CharacterNames.CaptiveZero, CharacterSwapper.CharSwapperB.NextCharacter);
                Assert.Equal(CharacterNames.John, CharacterSwapper.CharSwapperY.NextCharacter);
                Assert.Equal(LordatoGlobals.offScreen, AllySelector.Instance.SceneObject.Position);
                Assert.Equal(LordatoGlobals.offScreen, AvatarSelector.Instance.SceneObject.Position);
                Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);
            }
            finally { EndClean(); }
        }

        [Fact]
        public void WinAndLossRecordsKeepTheFastestAndSlowestTimesAndAverageOnlyScoringRounds()
        {
            StartClean();
            try
            {
                // No scenes are loaded here. The overlay and a rule that wins above 1100 points
                // are built directly, so the rounds can be decided by calling determineWinLose.
                CampaignGlobals.inCampaign = true;
                BuildOverlay();
                Add(new T2DSceneObject(), Vector2.Zero, Vector2.One, new RequirementComponent
                {
                    GameTypeEnum = RequirementComponent.GameType.Campaign,
                    LevelRequirements = RequirementComponent.Requirements.MaxPoints,
                    ValueToSatisfy = 1100,
                    AvatarSelectionEnum = RequirementComponent.AvatarSelectionType.AvatarsAutoSet,
                    RequiredAvatar = CharacterNames.John, RequiredBAlly = CharacterNames.Steve, RequiredYAlly = CharacterNames.Gertrude,
                });
                // Rounds: seconds played and points, as each round ends (a win above 1100 points).
                foreach (int[] round in new[] { new[] { 10, 1500 }, new[] { 30, 1200 }, new[] { 5, 1050 }, new[] { 20, 1000 } })
                {
                    // The clock goes back to 60 seconds before each round, so each round's time is
                    // only its own ticks.
                    TimerMultiplierComponent.Instance.resetClock();
                    TheGame.Ticks(round[0] * 60);
                    // Both scores are set to the same value, so the rules and the score display
                    // agree when the round is decided.
                    RequirementComponent.Instance.Score = ScoreComponent.Instance.Score = round[1];
                    RequirementComponent.Instance.determineWinLose();
                    // Each decided round hands the controller to the round dialog.
                    Assert.Same(RoundDialog.Components.FindComponent<CampaignRoundDialogue>(), BasicController.Instance.ControlledItem);
                }

                StoredStats.Level record = LordatoGlobals.Stats.CampLevels[0];
                Assert.Equal(2, record.Wins);
                Assert.Equal(2, record.Losses);
                Assert.Equal(1500, record.HighScore);
                // The 1000-point round is not counted, because it ends at the starting score. The
                // average is therefore 3750 / 3 = 1250, taken over the other three rounds.
                Assert.Equal(3, record.PointScoringGames);
                Assert.Equal((1500 + 1200 + 1050) / 3, record.AvgScore);
                Assert.Equal(50f, record.FastestTime, 1);      // seconds left on the clock
                Assert.Equal(30f, record.SlowestTime, 1);
                Assert.Equal(55f, record.FastestLost, 1);
                Assert.Equal(40f, record.SlowestLosss, 1);
                // The shortest game is the 5-second loss, which left 55 seconds on the clock. The
                // longest win is the 30-second one, which left 30.
                Assert.Equal(55f, LordatoGlobals.Stats.ShortestGame, 1);
                Assert.Equal(50f, LordatoGlobals.Stats.ShortestGameWon, 1);
                Assert.Equal(55f, LordatoGlobals.Stats.ShortestGameLost, 1);
                Assert.Equal(30f, LordatoGlobals.Stats.LongestGameWon, 1);
                Assert.Equal(1500f, LordatoGlobals.Stats.HighestScoringCampaign);
            }
            finally { EndClean(); }
        }

        [Fact]
        public void WinSequencePastTheScoreTablesEndKeepsScoringItsTopStep()
        {
            StartClean();
            try
            {
                BuildOverlay();
                // A single explosion template is shared by every piece of the win sequence and
                // passed to each one directly.
                T2DSceneObject win = Template(new T2DAnimatedSprite(), "WinExplosion", new LifetimeComponent { LifeTime = 0.2f });
                for (int i = 0; i < 6; i++)   // 3X obstacles: table steps 3, 7, 11, 15, 19, then 23 and the piece's 24
                    Add(new T2DAnimatedSprite(), new Vector2(30 * i - 90, 80), new Vector2(20, 20),
                        new FSBodyComponent(), new ObsticlePieceComponent { ObsticleEnumType = ObsticlePieceComponent.ObsticleType.Multiply3X, WinExplosionTemplate = win });
                Add(new T2DAnimatedSprite(), new Vector2(0, 40), new Vector2(20, 20), new FSBodyComponent(), new ControllablePiece { WinExplosionTemplate = win });
                Add(new T2DSceneObject(), Vector2.Zero, Vector2.One, new RequirementComponent
                {
                    GameTypeEnum = RequirementComponent.GameType.Campaign, LevelRequirements = RequirementComponent.Requirements.CharacterLimit,
                    AvatarSelectionEnum = RequirementComponent.AvatarSelectionType.AvatarsAutoSet,
                    RequiredAvatar = CharacterNames.Cassandra, RequiredBAlly = CharacterNames.John, RequiredYAlly = CharacterNames.Steve,
                });

                // The win sequence is started directly, with no core and no level. Run gives it up
                // to 600 ticks, 10 seconds, to finish and unregister.
                new CampaignWinSequence().init();
                Run(() => TorqueObjectDatabase.Instance.FindObject("CampaignWinSequence") == null, 600);
                // 4,816,000: the starting 1000, then each step of the score table, and the table's
                // top step of 1,500,000 counted twice for the steps past its end.
                Assert.Equal(1000 + 15000 + 200000 + 600000 + 1000000 + 1500000 * 2, ScoreComponent.Instance.Score);
                Assert.Same(RoundDialog.Components.FindComponent<CampaignRoundDialogue>(), BasicController.Instance.ControlledItem);   // the round is decided
            }
            finally { EndClean(); }
        }

        [Fact]
        public void ObjectiveBoxClonedFromA169TemplateTakesThe169SlotAndStartsEmptyWithoutDialog()
        {
            StartClean();
            try
            {
                CampaignGlobals.inCampaign = true;
                // The template is never registered. Cloning it must still give an objective box
                // that takes the component's instance slot.
                T2DSceneObject template = new T2DSceneObject { IsTemplate = true };
                template.Components.AddComponent(new InGameReqDescriptions { Is169Obj = true, DialogSnippet1 = Text(new Vector2(0, 30), new Vector2(60, 4)) });
                // One link point for the one line the template holds.
                T2DSceneObject box = Add((T2DSceneObject)template.Clone(), new Vector2(0, 30), new Vector2(60, 8), Links(1));
                TheGame.Ticks(1);
                Assert.Same(box.Components.FindComponent<InGameReqDescriptions>(), InGameReqDescriptions.Instance);
                // With no Dialog set, the objective text stays empty after a tick.
                Assert.Equal("", RequirementText());
            }
            finally { EndClean(); }
        }

        [Fact]
        public void LastLevelQuitsToTheTitleInTrialAndEndsWithTheEndingConversationAndCredits()
        {
            StartClean();
            try
            {
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec()));
                Scene(Level(12), () => BuildLevel(new LevelSpec()));

                // Trial: one campaign level; continuing after it quits to the title.
                StartCampaignAt(1);
                TickUntil(() => Conversation == null);
                // Continuing after the level's round dialog, with trial mode on since EndClean,
                // quits to the trial title and drops the controller.
                Run(() => RoundDialog.Position == LordatoGlobals.onScreenGUI);
                Press(Buttons.A);
                Assert.Equal(@"data\levels\titleMenuTrial.txscene", TalbeRix.Globals.Globals.currentScene);
                Assert.Null(BasicController.Instance);

                // The full game: winning level 12 plays the ending conversation, then the credits.
                StartClean();
                Guide.IsTrialMode = false;
                LordatoGlobals.CampaignStuff = true;
                Scene(Overlay, BuildOverlay);
                Scene(Level(12), () => BuildLevel(new LevelSpec()));
                StartCampaignAt(12);
                TickUntil(() => Conversation == null);
                // Winning level 12 starts another conversation, the ending one, instead of moving
                // the round dialog on screen.
                Run(() => Conversation != null);
                Assert.Equal(1, LordatoGlobals.Stats.CampLevels[11].Wins);
                Assert.NotEqual(LordatoGlobals.onScreenGUI, RoundDialog.Position);
                TickUntil(() => CampaignDialogComponent.TopDialog != null);
                Assert.Contains("End of the campaign, line 1.", TextsOn(CampaignDialogComponent.TopDialog));
                TickUntil(() => Conversation == null);
                // Four ticks for the loading screen to bring up the credits scene.
                TheGame.Ticks(4);
                Assert.Equal(@"data\levels\credits.txscene", TalbeRix.Globals.Globals.currentScene);
            }
            finally { EndClean(); }
        }

        // ---- job 9: quit prompt ----

        [Fact]
        public void BackOpensTheQuitPromptAResumesAndStartQuitsToTheTitle()
        {
            StartClean();
            try
            {
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec()));
                StartCampaignAt(1);
                TickUntil(() => Conversation == null);
                // 30 ticks let the controller pick up the first piece, as in the first test.
                TheGame.Ticks(30);
                ControllablePiece piece = (ControllablePiece)BasicController.Instance.ControlledItem;
                T2DSceneObject prompt = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("QuitOrContinue");

                Press(Buttons.Back);
                Assert.Equal(LordatoGlobals.onScreenGUI, prompt.Position);
                Assert.True(ProcessList.Instance.IsPaused);
                Assert.False(LordatoGlobals.PlayingGame);
                float time = TimerMultiplierComponent.Instance.getTime();
                TheGame.Ticks(30);
                // While the prompt is open, game ticks do not move the clock.
                Assert.Equal(time, TimerMultiplierComponent.Instance.getTime());

                Press(Buttons.A);
                Assert.Equal(LordatoGlobals.offScreen, prompt.Position);
                Assert.False(ProcessList.Instance.IsPaused);
                Assert.True(LordatoGlobals.PlayingGame);
                // Resuming hands control back to the same piece, not a new one.
                Assert.Same(piece, BasicController.Instance.ControlledItem);

                Press(Buttons.Back);
                // Start on the prompt quits. Because trial mode is on, it goes to the trial title,
                // and the title menu takes over the GUI.
                Press(Buttons.Start);
                Assert.Null(BasicController.Instance);
                Assert.Equal(@"data\levels\titleMenuTrial.txscene", TalbeRix.Globals.Globals.currentScene);
                Assert.Same(MenuView.Instance, GUICanvas.Instance.ContentControl);
                // The scene is unloaded on the next tick, so the prompt and the piece are still
                // registered until then.
                TheGame.Ticks(1);
                Assert.False(prompt.IsRegistered);
                Assert.False(piece.SceneObject.IsRegistered);
            }
            finally { EndClean(); }
        }

        // ---- job 10: pausing ----

        [Fact]
        public void ConversationPausesTheLevelAndTheGuideStopsTheGameClock()
        {
            StartClean();
            try
            {
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec()));
                StartCampaignAt(1);
                T2DSceneObject core = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Single(o => o.Components.FindComponent<CorePieceComponent>() != null);
                Vector2 corePosition = core.Position;
                TickUntil(() =>
                {
                    // Every frame of the conversation checks the level is frozen: the process list
                    // is paused, the clock stays at 60 and the core has not moved.
                    if (Conversation == null) return true;
                    Assert.True(ProcessList.Instance.IsPaused);
                    Assert.Equal(60f, TimerMultiplierComponent.Instance.getTime());
                    Assert.Equal(corePosition, core.Position);
                    return false;
                });
                Assert.False(ProcessList.Instance.IsPaused);
                TheGame.Ticks(30);
                // 30 ticks at 60 per second is half a second, so 60 becomes 59.5. The core has
                // also fallen, since y grows downward.
                Assert.Equal(59.5f, TimerMultiplierComponent.Instance.getTime(), 2);
                Assert.True(core.Position.Y > corePosition.Y);

                // The Guide: its watcher thread stops the game's time and starts it again when it closes.
                Guide.IsVisible = true;
                // The watcher runs on its own thread, so the test waits up to a second for it to
                // react to the Guide opening.
                SpinWait.SpinUntil(() => StarterGame2D.Game.Instance.Engine.GameTimeScale == 0f, 1000);
                Assert.Equal(0f, StarterGame2D.Game.Instance.Engine.GameTimeScale);
                long ticks = ProcessList.Instance.TickCount;
                // At a time scale of 0, whole frames run but the process list does not tick.
                for (int i = 0; i < 5; i++) TheGame.Instance.Tick();
                Assert.Equal(ticks, ProcessList.Instance.TickCount);
                Guide.IsVisible = false;
                SpinWait.SpinUntil(() => StarterGame2D.Game.Instance.Engine.GameTimeScale == 1f, 1000);
                Assert.Equal(1f, StarterGame2D.Game.Instance.Engine.GameTimeScale);
                for (int i = 0; i < 5; i++) TheGame.Instance.Tick();
                Assert.True(ProcessList.Instance.TickCount > ticks);
            }
            finally { EndClean(); }
        }

        // ---- job 12: music and voice ----

        static Cue MusicCue()
        {
            // The player is a private field of MusicManager. Its cue and its on flag are read
            // through reflection, so the tests can see what is playing without changing the
            // player.
            object player = typeof(MusicManager).GetField("_musicPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MusicManager.Instance);
            return (Cue)player.GetType().GetField("CurrentPlaying").GetValue(player);
        }

        static bool MusicOn()
        {
            object player = typeof(MusicManager).GetField("_musicPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MusicManager.Instance);
            return (bool)player.GetType().GetField("ShouldBePlayingMusic").GetValue(player);
        }

        static float MusicVolume()
        {
            // The category's volume is kept in a private array, and its first element is the
            // current level.
            AudioCategory c = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
            return ((float[])typeof(AudioCategory).GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c))[0];
        }

        [Fact]
        public void LevelMusicPlaysAfterTheConversationDucksUnderAVoiceLineAndGivesWayToTheWinTheme()
        {
            StartClean();
            try
            {
                Scene(Overlay, BuildOverlay);
                Scene(Level(1), () => BuildLevel(new LevelSpec { Pieces = 4, Powers = 1, Music = LevelStyleComponent.MusicStyles.Ambient }));
                StartCampaignAt(1);
                // Waiting until either the conversation ends or the music turns on, then checking
                // that the conversation has ended, shows the music did not start during the
                // conversation.
                TickUntil(() => Conversation == null || MusicOn());
                Assert.Null(Conversation);
                TickUntil(() => MusicCue() != null && MusicCue().Name == "ambient1" && MusicCue().IsPlaying, 2f);

                // Cassandra's ability speaks: the music is at half volume until her line is over.
                TheGame.Ticks(30);
                // X uses Cassandra's ability; the level's one allowed power is what lets it start.
                Press(Buttons.X);
                Assert.IsType<CassActive>(BasicController.Instance.ControlledItem);
                // During her voice line the music is at half the volume set in the stats.
                Assert.Equal(LordatoGlobals.Stats.MusicVolume / 2f, MusicVolume());
                // The full volume must come back within two seconds of real time, once the line is
                // over.
                TickUntil(() => MusicVolume() == LordatoGlobals.Stats.MusicVolume, 2f);
                Press(Buttons.B);

                // The core rests on the pieces: with four pieces and the core, the win plays Cassandra's theme 5,
                // and the level's music comes back after it.
                Run(() => TorqueObjectDatabase.Instance.FindObject("CampaignWinSequence") != null);
                TheGame.Ticks(1);
                // One tick after it starts, the win theme has replaced the level music, and the
                // level's cue comes back after it.
                Assert.Equal("CassandraTheme5", MusicCue().Name);
                TickUntil(() => MusicCue() != null && MusicCue().Name == "ambient1", 2f);
            }
            finally { EndClean(); }
        }

        /// <summary>The indexed voice-over queue (no scene uses it yet): stopping it stops the line it plays.</summary>
        [Fact]
        public void StoppingTheVoiceOverQueueStopsItsLine()
        {
            StartClean();
            try
            {
                // The queue is given level 1 before init.
                LordatoGlobals.CurrentLevel = 1;
                ConversationManager.Instance.init();
                ConversationManager.Instance.playGameSound(0);
                // The line being played is a private field, read through reflection so the same
                // cue can be checked after the queue is stopped.
                Cue line = (Cue)typeof(ConversationManager).GetField("_currentLine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConversationManager.Instance);
                Assert.True(line.IsPlaying);
                ConversationManager.Instance.stopSound();
                Assert.True(line.IsStopped);
            }
            finally { EndClean(); }
        }
    }
}
