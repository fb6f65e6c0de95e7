/*
 * Checks visual effects on a freshly started game: a destroyed piece that comes back as a rising
 * ghost, a wisp that moves to a piece's aim point, wisp lights that track the red wisp and leave
 * with it, and a beam particle that runs along a beam and ends. StartClean runs first in every
 * test. It resets the game, the physics simulator, the controller and the static ghost-background
 * and wisp-light references, then registers a zero-gravity physics manager named "FSManager".
 * TheGame.Ticks runs 60 ticks per second, as the ghost's 20 s lifetime check shows.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using Lordato.GhostBackground;
using Lordato.Globals;
using Lordato.Lighting;
using Lordato.particles;
using Microsoft.Xna.Framework;
using SaveTheCore;
using TalbeRix.Utils;
using Xunit;

namespace Game.Tests
{
    public class EffectsJobTests
    {
        static void StartClean()
        {
            TheGame.StartClean();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            BasicController.Instance = new BasicController();
            GhostBackground.Instance = null;
            WispLighting.RedWisp = WispLighting.BlueWisp = null;
            T2DSceneObject manager = new T2DSceneObject { Name = "FSManager" };
            manager.Components.AddComponent(new FSPhysicsManagerComponent { Gravity = Vector2.Zero });
            TorqueObjectDatabase.Instance.Register(manager);
        }

        /// <summary>
        /// Components are added before registration; a failed Register stops the test here rather
        /// than at a later, less clear assert.
        /// </summary>
        static T2DSceneObject Register(T2DSceneObject obj, params TorqueComponent[] components)
        {
            foreach (TorqueComponent c in components) obj.Components.AddComponent(c);
            Assert.True(TorqueObjectDatabase.Instance.Register(obj));
            return obj;
        }

        /// <summary>
        /// Builds a 10 by 10 sprite whose physics body carries a render material of the given name;
        /// the tests use "smallRect" and "miniBullet".
        /// </summary>
        static T2DSceneObject Piece(Vector2 position, string material, params TorqueComponent[] more)
        {
            T2DAnimatedSprite piece = new T2DAnimatedSprite { Position = position, Size = new Vector2(10, 10) };
            piece.Components.AddComponent(new FSBodyComponent { ShapeMaterial = new RenderMaterial { Name = material } });
            return Register(piece, more);
        }

        [Fact]
        public void DestroyedPieceRisesAsAGhostFromAnEmitPoint()
        {
            StartClean();
            // The template is never registered, so the search below finds only ghosts spawned from
            // it, not the template itself.
            T2DSceneObject ghost = new T2DSceneObject { IsTemplate = true };
            ghost.Components.AddComponent(new GhostComponent());
            Register(new T2DSceneObject(), new GhostBackground { Intermission = new Vector2(.5f, 1), MinMaxSpeed = new Vector2(10, 20),
                AngularVelocityRange = new Vector2(.25f, 1.25f), GhostSmallRect = ghost });
            TheGame.Ticks(1);
            // The piece lands in the kill zone, which kills it with its big explosion.
            Register(new T2DSceneObject { Position = new Vector2(0, 100), Size = new Vector2(400, 20) },
                new FSGeomComponent { OnCollision = ControllablePiece.OnCollisionDelegateKillZone });
            T2DSceneObject piece = Piece(new Vector2(0, 88), "smallRect", new FSGeomComponent(),
                new ControllablePiece { BigExplosionTemplate = new T2DSceneObject { IsTemplate = true } });

            TheGame.Ticks(70);
            Assert.False(piece.IsRegistered);
            // The ghost waits for the emit points (none yet).
            Register(new T2DSceneObject { Name = "GhostEmit1", Position = new Vector2(-50, 0) });
            Register(new T2DSceneObject { Name = "GhostEmit2", Position = new Vector2(50, 0) });
            List<T2DSceneObject> ghosts = null;
            // Polls one tick at a time, up to 70 ticks, and stops at the first tick where any
            // registered object carries a GhostComponent.
            for (int i = 0; i < 70 && (ghosts == null || ghosts.Count == 0); i++)
            {
                TheGame.Ticks(1);
                ghosts = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().FindAll(o => o.Components.FindComponent<GhostComponent>() != null);
            }
            TheGame.Ticks(30);
            Assert.Single(ghosts);
            Assert.Contains(ghosts[0].Position.X, new[] { -50f, 50f });
            // The 30 ticks are half a second, so at 10 to 20 units/s the ghost has moved about 5
            // to 10 units toward negative Y from its emit point at Y 0.
            Assert.InRange(ghosts[0].Position.Y, -20, -1);   // rising at 10 to 20 units/s
            Assert.True(ghosts[0].IsPersistent);
            TheGame.Ticks(20 * 60);
            Assert.False(ghosts[0].IsRegistered);   // gone after its 20 s
        }

        [Fact]
        public void WispLeadsToTheShapesAimPoint()
        {
            StartClean();
            T2DSceneObject piece = Piece(new Vector2(40, 20), "miniBullet", new ControllablePiece { FirstPiece = true });
            T2DSceneObject wisp = Register(new T2DSceneObject(), new RedWisp());
            TheGame.Ticks(60);
            // 0.318621 × 5 = 1.593105, so the expected point is (40, 18.406895); the comparison is
            // exact, so any drift fails it.
            Assert.Equal(new Vector2(40, 20 - 0.318621f * 5), wisp.Position);   // LinkPoint2, added for the mini bullet
        }

        [Fact]
        public void WispLightFollowsTheRedWispInTheBackgroundAndLeavesWithIt()
        {
            StartClean();
            // Starts disabled, so the assert below shows that the red wisp light switched it on.
            T2DLightComponent light = new T2DLightComponent { IsEnabled = false };
            T2DSceneObject red = Register(new T2DSceneObject(), light, new WispLighting { IsRedWisp = true });
            T2DSceneObject blue = Register(new T2DSceneObject(), new T2DLightComponent(), new WispLighting());
            T2DSceneObject template = new T2DSceneObject { IsTemplate = true };
            template.Components.AddComponent(new T2DLightComponent());
            template.Components.AddComponent(new WispLighting { IsRedWisp = true });
            T2DSceneObject redClone = Register((T2DSceneObject)template.Clone());
            T2DSceneObject wisp = Register(new T2DSceneObject(), new RedWisp());
            Register(new T2DAnimatedSprite(), new MainAvatar { MainAvatarName = Characters.CharacterNames.Cassandra });
            StartUtils.startGameOnePlayer(null);   // the scenes are loaded: the level starts
            TheGame.Ticks(30);
            Assert.True(light.IsEnabled);
            // The red light sits at a quarter of the wisp's position shifted by −1050 in Y: a wisp
            // at (40, 20) would put it at (10, −1045).
            Assert.True(Vector2.Distance(wisp.Position / 4 + new Vector2(0, -1050), red.Position) < .5f);
            Assert.Equal(LordatoGlobals.offScreen, blue.Position);   // no blue wisp (Gertrude's) about
            Assert.Equal(red.Position, redClone.Position);   // a red wisp light cloned from a template

            wisp.MarkForDelete = true;
            TheGame.Ticks(2);
            Assert.Equal(LordatoGlobals.offScreen, red.Position);
        }

        [Fact]
        public void BeamParticleRunsAlongTheBeamEdgeAndEnds()
        {
            StartClean();
            T2DSceneObject beam = new T2DSceneObject { Position = new Vector2(100, 50), Rotation = 90, Size = new Vector2(10, 40) };
            T2DSceneObject template = new T2DSceneObject { Size = new Vector2(2, 2), IsTemplate = true };
            template.Components.AddComponent(new BeamParticleComponent { BeamObject = beam, SpeedMinMax = new Vector2(2, 2),
                BeamPositionEnum = BeamParticleComponent.BeamPosition.Left });
            // As PelverenActive.CreateParticle makes each one.
            T2DSceneObject particle = template.Clone() as T2DSceneObject;
            particle.Position = new Vector2(100, 50);
            Register(particle);

            TheGame.Ticks(3);   // a tenth along, from the beam's front (its rotation) to its back, 4 units off its middle
            Assert.Equal(270, particle.Rotation);
            Assert.True(Vector2.Distance(new Vector2(116, 54), particle.Position) < .01f);
            // From tick 3 to tick 15 the particle goes from X 116 to X 100, 16 units in 12 ticks;
            // at that rate it started at X 120, half the beam's 40 length ahead of its centre, and
            // reaches X 80, the back, at tick 30.
            TheGame.Ticks(12);
            Assert.True(Vector2.Distance(new Vector2(100, 54), particle.Position) < .01f);
            TheGame.Ticks(16);
            // This check falls on tick 31, one past that end.
            Assert.False(particle.IsRegistered);
        }
    }
}
