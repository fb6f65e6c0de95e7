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
        GamePadState _pad;
        T2DSceneObject _ground;

        public AbilityJobTests()
        {
            TheGame.StartClean();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            InputManager.Instance.Clear();
            PlayerManager.Instance.Clear();
            foreach (GUIControl c in CampaignView.Instance.GetChildren()) c.Folder = null;
            BasicController.Instance = null;
            MainAvatar.Instance = null;
            RequirementComponent.Instance = null;
            CharacterSwapper.CharSwapperB = CharacterSwapper.CharSwapperY = null;
            ControllablePiece.Pieces.Clear();
            ControllablePiece.firstLocatoin = null;
            ControllablePiece.RedWisp = null;
            ActiveAbility.IsActive = false;
            LordatoGlobals.PlayerId = 0;
            XGamePadDevice.StateSource = i => i == 0 ? _pad : new GamePadState();
        }

        public void Dispose()
        {
            foreach (TorqueObject o in TorqueObjectDatabase.Instance.FindObjects<TorqueObject>())
                TorqueObjectDatabase.Instance.Unregister(o);
            XGamePadDevice.StateSource = null;
            LordatoGlobals.PlayerId = -1;
            LordatoGlobals.PlayingGame = false;
            StarterGame2D.Game.Instance.Engine.GameTimeScale = 1;
        }

        static T2DSceneObject Add(T2DSceneObject obj, float x, float y, float w, float h, params TorqueComponent[] components)
        {
            obj.Position = new Vector2(x, y);
            obj.Size = new Vector2(w, h);
            foreach (TorqueComponent c in components) obj.Components.AddComponent(c);
            if (!obj.IsTemplate || obj.Name != null) Assert.True(TorqueObjectDatabase.Instance.Register(obj));
            return obj;
        }

        static T2DSceneObject Template(T2DSceneObject obj, float x, float y, float w, float h, params TorqueComponent[] components)
        {
            obj.IsTemplate = true;
            return Add(obj, x, y, w, h, components);
        }

        static T2DLinkPointComponent Link(float x, float y)
        {
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            links.AddLinkPoint("LinkPoint1", new Vector2(x, y), 0);
            return links;
        }

        /// <summary>A board piece resting on the ground (or on its way down to it).</summary>
        static T2DSceneObject Piece(float x, float y)
        {
            return Add(new T2DAnimatedSprite(), x, y, 20, 20, Link(0, -1), new FSBodyComponent(), new FSGeomComponent(), new ControllablePiece());
        }

        /// <summary>A level as its scene holds it, in the order the notes give, then the level-loaded callback.
        /// The templates are the scene's templates, registered by name.</summary>
        RequirementComponent Level(CharacterNames avatar, CharacterNames bAlly, CharacterNames yAlly, Vector2[] pieces, params T2DSceneObject[] templates)
        {
            StartUtils.campaignView();
            Add(new T2DSceneObject { Name = "FSManager" }, 0, 0, 1, 1, new FSPhysicsManagerComponent());
            foreach (string hint in new[] { "A169GUI", "B169GUI", "X169GUI", "Y169GUI", "A43GUI", "B43GUI", "X43GUI", "Y43GUI" })
                Add(new T2DStaticSprite { Name = hint }, 0, 0, 8, 8);
            Add(new T2DSceneObject(), 0, 0, 1, 1, new BasicController());
            Add(new T2DAnimatedSprite(), -200, -130, 20, 20, new MainAvatar());
            Add(new T2DAnimatedSprite(), -170, -130, 10, 10, new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.B });
            Add(new T2DAnimatedSprite(), -150, -130, 10, 10, new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.Y });
            Add(new T2DAnimatedSprite(), -40, -370, 8, 8, new AbilityIcon());
            Add(new T2DSceneObject(), -20, -370, 30, 6, new AbilityDescription());
            Add(new T2DSceneObject(), 20, -370, 30, 6, new PassiveAbilityDescription());
            _ground = Add(new T2DSceneObject(), 0, 100, 800, 20, new FSGeomComponent());
            foreach (T2DSceneObject t in templates) Template(t, t.Position.X, t.Position.Y, t.Size.X, t.Size.Y);
            foreach (Vector2 p in pieces) Piece(p.X, p.Y);
            RequirementComponent level = new RequirementComponent
            {
                AvatarSelectionEnum = RequirementComponent.AvatarSelectionType.AvatarsAutoSet,
                RequiredAvatar = avatar, RequiredBAlly = bAlly, RequiredYAlly = yAlly,
                SwapBEnabled = true, SwapYEnabled = true, NumPowersYouCanUse = 2,
                GameTypeEnum = RequirementComponent.GameType.Challenge,
            };
            Add(new T2DSceneObject(), 0, 0, 1, 1, level);
            LordatoGlobals.PlayingGame = true;   // as the level's core piece sets it on register
            StartUtils.startGameOnePlayer(null);
            Run(0.5f);                           // BasicController takes no input for its first half second
            return level;
        }

        /// <summary>The "&lt;Char&gt;ActiveTemplate" that X clones for the character: the cursor, starting at (x, y).</summary>
        static T2DSceneObject Active(CharacterNames character, float x, float y, ActiveAbility ability)
        {
            T2DSceneObject t = new T2DSceneObject { Name = nameToActiveTemplate[character], Position = new Vector2(x, y) };
            t.Components.AddComponent(ability);
            return t;
        }

        static void Run(float seconds)
        {
            for (int i = 0; i < (int)Math.Round(seconds / ProcessList.TickSeconds); i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
        }

        /// <summary>Presses and releases a button, then waits out BasicController's 0.2 s cooldown.</summary>
        void Press(Buttons button)
        {
            _pad = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            Run(ProcessList.TickSeconds);
            _pad = new GamePadState();
            Run(0.25f);
        }

        void Stick(float x, float y, float seconds)
        {
            _pad = new GamePadState(new Vector2(x, y), Vector2.Zero, 0, 0, new Buttons[0]);
            Run(seconds);
            _pad = new GamePadState();
            Run(ProcessList.TickSeconds);
        }

        static List<string> HudTexts()
        {
            return CampaignView.Instance.GetChildren().OfType<GUIText>().Select(t => t.Text).ToList();
        }

        static T2DSceneObject Cursor()
        {
            return (T2DSceneObject)((ActiveAbility)BasicController.Instance.ControlledItem).Owner;
        }

        [Fact]
        public void XUsesTheAvatarsAbilityAndBAndYSwapInTheAllies()
        {
            Level(CharacterNames.Cassandra, CharacterNames.John, CharacterNames.Steve, new[] { new Vector2(0, 80) },
                Active(CharacterNames.Steve, 0, 20, new SteveActive { ExplosionSprite = new T2DAnimatedSprite { IsTemplate = true } }));
            Assert.Contains("Balloon", HudTexts());
            Assert.Contains("Med Friction", HudTexts());

            Press(Buttons.B);
            Assert.Equal(CharacterNames.John, MainAvatar.Instance.MainAvatarName);
            Assert.Equal(CharacterNames.Cassandra, CharacterSwapper.CharSwapperB.NextCharacter);
            Press(Buttons.Y);
            Assert.Equal(CharacterNames.Steve, MainAvatar.Instance.MainAvatarName);
            Assert.Equal(CharacterNames.John, CharacterSwapper.CharSwapperY.NextCharacter);
            Assert.Contains("Warhead", HudTexts());
            Assert.DoesNotContain("Balloon", HudTexts());

            Press(Buttons.X);
            Assert.True(ActiveAbility.IsActive);
            T2DSceneObject cursor = Cursor();
            Assert.IsType<SteveActive>(BasicController.Instance.ControlledItem);
            Stick(1, 0, 0.5f);
            Assert.InRange(cursor.Position.X, 70, 80);   // the stick drives the cursor at 150 units a second

            Press(Buttons.B);                            // B cancels the ability rather than swapping
            Assert.False(cursor.IsRegistered);
            Assert.False(ActiveAbility.IsActive);
            Assert.Equal(CharacterNames.Steve, MainAvatar.Instance.MainAvatarName);
            Assert.Equal(2, RequirementComponent.Instance.NumPowersYouCanUse);
            Assert.IsType<ControllablePiece>(BasicController.Instance.ControlledItem);
        }
    }
}
