/*
 * Drives the Farseer physics integration through whole game ticks. Each test calls StartClean,
 * which resets the game, empties the shared simulator, replaces the controller singleton and
 * registers a manager object named FSManager that sets gravity to 24 units/s² downward. Box then
 * builds and registers scene objects with a box geometry and, when asked, a body, plus any extra
 * components. Run turns seconds into ticks, and the tests check positions, velocities and the
 * effects of the kill-zone and win-zone collision callbacks.
 */
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.FarseerEngine;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using Microsoft.Xna.Framework;
using SaveTheCore;
using Xunit;

namespace Game.Tests
{
    public class FarseerPhysicsTests
    {
        /// <summary>
        /// Clears state shared by the whole test run, so bodies and pieces from an earlier test
        /// cannot fall into this one.
        /// </summary>
        static void StartClean()
        {
            TheGame.StartClean();
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            BasicController.Instance = new BasicController();
            T2DSceneObject manager = new T2DSceneObject();
            manager.Components.AddComponent(new FSPhysicsManagerComponent { Gravity = new Vector2(0, 24) });
            Assert.True(TorqueObjectDatabase.Instance.Register(manager));
            manager.Name = "FSManager";
        }

        /// <summary>A scene object with a box geometry; with a body it falls, without one it is fixed ground.</summary>
        static T2DSceneObject Box(T2DSceneObject obj, Vector2 position, Vector2 size, bool body, params TorqueComponent[] more)
        {
            obj.Position = position;
            obj.Size = size;
            if (body) obj.Components.AddComponent(new FSBodyComponent());
            foreach (TorqueComponent c in more) obj.Components.AddComponent(c);
            Assert.True(TorqueObjectDatabase.Instance.Register(obj));
            return obj;
        }

        /// <summary>
        /// Truncates to whole ticks, so a duration that is not a multiple of the tick length runs
        /// slightly short.
        /// </summary>
        static void Run(float seconds)
        {
            TheGame.Ticks((int)(seconds / ProcessList.TickSeconds));
        }

        [Fact]
        public void PieceFallsUnderGravityOntoTheKillZoneAndIsKilled()
        {
            StartClean();
            // Fixed kill zone: centre at y 100 and height 20, so its top edge is at 90. The
            // piece's bottom starts at 10, which leaves 80 units to fall.
            Box(new T2DSceneObject(), new Vector2(0, 100), new Vector2(400, 20), false,
                new FSGeomComponent { OnCollision = ControllablePiece.OnCollisionDelegateKillZone });
            T2DSceneObject piece = Box(new T2DAnimatedSprite(), Vector2.Zero, new Vector2(20, 20), true,
                new FSGeomComponent(), new ControllablePiece());
            ControllablePiece cp = piece.Components.FindComponent<ControllablePiece>();

            Run(1f);   // half of 24 units/s² over one second: 12 units down, moving at 24 units/s
            Assert.InRange(piece.Position.Y, 11f, 13f);
            Assert.InRange(piece.Components.FindComponent<FSBodyComponent>().LinearVelocity.Y, 23f, 25f);
            Assert.True(piece.IsRegistered);

            Run(2f);   // its bottom reaches the kill zone's top (80 units down) after about 2.6 s
            Assert.False(piece.IsRegistered);
            // Being killed also takes the piece out of the static list of live pieces, not only
            // out of the object database.
            Assert.DoesNotContain(cp, ControllablePiece.Pieces);
        }

        [Fact]
        public void CoreThatLandsOnAPieceWinsOnceItHasRested()
        {
            StartClean();
            // A fresh score singleton, so the 1000 checked below comes from this test alone.
            ScoreComponent.Instance = new ScoreComponent();
            Box(new T2DSceneObject(), new Vector2(0, 100), new Vector2(400, 20), false, new FSGeomComponent());
            // Piece spans y 70 to 90 and rests on the ground's top at 90.
            Box(new T2DAnimatedSprite(), new Vector2(0, 80), new Vector2(40, 20), true,
                new FSGeomComponent(), new ControllablePiece());
            // The core's bottom starts at 50, 20 units above the piece's top at 70. Half of 24
            // times t² equal to 20 gives t ≈ 1.29 s.
            T2DSceneObject core = Box(new T2DAnimatedSprite(), new Vector2(0, 40), new Vector2(20, 20), true,
                new FSGeomComponent { OnCollision = CorePieceComponent.OnCollisionDelegateWinZone },
                new CorePieceComponent { WinExplosionTemplate = new T2DAnimatedSprite { IsTemplate = true } });

            Run(1.5f);   // lands on the piece after about 1.3 s
            Assert.True(core.IsRegistered);
            // Resting centre: the piece's top at 70 minus half the core's height of 20 gives 60.
            Assert.InRange(core.Position.Y, 59f, 61f);

            Run(1.5f);   // has rested on the piece for more than a second
            // The core was still registered at 1.5 s after landing near 1.3 s. By 3 s it has
            // rested long enough for the win callback to remove it, score 1000 and register
            // CampaignWinSequence.
            Assert.False(core.IsRegistered);
            Assert.Equal(1000, ScoreComponent.Instance.Score);
            Assert.NotNull(TorqueObjectDatabase.Instance.FindObject("CampaignWinSequence"));
        }
    }
}
