/*
 * Plays the avatar's ability and the two ally swaps end to end through a simulated gamepad. Each
 * test builds a level by registering objects into the shared Torque object database and starts a
 * one-player game. It then taps buttons or holds the stick for a counted number of ticks and
 * asserts on the game's static globals, its HUD texts and the registered objects. This state is
 * process-wide, so the constructor and Dispose both clear the level singletons, and one test's
 * avatar, swappers or pieces do not carry into the next. Level must run before any Press, Stick or
 * Cursor call, because it registers the BasicController that reads the pad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ape.Physics;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using Lordato.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SaveTheCore;
using StarterGame2D.Ape.gameParticles;
using TalbeRix.Utils;
using Xunit;
using static Lordato.Globals.Characters;

namespace Game.Tests
{
    /// <summary>Job 6: X uses the avatar's ability, B and Y swap allies. Each test builds what a level scene holds
    /// (the named objects the game looks up, the ability templates it clones) and plays it through the pad.</summary>
    public class AbilityJobTests : IDisposable
    {
        /// <summary>
        /// The AbilityIcon sprite that Level registers, kept so a test can check which frame it
        /// shows after a swap.
        /// </summary>
        T2DAnimatedSprite _icon;

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test: it
        /// starts the pad, empties the Farseer simulator, clears the campaign view's children's
        /// folders and resets the level globals.
        /// </summary>
        public AbilityJobTests()
        {
            TheGame.StartWithPad();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            // HudTexts reads these same children, so this runs before any level adds its own HUD.
            foreach (GUIControl c in CampaignView.Instance.GetChildren()) c.Folder = null;
            ResetLevelGlobals();
        }

        /// <summary>
        /// Dispose runs after each test, even one that failed, and undoes the constructor's setup
        /// in reverse. The time scale is set back because Gertrude's ability lowers it to 0.35, and
        /// a failed assert could leave it there.
        /// </summary>
        public void Dispose()
        {
            TheGame.UnregisterAll();
            ResetLevelGlobals();
            TheGame.EndWithPad();
            LordatoGlobals.PlayingGame = false;
            StarterGame2D.Game.Instance.Engine.GameTimeScale = 1;
        }

        /// <summary>
        /// Nulls the per-level statics the game keeps. It is called on both entry and exit, so a
        /// test sees no avatar, swapper, pieces, wisp or active ability from an earlier one.
        /// </summary>
        static void ResetLevelGlobals()
        {
            BasicController.Instance = null;
            MainAvatar.Instance = null;
            RequirementComponent.Instance = null;
            CharacterSwapper.CharSwapperB = CharacterSwapper.CharSwapperY = null;
            ControllablePiece.Pieces.Clear();
            ControllablePiece.firstLocatoin = null;
            ControllablePiece.RedWisp = null;
            ActiveAbility.IsActive = false;
            TalbeRix.Globals.Globals.currentScene = "";
        }

        /// <summary>A scene object with its place, size and components, not yet registered.</summary>
        internal static T2DSceneObject Make(T2DSceneObject obj, float x, float y, float w, float h, params TorqueComponent[] components)
        {
            // Placement and size are set before the components are added, so each component can
            // read them when the object registers.
            obj.Position = new Vector2(x, y);
            obj.Size = new Vector2(w, h);
            foreach (TorqueComponent c in components) obj.Components.AddComponent(c);
            return obj;
        }

        internal static T2DSceneObject Add(T2DSceneObject obj, float x, float y, float w, float h, params TorqueComponent[] components)
        {
            // The registration result is asserted, so a rejected object fails the test during
            // setup rather than later in a confusing assert.
            Assert.True(TorqueObjectDatabase.Instance.Register(Make(obj, x, y, w, h, components)));
            return obj;
        }

        /// <summary>A template that the game clones through a property (the scene does not register it).</summary>
        static T2DSceneObject Template(T2DSceneObject obj, float x, float y, float w, float h, params TorqueComponent[] components)
        {
            // Marked as a template; the ability that holds it is expected to clone it rather than
            // use it directly.
            obj.IsTemplate = true;
            return Make(obj, x, y, w, h, components);
        }

        static T2DLinkPointComponent Link(float x, float y)
        {
            // One link point named "LinkPoint1" in object-relative units. Piece puts it at (0, -1)
            // and the balloon template at (0, 1), and the Cassandra test checks the rope's ends
            // against these two points.
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            links.AddLinkPoint("LinkPoint1", new Vector2(x, y), 0);
            return links;
        }

        /// <summary>A board piece resting on the ground (or on its way down to it).</summary>
        static T2DSceneObject Piece(float x, float y)
        {
            // A 20 by 20 piece placed at y 80 spans 70 to 90, which is exactly the ground's top
            // edge set up in Level.
            return Add(new T2DAnimatedSprite(), x, y, 20, 20, Link(0, -1), new FSBodyComponent(), new FSGeomComponent(), new ControllablePiece());
        }

        /// <summary>A level's rules: the avatar and allies set by the level, both swaps on, two powers, a challenge.</summary>
        internal static RequirementComponent Requirement(CharacterNames avatar, CharacterNames bAlly, CharacterNames yAlly)
        {
            // The tests use NumPowersYouCanUse = 2 to see a power spent: it drops to 1 after an
            // ability fires and stays at 2 when the ability is cancelled.
            return new RequirementComponent
            {
                AvatarSelectionEnum = RequirementComponent.AvatarSelectionType.AvatarsAutoSet,
                RequiredAvatar = avatar, RequiredBAlly = bAlly, RequiredYAlly = yAlly,
                SwapBEnabled = true, SwapYEnabled = true, NumPowersYouCanUse = 2,
                GameTypeEnum = RequirementComponent.GameType.Challenge,
            };
        }

        /// <summary>A level as its scene holds it, in the order the notes give: the named objects the game looks up,
        /// the player's controller, the HUD, the ground and pieces, the level's own objects (sceneObjects: named
        /// templates, the round dialog, ...), then its rules; then the level-loaded callback.</summary>
        internal void Level(RequirementComponent level, Vector2[] pieces, params T2DSceneObject[] sceneObjects)
        {
            // Register order follows the summary above: the campaign view, the physics manager and
            // driver, the button hints, then the controller, avatar, swappers and HUD, then the
            // ground and pieces, the test's own objects, and the rules last.
            StartUtils.campaignView();
            // The manager is named so that a test can find it by name later and read its gravity.
            Add(new T2DSceneObject { Name = "FSManager" }, 0, 0, 1, 1, new FSPhysicsManagerComponent());
            Add(new T2DSceneObject(), 0, 0, 1, 1, new ApeDriver());
            // Eight button-hint sprites, one per button for both the 169 and 43 variants,
            // registered under the names the game looks up.
            foreach (string hint in new[] { "A169GUI", "B169GUI", "X169GUI", "Y169GUI", "A43GUI", "B43GUI", "X43GUI", "Y43GUI" })
                Add(new T2DStaticSprite { Name = hint }, 0, 0, 8, 8);
            Add(new T2DSceneObject(), 0, 0, 1, 1, new BasicController());
            Add(new T2DAnimatedSprite(), -200, -130, 20, 20, new MainAvatar());
            // B and Y swappers; the avatar, B ally and Y ally themselves come from the Requirement
            // passed in.
            Add(new T2DAnimatedSprite(), -170, -130, 10, 10, new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.B });
            Add(new T2DAnimatedSprite(), -150, -130, 10, 10, new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.Y });
            // The cast is safe because Add returns the same object, created here as a
            // T2DAnimatedSprite.
            _icon = (T2DAnimatedSprite)Add(new T2DAnimatedSprite(), -40, -370, 8, 8, new AbilityIcon());
            Add(new T2DSceneObject(), -20, -370, 30, 6, new AbilityDescription());
            Add(new T2DSceneObject(), 20, -370, 30, 6, new PassiveAbilityDescription());
            // Ground 800 wide and 20 high centred at y 100, so its top is at y 90, where the
            // pieces rest.
            Add(new T2DSceneObject(), 0, 100, 800, 20, new FSGeomComponent());
            foreach (Vector2 p in pieces) Piece(p.X, p.Y);
            // The test's own objects go in here, between the pieces and the rules. This includes
            // the active-ability template from Active, which is registered while still marked as a
            // template.
            foreach (T2DSceneObject o in sceneObjects) Assert.True(TorqueObjectDatabase.Instance.Register(o));
            Add(new T2DSceneObject(), 0, 0, 1, 1, level);
            LordatoGlobals.PlayingGame = true;   // as the level's core piece sets it on register
            StartUtils.startGameOnePlayer(null);
            Run(0.5f);                           // BasicController takes no input for its first half second
        }

        /// <summary>The "&lt;Char&gt;ActiveTemplate" that X clones for the character: the cursor, starting at (x, y).</summary>
        static T2DSceneObject Active(CharacterNames character, float x, float y, ActiveAbility ability)
        {
            // The template is 10 by 10 and named by looking up the character in
            // nameToActiveTemplate, so X finds the one that matches whichever character is the
            // avatar at the time.
            return Template(new T2DSceneObject { Name = nameToActiveTemplate[character] }, x, y, 10, 10, ability);
        }

        /// <summary>
        /// Rounds to the nearest whole tick, so short waits land on whole ticks. A wait of 0
        /// seconds gives 0 ticks.
        /// </summary>
        static int TicksIn(float seconds) { return (int)Math.Round(seconds / ProcessList.TickSeconds); }

        internal static void Run(float seconds) { TheGame.Ticks(TicksIn(seconds)); }

        /// <summary>Presses and releases a button, then waits out BasicController's 0.2 s cooldown.</summary>
        internal void Press(Buttons button) { Pad.Tap(button, TicksIn(0.25f)); }

        /// <summary>
        /// Holds the stick at (x, y) for the given time; the direction is in stick units from -1 to
        /// 1 on each axis.
        /// </summary>
        void Stick(float x, float y, float seconds) { Pad.Stick(new Vector2(x, y), TicksIn(seconds), 1); }

        static List<string> HudTexts()
        {
            // Collects the text of every GUIText under the campaign view, so a test can check
            // which ability names the HUD shows.
            return CampaignView.Instance.GetChildren().OfType<GUIText>().Select(t => t.Text).ToList();
        }

        static T2DSceneObject Cursor()
        {
            // This is valid only while an ability is active. Otherwise ControlledItem is not an
            // ActiveAbility and the cast throws InvalidCastException.
            return (T2DSceneObject)((ActiveAbility)BasicController.Instance.ControlledItem).Owner;
        }

        [Fact]
        public void XUsesTheAvatarsAbilityAndBAndYSwapInTheAllies()
        {
            // Cassandra starts as the avatar, with John on B and Steve on Y. Only Steve's template
            // is registered, because X is pressed only after the swaps have made Steve the avatar.
            Level(Requirement(CharacterNames.Cassandra, CharacterNames.John, CharacterNames.Steve), new[] { new Vector2(0, 80) },
                Active(CharacterNames.Steve, 0, 20, new SteveActive { ExplosionSprite = new T2DAnimatedSprite { IsTemplate = true } }));
            // Before any swap, the HUD names Cassandra's active and passive abilities.
            Assert.Contains("Balloon", HudTexts());
            Assert.Contains("Med Friction", HudTexts());

            // B trades the avatar with the B ally: John becomes the avatar, and Cassandra becomes
            // the one B will bring back.
            Press(Buttons.B);
            Assert.Equal(CharacterNames.John, MainAvatar.Instance.MainAvatarName);
            Assert.Equal(CharacterNames.Cassandra, CharacterSwapper.CharSwapperB.NextCharacter);
            // Y then trades John for Steve, so Y now holds John. The HUD switches to Steve's
            // "Warhead", and the icon switches to Steve's frame.
            Press(Buttons.Y);
            Assert.Equal(CharacterNames.Steve, MainAvatar.Instance.MainAvatarName);
            Assert.Equal(CharacterNames.John, CharacterSwapper.CharSwapperY.NextCharacter);
            Assert.Contains("Warhead", HudTexts());
            Assert.Equal(CharacterFrameIndexes2[CharacterNames.Steve], _icon.CurrentFrame);
            Assert.DoesNotContain("Balloon", HudTexts());

            Press(Buttons.X);
            Assert.True(ActiveAbility.IsActive);
            T2DSceneObject cursor = Cursor();
            Assert.IsType<SteveActive>(BasicController.Instance.ControlledItem);
            // Starting from x 0, half a second at 150 units a second gives 75, inside the 70 to 80
            // range.
            Stick(1, 0, 0.5f);
            Assert.InRange(cursor.Position.X, 70, 80);   // the stick drives the cursor at 150 units a second
            // Three more seconds would carry it to about 525, so the clamp to the world limit must
            // take over.
            Stick(1, 0, 3f);
            Assert.Equal(LordatoGlobals.PieceWorldLimitMax.X, cursor.Position.X);   // held at the world's edge

            Press(Buttons.B);                            // B cancels the ability rather than swapping
            Assert.False(cursor.IsRegistered);
            Assert.False(ActiveAbility.IsActive);
            Assert.Equal(CharacterNames.Steve, MainAvatar.Instance.MainAvatarName);
            // Cancelling spends no power, and control goes back to the board piece.
            Assert.Equal(2, RequirementComponent.Instance.NumPowersYouCanUse);
            Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);
        }

        static T2DSceneObject Registered<T>() where T : class
        {
            // SingleOrDefault returns null when no registered object carries T, and throws when
            // more than one does. Each caller therefore expects at most one match.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().SingleOrDefault(o => o.Components.FindComponent<T>() != null);
        }

        [Fact]
        public void CassandraTiesABalloonToTheNearestPieceWithARope()
        {
            // The rope's point and spring templates; the balloon template carries them so that it
            // can build its rope from them.
            T2DSceneObject point = Template(new T2DSceneObject(), 0, 0, 2, 2, new CircleParticle { Radius = 1 });
            T2DSceneObject spring = Template(new T2DSceneObject(), 0, 0, 2, 1, new SpringConstraint(), new SpringConstraintParticle());
            T2DSceneObject balloonTemplate = Template(new T2DSceneObject(), 0, 0, 16, 20, Link(0, 1), new FSBodyComponent(),
                new FSLinearSpringComponent(), new Balloon { PointTemplate = point, SpringTemplate = spring });
            Level(Requirement(CharacterNames.Cassandra, CharacterNames.John, CharacterNames.Steve), new[] { new Vector2(-100, 80), new Vector2(100, 80) },
                Active(CharacterNames.Cassandra, 0, 0, new CassActive { BalloonTemplate = balloonTemplate }));
            // Stats are global and persist between tests, so each test compares against the value
            // read before its own action.
            int made = LordatoGlobals.Stats.BalloonsCreated;

            Press(Buttons.X);
            // 0.4 s at 150 units a second moves the cursor to about x 60, which is 40 from the
            // right piece at 100 and 160 from the left one at -100.
            Stick(1, 0, 0.4f);        // nearer the right-hand piece
            Press(Buttons.A);
            // Half a second lets the balloon and its rope settle before their positions are read.
            Run(0.5f);
            T2DSceneObject balloon = Registered<Balloon>(), piece = ControllablePiece.Pieces.Single(p => p.SceneObject.Position.X > 0).SceneObject;
            Assert.Equal(made + 1, LordatoGlobals.Stats.BalloonsCreated);
            Assert.Equal(1, RequirementComponent.Instance.NumPowersYouCanUse);
            Assert.False(ActiveAbility.IsActive);
            Assert.InRange(balloon.Position.X, 90, 110);
            // Screen y grows downward, so this asserts that the balloon floats more than 20 units
            // above the piece.
            Assert.True(balloon.Position.Y < piece.Position.Y - 20);

            // World positions of the two link points, the balloon's at (0, 1) and the piece's at
            // (0, -1), which the rope's ends should touch.
            Vector2 top = balloon.GetWorldLinkPosition(new Vector2(0, 1), balloon.Rotation, Vector2.Zero);
            Vector2 bottom = piece.GetWorldLinkPosition(new Vector2(0, -1), piece.Rotation, Vector2.Zero);
            List<Vector2> rope = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Where(o => o.Components.FindComponent<CircleParticle>() != null).Select(o => o.Position).ToList();
            // A chain of 14 points joined by 13 springs, as the count below checks.
            Assert.Equal(14, rope.Count);
            Assert.Contains(rope, p => Vector2.Distance(p, top) < 2);
            Assert.Contains(rope, p => Vector2.Distance(p, bottom) < 2);
            // Every point must lie inside an ellipse with the two ends as foci: its distances to
            // the ends sum to less than 1.2 times their straight distance. This keeps the rope
            // close to the line between them.
            Assert.All(rope, p => Assert.True(Vector2.Distance(p, top) + Vector2.Distance(p, bottom) < Vector2.Distance(top, bottom) * 1.2f));
            Assert.Equal(13, TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Count(o => o.Components.FindComponent<SpringConstraint>() != null));
        }

        [Fact]
        public void JohnsFistFliesInFromTheCursorsSideAndKnocksThePieceAway()
        {
            // The right fist starts moving left at 400 units a second, and its collision callback
            // is the ability's own. The left fist is an empty template, because the cursor sits
            // right of the piece.
            T2DSceneObject right = Template(new T2DSceneObject(), 0, 0, 20, 16, new FSBodyComponent(),
                new FSGeomComponent { OnCollision = JohnActive.OnCollisionDelegateFistCollision }, new LifetimeComponent { LifeTime = 3 });
            right.Physics.Velocity = new Vector2(-400, 0);
            Level(Requirement(CharacterNames.John, CharacterNames.Cassandra, CharacterNames.Steve), new[] { new Vector2(0, 80) },
                Active(CharacterNames.John, 60, 70, new JohnActive { RightFistTemplate = right, LeftFistTemplate = new T2DSceneObject { IsTemplate = true } }));
            int caps = LordatoGlobals.Stats.BottleCaps;

            Press(Buttons.X);
            // A fires the fist at once, and the bottle-cap stat goes up by one.
            Press(Buttons.A);
            T2DSceneObject fist = Registered<LifetimeComponent>();
            Assert.Equal(caps + 1, LordatoGlobals.Stats.BottleCaps);
            Assert.True(fist.Position.X > 250);         // from the right edge of the world, at the cursor's height
            Assert.True(fist.Physics.Velocity.X < -300); // faster than the body's usual speed limit
            Assert.False(ActiveAbility.IsActive);

            // One second is enough for the fist to cross to the piece at x 0 and push it left,
            // past -5.
            Run(1f);
            Assert.True(ControllablePiece.Pieces[0].SceneObject.Position.X < -5);
            // A plain countdown from 3 over about 1.25 s would leave about 1.75, so this checks
            // that the lifetime was cut well below that.
            Assert.True(fist.Components.FindComponent<LifetimeComponent>().LifeTime <= 0.5f);
        }

        [Fact]
        public void StevesExplosionThrowsThePiecesAwayFromTheCursor()
        {
            // A 30 by 30 explosion that lasts 1 second; the stat counter checks that it fired
            // exactly once.
            T2DAnimatedSprite explosion = (T2DAnimatedSprite)Template(new T2DAnimatedSprite(), 0, 0, 30, 30, new LifetimeComponent { LifeTime = 1 });
            Level(Requirement(CharacterNames.Steve, CharacterNames.Cassandra, CharacterNames.John), new[] { new Vector2(-40, 80), new Vector2(40, 80) },
                Active(CharacterNames.Steve, 0, 40, new SteveActive { ExplosionSprite = explosion }));
            int explosions = LordatoGlobals.Stats.Explosions;

            Press(Buttons.X);
            Press(Buttons.A);
            // The stick was never touched, so the explosion appears exactly at the template's
            // starting point (0, 40), midway between the two pieces.
            Assert.Equal(new Vector2(0, 40), Registered<LifetimeComponent>().Position);
            Assert.Equal(explosions + 1, LordatoGlobals.Stats.Explosions);
            Assert.Equal(1, RequirementComponent.Instance.NumPowersYouCanUse);
            // Each piece must end up more than one unit further out than its start of -40 or 40.
            Assert.True(ControllablePiece.Pieces.Single(p => p.SceneObject.Position.X < 0).SceneObject.Position.X < -41);
            Assert.True(ControllablePiece.Pieces.Single(p => p.SceneObject.Position.X > 0).SceneObject.Position.X > 41);
        }

        [Fact]
        public void TheScientistLeavesABlackHoleWhereTheCursorWasSteered()
        {
            T2DAnimatedSprite blackHole = (T2DAnimatedSprite)Template(new T2DAnimatedSprite(), 0, 0, 30, 30, new LifetimeComponent { LifeTime = 5 });
            Level(Requirement(CharacterNames.Scientist, CharacterNames.Cassandra, CharacterNames.John), new[] { new Vector2(0, 80) },
                Active(CharacterNames.Scientist, 0, 0, new ScientistActive { BlackHole = blackHole }));
            int holes = LordatoGlobals.Stats.BlackHoles;

            Press(Buttons.X);
            T2DSceneObject cursor = Cursor();
            // 0.4 s at 150 units a second to the left takes the cursor from x 0 to about -60.
            Stick(-1, 0, 0.4f);
            // Read before A, because placing the black hole unregisters the cursor, as the last
            // assert checks.
            Vector2 at = cursor.Position;
            Press(Buttons.A);
            Assert.InRange(at.X, -65, -55);
            Assert.Equal(at, Registered<LifetimeComponent>().Position);
            Assert.Equal(holes + 1, LordatoGlobals.Stats.BlackHoles);
            Assert.Equal(1, RequirementComponent.Instance.NumPowersYouCanUse);
            Assert.False(cursor.IsRegistered);
        }

        [Fact]
        public void CaptiveZeroTurnsGravityToTheSpinnersFacingForASecond()
        {
            // The spinner's template starts at (30, 30), but after A the test expects it at the
            // origin.
            Level(Requirement(CharacterNames.CaptiveZero, CharacterNames.Cassandra, CharacterNames.John), new[] { new Vector2(0, 80) },
                Active(CharacterNames.CaptiveZero, 30, 30, new CaptiveZeroActive()));
            // Found by the name Level gave it, so the test can read the gravity the ability
            // changes.
            FSPhysicsManagerComponent manager = TorqueObjectDatabase.Instance.FindObject("FSManager").Components.FindComponent<FSPhysicsManagerComponent>();
            int spins = LordatoGlobals.Stats.GravitySpinner;

            Press(Buttons.X);
            T2DSceneObject cursor = Cursor();
            Press(Buttons.A);
            Assert.Equal(Vector2.Zero, cursor.Position);
            Assert.InRange(cursor.Rotation % 360, 60, 120);   // spun about a quarter turn at 360 degrees a second
            // The unit vector for the spinner's angle, scaled by LowGravity, must equal the
            // manager's gravity within 0.01.
            Vector2 facing = T2DVectorUtil.VectorFromAngle(cursor.Rotation) * Character.LowGravity;
            Assert.True(Vector2.Distance(facing, manager.Gravity) < 0.01f);
            Assert.Equal(spins + 1, LordatoGlobals.Stats.GravitySpinner);
            // Control returns to the piece while the gravity change is still running.
            Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);

            // After one second, gravity is back to pointing straight down at LowGravity, and the
            // spinner has been unregistered.
            Run(1f);
            Assert.True(Vector2.Distance(new Vector2(0, Character.LowGravity), manager.Gravity) < 0.01f);
            Assert.False(cursor.IsRegistered);
            Assert.False(ActiveAbility.IsActive);
        }

        [Fact]
        public void GertrudesWispSlowsTimeAndReinsInTheNearestPiece()
        {
            // One short-lived wave template, lasting 0.2 s, fills all four wave slots. Any of them
            // can show up as a registered LifetimeComponent while the beam holds.
            T2DSceneObject wave = Template(new T2DSceneObject(), 0, 0, 4, 4, new LifetimeComponent { LifeTime = 0.2f });
            // The beam is registered directly, not as a template, so the test can read its size
            // and visibility on the same object.
            T2DSceneObject beam = Add(new T2DSceneObject(), 0, 0, 4, 10);
            Level(Requirement(CharacterNames.Gertrude, CharacterNames.Cassandra, CharacterNames.John), new[] { new Vector2(0, 80) },
                Make(new T2DSceneObject(), 0, 40, 6, 6, new Lordato.particles.RedWisp()),
                Active(CharacterNames.Gertrude, 0, 45, new PelverenActive
                {
                    BeamObject = beam, EndCapBase = Template(new T2DSceneObject(), 0, 0, 4, 4), WaveFrequency = new Vector2(0.1f, 0.2f),
                    LeftWave = wave, RightWave = wave, CenterWave = wave, MiddleParticle = wave,
                }));
            int slowDowns = LordatoGlobals.Stats.TimeSlowDowns;
            T2DSceneObject piece = ControllablePiece.Pieces[0].SceneObject;
            // One second for the piece to land and the wisp to settle on its centre.
            Run(1);
            Assert.Equal(ControllablePiece.Pieces[0].getCenter(), ControllablePiece.RedWisp.Position);   // settled on the resting piece

            Press(Buttons.X);     // the cursor starts on the red wisp, on the piece's centre
            // The beam's height is stretched to the distance from the cursor to the piece's
            // centre, matched to 3 decimals.
            Assert.Equal(Vector2.Distance(Cursor().Position, ControllablePiece.Pieces[0].getCenter()), beam.Size.Y, 3);
            Assert.Equal(0.35f, StarterGame2D.Game.Instance.Engine.GameTimeScale);
            Assert.Equal(slowDowns + 1, LordatoGlobals.Stats.TimeSlowDowns);
            Assert.Equal(1, RequirementComponent.Instance.NumPowersYouCanUse);
            // The piece is given a sideways push of 150 units a second. Two ticks later it must be
            // moving at 45 or less, so the beam is damping it.
            piece.Physics.Velocity = new Vector2(150, 0);
            TheGame.Ticks(2);
            Assert.InRange(Math.Abs(piece.Physics.Velocity.X), 0, 45);
            Assert.True(beam.Visible);   // the beam shows while it holds the piece
            Assert.Contains(TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>(), o => o.Components.FindComponent<LifetimeComponent>() != null);  // its waves

            Run(12 * 0.35f);     // the wisp counts ticks at 1/0.35 of their length: 12 s, its longest slow-down
            Assert.False(ActiveAbility.IsActive);
            Assert.Equal(1f, StarterGame2D.Game.Instance.Engine.GameTimeScale);

            LordatoGlobals.PlayingGame = false;   // out of play the wisp gives itself up at once
            // A clone of the still-registered template, registered with play turned off; it must
            // unregister itself within a single tick.
            T2DSceneObject late = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject(nameToActiveTemplate[CharacterNames.Gertrude]).Clone();
            Assert.True(TorqueObjectDatabase.Instance.Register(late));
            TheGame.Ticks(1);
            Assert.False(late.IsRegistered);
        }
    }
}
