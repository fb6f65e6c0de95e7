/*
 * Exercises the menu screens end to end. Each test calls the game's start routine for a screen,
 * registers by hand the objects that screen's scene file would hold, then presses buttons or moves
 * the stick on pad 0 and checks the current scene, what the GUI canvas shows, sprite frames and
 * saved stats. The constructor starts the game with a pad and leaves the loading screen built but
 * killed, and Dispose ends the game, so every test starts from the same state. Small helpers wrap
 * registration, component attachment and input followed by settle ticks, and read an audio
 * category's volume by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Lordato;
using Lordato.GUI;
using Lordato.Globals;
using Lordato.Menu;
using Lordato.Resolution;
using Lordato.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TalbeRix.Dialog;
using TalbeRix.Menu;
using TalbeRix.PauseGUI;
using TalbeRix.TitleScreen;
using TalbeRix.Utils;
using Xunit;
using Scene = TalbeRix.Globals.Globals;
using Title = TalbeRix.Globals.TitleConstants.titleFunctions;

namespace Game.Tests
{
    /// <summary>The front end (issue 13, jobs 2, 3, 4, 11, 13, 18): the scenes are not written, so each test builds
    /// what the scene would hold, as the game's own screen set-up leaves it, and drives it with pad 0.</summary>
    public class FrontEndJobTests : IDisposable
    {
        /// <summary>
        /// Runs before every test. Clearing SignInNotValid stops a sign-out left by another test
        /// from affecting these screens. Building the loading screen once keeps its GUI non-null,
        /// since the tests read its Folder.
        /// </summary>
        public FrontEndJobTests()
        {
            TheGame.StartWithPad();
            LordatoGlobals.SignInNotValid = false;
            if (LoadingScreen.Instance.GUI == null) { LoadingScreen.Instance.init(); LoadingScreen.Instance.kill(); } // as Start leaves it
        }

        /// <summary>
        /// Ends the padded game after each test, whether it passed or not.
        /// </summary>
        public void Dispose() { TheGame.EndWithPad(); }

        /// <summary>A button or the stick, then 20 ticks for the screen to settle.</summary>
        static void Tap(Buttons button) { Pad.Tap(button, 20); }

        /// <summary>
        /// Holds the left stick for the given number of ticks, then waits 20 more for the screen to
        /// settle.
        /// </summary>
        static void Stick(Vector2 left, int ticks) { Pad.Stick(left, ticks, 20); }

        /// <summary>
        /// Registers the object and returns it, so building, registering and using it fit in one
        /// expression.
        /// </summary>
        static T Register<T>(T obj) where T : TorqueObject
        {
            TorqueObjectDatabase.Instance.Register(obj);
            return obj;
        }

        /// <summary>
        /// Adds the component before the owner is registered and returns the owner, so it can be
        /// passed straight to Register.
        /// </summary>
        static T2DSceneObject With(TorqueComponent c, T2DSceneObject owner)
        {
            owner.Components.AddComponent(c);
            return owner;
        }

        /// <summary>
        /// AudioCategory has no public volume getter, so the private _volume array is read by
        /// reflection. Element 0 is the value these tests compare against what SetVolume and the
        /// sliders set.
        /// </summary>
        static float VolumeOf(string category)
        {
            AudioCategory c = TorqueEngineComponent.Instance.SFXDevice.GetCategory(category);
            return ((float[])typeof(AudioCategory).GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c))[0];
        }

        /// <summary>What titleMenuTrial.txscene holds: the trial indicators, the selector and a ring of title buttons.</summary>
        static T2DAnimatedSprite[] BuildTitle(params Title[] entries)
        {
            // The indicators start hidden; the title screen decides which of them to show.
            foreach (string name in new[] { "xIndicator", "buyIndicator", "guestIndicator" })
                Register(new T2DStaticSprite { Name = name, Visible = false });
            T2DSceneObject selector = Register(new T2DSceneObject { Name = "Selector" });
            int n = entries.Length;
            T2DAnimatedSprite[] buttons = new T2DAnimatedSprite[n];
            // Buttons are placed 8 units apart from y -30; with eight entries they sit at -30,
            // -22, and so on up to 26.
            for (int i = 0; i < n; i++)
                buttons[i] = new T2DAnimatedSprite { Position = new Vector2(0, -30 + 8 * i), Size = new Vector2(40, 6) };
            // Up and Down wrap around the ring: for n = 8, button 0's Up is button 7 and button
            // 7's Down is button 0. Every button gets its component before any of them registers.
            for (int i = 0; i < n; i++)
                buttons[i].Components.AddComponent(new TitleButton
                {
                    ExeMethod = entries[i], Selector = selector, Up = buttons[(i + n - 1) % n], Down = buttons[(i + 1) % n],
                });
            foreach (T2DAnimatedSprite b in buttons)
                Register(b);
            return buttons;
        }

        [Fact]
        public void StartOnAPadSignsInMakesThePassKeyShowsTheLoadingScreenAndGoesToTheTitle()
        {
            // Saved so finally can restore it; the sign-in takes its gamertag from this variable,
            // as the assertion on "Agent" shows.
            string tag = Environment.GetEnvironmentVariable("GAMERTAG");
            Environment.SetEnvironmentVariable("GAMERTAG", "Agent");
            // -1 means no player chosen yet. Start on the signed-in pad sets it to that pad's
            // index, 0.
            LordatoGlobals.PlayerId = -1;
            try
            {
                StartUtils.startStartScreen();
                Register(With(new StartScreenComponent(), new T2DSceneObject()));

                Tap(Buttons.Start); // nobody is signed in on pad 0: the sign-in
                Assert.Equal("Agent", Assert.Single(SignedInGamer.SignedInGamers).Gamertag);
                Assert.Equal(-1, LordatoGlobals.PlayerId);

                // A held Start rather than a tap: the checks below look at the one tick before
                // release, when the loading screen is already on the canvas but the scene is still
                // the start screen.
                Pad.Hold(Buttons.Start);
                TheGame.Ticks(1);
                Assert.Equal("CEAG", PassKeyCryption.CurrentPassKey); // 'A'+'g'+'e'+'n'+'t' = 495 -> 4950
                Assert.Equal(0, LordatoGlobals.PlayerId);
                Assert.Same(GUICanvas.Instance, LoadingScreen.Instance.GUI.Folder);
                Assert.Equal(@"data\levels\StartScreen.txscene", Scene.currentScene);

                // Four ticks after release are enough for the loading screen to come off the
                // canvas and the title scene to load.
                Pad.Release();
                TheGame.Ticks(4);
                Assert.NotSame(GUICanvas.Instance, LoadingScreen.Instance.GUI.Folder);
                Assert.Equal(@"data\levels\titleMenuTrial.txscene", Scene.currentScene);
                Assert.Same(MenuView.Instance, GUICanvas.Instance.ContentControl);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAMERTAG", tag);
                // Copied with ToList because signing out changes SignedInGamers while it is being
                // walked.
                foreach (SignedInGamer g in SignedInGamer.SignedInGamers.ToList())
                    SignedInGamer.SignOut(g.PlayerIndex);
            }
        }

        [Fact]
        public void TitleMenuMovesTheSelectionUpAndDownAndAOnCampaignOpensTheTrialCampaignLevelSelect()
        {
            StartUtils.startTitleScreen();
            T2DAnimatedSprite[] b = BuildTitle(Title.LevelSelect, Title.Campaign, Title.Challenge, Title.Multiplayer,
                Title.Options, Title.Credits, Title.AgentStatus, Title.Exit);
            T2DSceneObject selector = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("Selector");
            TheGame.Ticks(20);
            Assert.Equal(b[0].Position, selector.Position); // the tutorial entry takes the pad on register
            // Frame 0 marks the selected button and frame 1 the others; only the first three
            // buttons are checked.
            Assert.Equal(new uint[] { 0, 1, 1 }, b.Take(3).Select(s => s.CurrentFrame));

            // Down, down, up leaves the selection on button 1, the Campaign entry.
            Tap(Buttons.DPadDown);
            Tap(Buttons.DPadDown);
            Tap(Buttons.DPadUp);
            Assert.Equal(b[1].Position, selector.Position);
            Assert.Equal(new uint[] { 1, 0, 1 }, b.Take(3).Select(s => s.CurrentFrame));

            // A one-tick tap, so the loading screen can still be seen on the canvas before the
            // next ticks load the level selector.
            Pad.Tap(Buttons.A, 1);
            Assert.Same(GUICanvas.Instance, LoadingScreen.Instance.GUI.Folder);
            TheGame.Ticks(4);
            Assert.Equal(@"data\levels\levelSelector.txscene", Scene.currentScene);
            // In trial mode the campaign offers a single level.
            Assert.Equal(1, LordatoGlobals.NumLevels);
            Assert.Equal("Campaign level 1.", LevelSelectDeserealizer.Instance.getText(1).CampaignFlavor);
        }

        [Fact]
        public void XOnTheTrialTitleMenuShowsAGuestTheGuestNoticeInsteadOfTheBuyPrompt()
        {
            StartUtils.startTitleScreen();
            BuildTitle(Title.LevelSelect, Title.Campaign);
            T2DSceneObject x = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("xIndicator");
            T2DSceneObject buy = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("buyIndicator");
            T2DSceneObject guest = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("guestIndicator");
            // A player who is not a guest sees the X and buy prompts and no guest notice.
            Assert.True(x.Visible && buy.Visible && !guest.Visible);

            StartScreenComponent.isGuest = true; // as Start leaves it for a guest profile
            // isGuest is static, so it is reset in finally to keep it from reaching later tests.
            try { Tap(Buttons.X); }
            finally { StartScreenComponent.isGuest = false; }
            Assert.True(!x.Visible && !buy.Visible && guest.Visible);
        }

        [Fact]
        public void ChallengeLevelSelectShowsTheLevelsTextBrowsesToTheTrialCapAndStartsThatLevel()
        {
            StartUtils.startChallengeLevelSelectScreen();
            TheGame.Ticks(4);
            Assert.Equal(@"data\levels\levelSelectorChallenge.txscene", Scene.currentScene);
            // In trial mode four challenge levels are offered.
            Assert.Equal(4, LordatoGlobals.NumLevels);

            // What levelSelectorChallenge.txscene holds: seven thumbnails around level 1, the strip, the text boxes.
            T2DScroller strip = new T2DScroller { Size = new Vector2(100, 20) };
            // Thumbnails get currentLevel -2 through 4, so level 1 sits at index 3, the middle of
            // seven. The three slots before it show frame 44, as checked below.
            T2DAnimatedSprite[] thumbs = new T2DAnimatedSprite[7];
            for (int i = 0; i < 7; i++)
                thumbs[i] = Register((T2DAnimatedSprite)With(new levSelPrevImageComponent { FilmStrip = strip, currentLevel = i - 2 }, new T2DAnimatedSprite()));
            strip.Components.AddComponent(new FilmStripComponent
            {
                LevelImage1 = thumbs[0], LevelImage2 = thumbs[1], LevelImage3 = thumbs[2], LevelImage4 = thumbs[3],
                LevelImage5 = thumbs[4], LevelImage6 = thumbs[5], LevelImage7 = thumbs[6], isChallengeMode = true,
                SelectionIndicator = Register(new T2DSceneObject()), LevelSelectConfirmSign = Register(new T2DSceneObject()),
            });
            Register(strip);
            // Children are taken before the descriptors register, so Except picks out just the
            // three text controls they add. The assertions expect them in the order level,
            // requirement, flavour.
            List<GUIControl> before = MenuView.Instance.GetChildren();
            foreach (LevelSelectDescriptors.Descript d in new[] { LevelSelectDescriptors.Descript.Level,
                LevelSelectDescriptors.Descript.ChallengeReq1, LevelSelectDescriptors.Descript.ChallengeFlavor })
                Register(With(new LevelSelectDescriptors { Description = d }, new T2DSceneObject { Size = new Vector2(60, 5) }));
            GUIText[] texts = MenuView.Instance.GetChildren().Except(before).Cast<GUIText>().ToArray();

            TheGame.Ticks(1);
            Assert.Equal(new[] { "Level: 1", "Req's: Level 1 goal", "Challenge level 1." }, texts.Select(t => t.Text));
            Assert.Equal(new uint[] { 44, 44, 44, 1, 2, 3, 4 }, thumbs.Select(t => t.CurrentFrame));

            TheGame.Ticks(15);
            Tap(Buttons.DPadRight);
            Tap(Buttons.DPadRight); // the second tap speeds the strip up for one level
            // Eighty ticks let the strip finish moving; the two taps from level 1 leave level 3 in
            // the middle.
            TheGame.Ticks(80);
            Assert.Equal(3, FilmStripComponent.MiddleIndex);
            Stick(new Vector2(1, 0), 180); // held right: the strip stops at the trial's last level
            Assert.Equal(4, FilmStripComponent.MiddleIndex);
            Assert.Equal(new[] { "Level: 4", "Req's: Level 4 goal", "Challenge level 4." }, texts.Select(t => t.Text));
            // Level 4 is now at index 3. The slots after it would be levels 5 to 7, past the trial
            // cap, and they show frame 44, the same frame as the slots before level 1.
            Assert.Equal(new uint[] { 1, 2, 3, 4, 44, 44, 44 }, thumbs.Select(t => t.CurrentFrame));

            Register(With(new MainAvatar { MainAvatarName = Characters.CharacterNames.John }, new T2DAnimatedSprite())); // the level scenes' avatar
            // A on the middle level starts it as a challenge rather than a campaign level, loads
            // its scene and leaves the process list running.
            Tap(Buttons.A);
            Assert.Equal(4, LordatoGlobals.CurrentLevel);
            Assert.False(CampaignGlobals.inCampaign);
            Assert.Contains(@"data\levels\ChallLvl4.txscene", TheGame.Instance.SceneLoader.LoadedScenes);
            Assert.False(ProcessList.Instance.IsPaused);
        }

        [Fact]
        public void SoundOptionsSlidersSetTheCategoryVolumesTheStatsAndTheKnobs()
        {
            StartUtils.startOptionsScreen();
            T2DSceneObject[] knobs = new T2DSceneObject[3];
            T2DSceneObject[] sliders = new T2DSceneObject[3];
            // Each row's knob starts at x -20 and its right end at x 20, so a slider spans 40
            // units; the rows are 10 units apart.
            for (int i = 0; i < 3; i++)
            {
                knobs[i] = Register(new T2DSceneObject { Position = new Vector2(-20, 10 * i) });
                T2DSceneObject end = Register(new T2DSceneObject { Position = new Vector2(20, 10 * i) });
                sliders[i] = Register(With(new Volume_Slider { LeftIndicator = knobs[i], RightIndicator = end }, new T2DSceneObject()));
            }
            Register(With(new SoundControl { MusicSlider = sliders[0], DialogSlider = sliders[1], EffectsSlider = sliders[2] }, new T2DSceneObject()));
            try
            {
                // After settling only the music slider is visible, and its knob sits at the right
                // end because the volume starts at 1.
                TheGame.Ticks(20);
                Assert.Equal(new[] { true, false, false }, sliders.Select(s => s.Visible));
                Assert.Equal(new Vector2(20, 0), knobs[0].Position);

                // One step left lowers the volume by 0.05, from 1 to 0.95. The knob moves 0.05 ×
                // 40 = 2 units, from 20 to 18.
                Tap(Buttons.DPadLeft);
                Assert.Equal(0.95f, LordatoGlobals.Stats.MusicVolume, 4);
                Assert.Equal(0.95f, VolumeOf("Music"), 4);
                Assert.Equal(18f, knobs[0].Position.X, 3);

                Tap(Buttons.DPadDown);
                Assert.Equal(new[] { false, true, false }, sliders.Select(s => s.Visible));
                Tap(Buttons.DPadLeft);
                Tap(Buttons.DPadLeft);
                // Two steps give 0.9. The dialog volume sets both the Default and AllOut
                // categories, while Effects stays at 1.
                Assert.Equal(0.9f, LordatoGlobals.Stats.DialogVolume, 4);
                Assert.Equal(0.9f, VolumeOf("Default"), 4);
                Assert.Equal(0.9f, VolumeOf("AllOut"), 4);
                Assert.Equal(1f, VolumeOf("Effects"));

                Tap(Buttons.DPadDown);
                Tap(Buttons.DPadRight); // already full: stays at 1
                Assert.Equal(new[] { false, false, true }, sliders.Select(s => s.Visible));
                Assert.Equal(1f, LordatoGlobals.Stats.EffectsVolume);
            }
            finally
            {
                // Stats and audio categories are shared by the whole test run, so everything is
                // put back to full volume.
                LordatoGlobals.Stats.MusicVolume = LordatoGlobals.Stats.DialogVolume = LordatoGlobals.Stats.EffectsVolume = 1f;
                foreach (string c in new[] { "Music", "Default", "AllOut", "Effects" })
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory(c).SetVolume(1f);
            }
        }

        [Fact]
        public void CreditsFadeEachNameInAndOutInTurnKeepTheLastAndBGoesBackToTheTitle()
        {
            StartUtils.startCreditsScreen();
            T2DStaticSprite[] names = new T2DStaticSprite[3];
            for (int i = 0; i < 3; i++)
                names[i] = Register(new T2DStaticSprite { Name = "Credit" + i, Material = new SimpleMaterial(), Position = new Vector2(-600, 0) });
            // Each name takes 0.5 s to fade in, 0.5 s held and 0.5 s to fade out, 1.5 s in all.
            // The checks below assume 60 ticks a second: 15 ticks is halfway through the first
            // fade-in, and by tick 100 that name is done and the second has taken its place.
            CreditScrollerComponent credits = new CreditScrollerComponent
            {
                Credits = names.Select(n => n.Name).ToList(), fadeInTime = 0.5f, HoldTime = 0.5f, fadeOutTime = 0.5f,
            };
            Register(With(credits, new T2DSceneObject { Position = new Vector2(0, -10) }));

            TheGame.Ticks(15);
            Assert.Equal(new Vector2(0, -10), names[0].Position);
            Assert.InRange(names[0].VisibilityLevel, 0.4f, 0.6f);
            Assert.True(((SimpleMaterial)names[0].Material).IsColorBlended);
            TheGame.Ticks(85);
            Assert.False(names[0].Visible);
            Assert.Equal(new Vector2(0, -10), names[1].Position);
            // At tick 300 the third name has faded in and stays fully visible, because it is the
            // last.
            TheGame.Ticks(200);
            Assert.Equal(new Vector2(0, -10), names[2].Position);
            Assert.Equal(1f, names[2].VisibilityLevel);

            // B removes the credits still shown and returns to the title scene.
            Tap(Buttons.B);
            Assert.False(names[2].IsRegistered);
            Assert.Equal(@"data\levels\titleMenuTrial.txscene", Scene.currentScene);
        }

        [Fact]
        public void AgentStatusListsTheStatsScrollsWithTheStickAndBGoesBackToTheTitle()
        {
            // Set before setupSpyLog, because the screen writes its text lines when it is built.
            LordatoGlobals.Stats.BalloonsCreated = 3;
            LordatoGlobals.Stats.ShortestGameWon = 45f; // 45 s of 60 left: won in 0:15
            try
            {
                StartUtils.setupSpyLog();
                StatScreen screen = StatScreen.Instance;
                Assert.Same(screen, GUICanvas.Instance.ContentControl);
                List<string> lines = screen.GetChildren().OfType<GUIText>().Select(t => t.Text).ToList();
                Assert.Contains("Balloons Created: 3", lines);
                Assert.Contains("Fastest Ever Victory: 0:15", lines);
                // Two bitmaps that must scroll together; after scrolling they are checked to share
                // a position.
                GUIBitmap[] art = screen.GetChildren().OfType<GUIBitmap>().ToArray();
                Assert.Equal(2, art.Length);
                Vector2 top = art[0].Position;

                // The stick held down for 30 ticks moves the art upward, to a smaller Y.
                Stick(new Vector2(0, -1), 30);
                Assert.True(art[0].Position.Y < top.Y);
                Assert.Equal(art[0].Position, art[1].Position);

                Tap(Buttons.B);
                // B leaves the screen, and Instance afterwards is a different object.
                Assert.NotSame(screen, StatScreen.Instance);
                Assert.Same(MenuView.Instance, GUICanvas.Instance.ContentControl);
                Assert.Equal(@"data\levels\titleMenuTrial.txscene", Scene.currentScene);
            }
            finally
            {
                // Stats are shared by the whole test run, so both are set back to 0.
                LordatoGlobals.Stats.BalloonsCreated = 0;
                LordatoGlobals.Stats.ShortestGameWon = 0;
            }
        }

        /// <summary>
        /// Resizes the back buffer through the game's graphics device manager. ApplyChanges makes
        /// the new size take effect for the objects registered after the call.
        /// </summary>
        static void BackBuffer(int width, int height)
        {
            GraphicsDeviceManager g = (GraphicsDeviceManager)TheGame.Instance.Services.GetService(typeof(IGraphicsDeviceManager));
            g.PreferredBackBufferWidth = width;
            g.PreferredBackBufferHeight = height;
            g.ApplyChanges();
        }

        [Fact]
        public void ScreenVariantsFollowTheCanvasA4x3ScreenGetsThe480PartsAndStretchingA1080ScreenTheLargeParts()
        {
            // Templates for the resolution components to copy; a copy is named after its template
            // with GUI added, such as Panel480GUI.
            T2DStaticSprite[] panels = new[] { "Panel1080", "Panel720", "Panel480", "B169", "B43" }
                .Select(n => Register(new T2DStaticSprite { Name = n, IsTemplate = true })).ToArray();
            try
            {
                // 640×480 is a 4:3 screen with 480 lines, so the 480 panel and the 4:3 variant are
                // expected.
                BackBuffer(640, 480);
                // The copy takes the spot's position (10, 20), and the spot itself unregisters.
                T2DSceneObject spot = Register(With(new ThreeResolutionCreation { Res1080_Obj = panels[0], Res720_Obj = panels[1], Res480_Obj = panels[2] },
                    new T2DSceneObject { Position = new Vector2(10, 20) }));
                // On 4:3 the stretch widens 30 units to 39.9, a factor of 1.33.
                T2DSceneObject wide = Register(With(new Stretch4x3Component(), new T2DSceneObject { Size = new Vector2(30, 10) }));
                Register(With(new Resolution4x3or16x9component { Res16x9object = panels[3], Res4x3object = panels[4] }, new T2DSceneObject()));
                TheGame.Ticks(1);
                Assert.Equal(new Vector2(10, 20), TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("Panel480GUI").Position);
                Assert.False(spot.IsRegistered);
                Assert.Equal(39.9f, wide.Size.X, 3);
                Assert.NotNull(TorqueObjectDatabase.Instance.FindObject("B43GUI"));
                Assert.Null(TorqueObjectDatabase.Instance.FindObject("B169GUI"));

                // At 1920×1080 the 1080 panel is chosen, and the stretch leaves a 10-unit width as
                // it is on a 16:9 screen.
                BackBuffer(1920, 1080);
                Register(With(new ThreeResolutionCreation { Res1080_Obj = panels[0], Res720_Obj = panels[1], Res480_Obj = panels[2] }, new T2DSceneObject()));
                Assert.NotNull(TorqueObjectDatabase.Instance.FindObject("Panel1080GUI"));
                Assert.Equal(10f, Register(With(new Stretch4x3Component(), new T2DSceneObject { Size = new Vector2(10, 10) })).Size.X);
            }
            finally
            {
                // Puts the back buffer back to 1280×720 for the tests that follow.
                BackBuffer(1280, 720);
            }
        }
    }
}
