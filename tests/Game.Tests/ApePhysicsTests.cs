/*
 * Exercises the Ape particle physics that ApeDriver steps inside the Torque tick loop. Its shapes
 * are circles, fixed boxes, a wheel, springs, and multi-point bodies built from point and spring
 * templates. Every test starts with StartClean, builds its particles as scene objects with
 * components, runs a fixed number of ticks and asserts on positions, velocities and the particles
 * that remain. Bodies that make their own points and springs are deleted at the end, and no point
 * or spring may outlive its body. The last test ties a Farseer-driven piece to an Ape rope through
 * a balloon.
 */
using System.Collections.Generic;
using Ape.Physics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using StarterGame2D.Ape.gameParticles;
using Xunit;
using GarageGames.Torque.FarseerEngine;
using SaveTheCore;

namespace Game.Tests
{
    /// <summary>
    /// The class has no Dispose, so each test relies on StartClean alone to remove what earlier
    /// tests left behind.
    /// </summary>
    public class ApePhysicsTests
    {
        /// <summary>
        /// Empties the object database and the process list, then registers a single ApeDriver so
        /// that the particles registered afterwards have a driver in the scene.
        /// </summary>
        static void StartClean()
        {
            TorqueObjectDatabase.Instance.Clear();
            ProcessList.Instance.Clear();
            T2DSceneObject driver = new T2DSceneObject();
            driver.Components.AddComponent(new ApeDriver());
            TorqueObjectDatabase.Instance.Register(driver);
        }

        static T2DSceneObject Point(float x, float y, float radius, bool isFixed)
        {
            // The object is positioned and registered straight away, so the particle starts at (x,
            // y).
            T2DSceneObject point = new T2DSceneObject { Position = new Vector2(x, y) };
            point.Components.AddComponent(new CircleParticle { Radius = radius, IsFixed = isFixed });
            TorqueObjectDatabase.Instance.Register(point);
            return point;
        }

        [Fact]
        public void OverlappingCirclesArePushedApart()
        {
            StartClean();
            // Two circles of radius 2 at x 0 and 3 overlap by 1, since their radii sum to 4. After
            // 60 ticks they should be about 4 apart, pushed out evenly along x, and nearly at
            // rest.
            T2DSceneObject a = Point(0, 0, 2, false), b = Point(3, 0, 2, false);
            TheGame.Ticks(60);
            Assert.InRange(Vector2.Distance(a.Position, b.Position), 3.99f, 4.1f);
            Assert.True(a.Position.X < 0 && b.Position.X > 3);
            Assert.Equal(0, a.Position.Y, 3);
            Assert.True(a.Physics.Velocity.Length() < .1f && b.Physics.Velocity.Length() < .1f);
        }

        [Fact]
        public void FixedParticleStaysWhileTheFreeOneIsPushedOut()
        {
            StartClean();
            T2DSceneObject wall = Point(0, 0, 2, true), ball = Point(3, 0, 2, false);
            // A force applied to a fixed particle must not move it; only the free ball gives way,
            // ending at least the 4-unit sum of radii away.
            wall.Components.FindComponent<CircleParticle>().AdditionalForces = new Vector2(0, 500);
            TheGame.Ticks(10);
            Assert.Equal(Vector2.Zero, wall.Position);
            Assert.True(ball.Position.X >= 3.99f);
        }

        [Fact]
        public void SpringPullsItsFreeEndBackToTheRestLength()
        {
            StartClean();
            T2DSceneObject anchor = Point(0, 0, 1, true), end = Point(10, 0, 1, false);
            T2DSceneObject spring = new T2DSceneObject { Size = new Vector2(4, 1) };
            // The ends start 10 apart, and the test expects that distance back after the free end
            // is moved.
            spring.Components.AddComponent(new SpringConstraint { Particle1 = anchor, Particle2 = end, Stiffness = .5f });
            spring.Components.AddComponent(new SpringConstraintParticle());
            TorqueObjectDatabase.Instance.Register(spring);

            // Moves the free end to (16, 8), about 17.9 from the anchor. After 120 ticks the
            // spring must have pulled it back to 10, within one decimal.
            end.Components.FindComponent<CircleParticle>().setpx(16);
            end.Components.FindComponent<CircleParticle>().setpy(8);
            TheGame.Ticks(120);
            Assert.Equal(10, Vector2.Distance(anchor.Position, end.Position), 1);
            Assert.Equal(Vector2.Zero, anchor.Position);
            // The anchor is at the origin, so the spring object's expected place, the midpoint of
            // its ends, is simply half the end's position.
            Assert.True(Vector2.Distance(spring.Position, end.Position * .5f) < .1f);
        }

        [Fact]
        public void SoftBodyKeepsItsShapeThoughItsOwnPointsOverlap()
        {
            StartClean();
            T2DSceneObject pointTemplate = new T2DSceneObject();
            pointTemplate.Components.AddComponent(new CircleParticle { Radius = 2 });
            T2DSceneObject springTemplate = new T2DSceneObject { Size = new Vector2(2, 1) };
            springTemplate.Components.AddComponent(new SpringConstraint());
            springTemplate.Components.AddComponent(new SpringConstraintParticle());
            T2DSceneObject body = new T2DSceneObject { Size = new Vector2(4, 4) };
            body.Components.AddComponent(new T2DLinkPointComponent());
            // The link points are in half-size units of the 4 by 4 body, so (-1, 0), (1, 0) and
            // (0, 1) become (-2, 0), (2, 0) and (0, 2), as asserted below.
            body.LinkPoints.AddLinkPoint("LinkPoint1", new Vector2(-1, 0), 0);
            body.LinkPoints.AddLinkPoint("LinkPoint2", new Vector2(1, 0), 0);
            body.LinkPoints.AddLinkPoint("LinkPoint3", new Vector2(0, 1), 0);
            body.Components.AddComponent(new PointedObjectParticle { PointTemplate = pointTemplate, SpringTemplate = springTemplate, NumberOfPoints = 3 });
            TorqueObjectDatabase.Instance.Register(body);

            // Points of radius 2 at those places overlap: (-2, 0) and (0, 2) are about 2.83 apart,
            // less than 4. They must not push each other, so after 60 ticks they are exactly where
            // they started.
            TheGame.Ticks(60);
            List<Vector2> points = new List<Vector2>();
            foreach (T2DSceneObject o in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
                if (o.Components.FindComponent<CircleParticle>() != null) points.Add(o.Position);
            Assert.Equal(new[] { new Vector2(-2, 0), new Vector2(2, 0), new Vector2(0, 2) }, points);

            // Deleting the body must remove every point and spring it created within two ticks.
            body.MarkForDelete = true;
            TheGame.Ticks(2);
            Assert.Empty(Having<CircleParticle>());
            Assert.Empty(Having<SpringConstraint>());
        }

        static T2DSceneObject Floor(float y)
        {
            // A fixed box 4 high centred at y, so its top edge is at y - 2.
            T2DSceneObject floor = new T2DSceneObject { Position = new Vector2(0, y), Size = new Vector2(200, 4) };
            floor.Components.AddComponent(new RectangleParticle { IsFixed = true });
            TorqueObjectDatabase.Instance.Register(floor);
            return floor;
        }

        static T2DSceneObject SpringTemplate()
        {
            // Neither end is set here; the caller or the body that clones the template fills in
            // Particle1 and Particle2.
            T2DSceneObject spring = new T2DSceneObject { Size = new Vector2(2, 1) };
            spring.Components.AddComponent(new SpringConstraint());
            spring.Components.AddComponent(new SpringConstraintParticle());
            return spring;
        }

        static List<T2DSceneObject> Having<T>() where T : TorqueComponent
        {
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().FindAll(o => o.Components.FindComponent<T>() != null);
        }

        [Fact]
        public void SpinningWheelRollsAlongTheFloor()
        {
            StartClean();
            Floor(10);
            T2DSceneObject wheel = new T2DSceneObject { Position = new Vector2(0, 5) };
            // Radius 3 at y 5 puts the wheel's bottom at 8, the top of a floor centred at 10. A
            // downward force of 100 keeps it pressed onto the floor.
            wheel.Components.AddComponent(new WheelParticle { Radius = 3, Traction = 1, AdditionalForces = new Vector2(0, 100) });
            wheel.Components.AddComponent(new RimParticle { MaxTorque = 2 });
            wheel = wheel.Clone() as T2DSceneObject;   // as a template is cloned into the scene
            TorqueObjectDatabase.Instance.Register(wheel);
            // The spin is set after registering, on the object that is actually in the scene.
            wheel.Physics.AngularVelocity = 2;
            TheGame.Ticks(120);
            Assert.True(wheel.Position.X > 2);      // the rim's slip on the contact drives it along
            Assert.Equal(5, wheel.Position.Y, 1);   // resting on the box, not through it
        }

        [Fact]
        public void SpringIsPushedOffAPegMostAtItsNearerEnd()
        {
            StartClean();
            // Two free ends 20 apart with nothing else holding them, so only the peg's contact
            // moves them.
            T2DSceneObject a = Point(-10, 0, 1, false), b = Point(10, 0, 1, false);
            T2DSceneObject spring = SpringTemplate();
            spring.Components.FindComponent<SpringConstraint>().Particle1 = a;
            spring.Components.FindComponent<SpringConstraint>().Particle2 = b;
            TorqueObjectDatabase.Instance.Register(spring);
            Point(-5, 2, 2, true);   // overlaps the spring a quarter along it, away from both ends
            TheGame.Ticks(10);
            // Both ends are pushed upward, toward negative y, and the end nearer the peg, a at
            // -10, moves further.
            Assert.True(a.Position.Y < b.Position.Y && b.Position.Y < 0);
            // The spring keeps its length of 20, to 0 decimals, while being pushed.
            Assert.Equal(20, Vector2.Distance(a.Position, b.Position), 0);
        }

        [Fact]
        public void SpringStruckNearItsFirstEndGivesThatEndTheContactsVelocity()
        {
            StartClean();
            // Two 1 by 1 boxes 20 apart; each is given a downward speed of 30 after it registers.
            T2DSceneObject[] ends = { new T2DSceneObject { Position = new Vector2(-10, 0), Size = new Vector2(1, 1) },
                                      new T2DSceneObject { Position = new Vector2(10, 0), Size = new Vector2(1, 1) } };
            foreach (T2DSceneObject end in ends)
            {
                end.Components.AddComponent(new RectangleParticle());   // a box keeps the velocity it is given
                TorqueObjectDatabase.Instance.Register(end);
                end.Physics.Velocity = new Vector2(0, 30);
            }
            T2DSceneObject spring = SpringTemplate();
            spring.Components.FindComponent<SpringConstraint>().Particle1 = ends[0];
            spring.Components.FindComponent<SpringConstraint>().Particle2 = ends[1];
            TorqueObjectDatabase.Instance.Register(spring);
            Point(-5, 2, 2, true);   // in the spring's way a quarter along it
            // Two ticks are enough for the spring to reach the peg but not long enough to lose the
            // far end's speed.
            TheGame.Ticks(2);
            Assert.True(ends[0].Physics.Velocity.Y < 0);    // the near end bounces off the peg
            Assert.True(ends[1].Physics.Velocity.Y > 29);   // the far end moves on
        }

        [Fact]
        public void PentagonFallsOntoTheFloorAsOneBody()
        {
            StartClean();
            Floor(30);
            T2DSceneObject pointTemplate = new T2DSceneObject();
            // Each point pushes itself down with a force of 100, which stands in for gravity; the
            // floor's top edge is at 28.
            pointTemplate.Components.AddComponent(new CircleParticle { Radius = 1, AdditionalForces = new Vector2(0, 100) });
            T2DSceneObject body = new T2DSceneObject { Size = new Vector2(20, 20) };
            body.Components.AddComponent(new T2DLinkPointComponent());
            for (int i = 0; i < 5; i++)
                body.LinkPoints.AddLinkPoint("LinkPoint" + (i + 1), T2DVectorUtil.VectorFromAngle(72 * i), 0);
            body.Components.AddComponent(new PentagonParticle { PointTemplate = pointTemplate, SpringTemplate = SpringTemplate() });
            body = body.Clone() as T2DSceneObject;   // as a template is cloned into the scene
            TorqueObjectDatabase.Instance.Register(body);
            List<T2DSceneObject> points = Having<CircleParticle>();
            // The side length is read right after registering, so the asserts can compare the
            // body's shape after the fall with its starting shape.
            float side = Vector2.Distance(points[0].Position, points[1].Position);

            TheGame.Ticks(120);
            // Ten springs join every pair of the five points, five sides plus five diagonals,
            // which holds the shape rigid.
            Assert.Equal(10, Having<SpringConstraint>().Count);
            List<float> bottom = points.ConvertAll(p => p.Position.Y).FindAll(y => y > 20);
            Assert.Equal(2, bottom.Count);
            // The bottom two points have radius 1 and rest on the floor's top at 28, so their
            // centres sit near 27.
            Assert.All(bottom, y => Assert.InRange(y, 26.9f, 27.05f));
            for (int i = 0; i < 5; i++)
                Assert.Equal(side, Vector2.Distance(points[i].Position, points[(i + 1) % 5].Position), 0);
            // A radius-1 circle projected onto the x axis spans its centre's x plus or minus 1, so
            // max is x + 1.
            Interval first = points[0].Components.FindComponent<CircleParticle>().getProjection(Vector2.UnitX);
            points[1].Components.FindComponent<CircleParticle>().getProjection(Vector2.UnitX);
            Assert.Equal(points[0].Position.X + 1, first.max);   // each point projects into its own interval

            body.MarkForDelete = true;
            TheGame.Ticks(2);
            Assert.Empty(Having<CircleParticle>());
            Assert.Empty(Having<SpringConstraint>());
        }

        [Fact]
        public void Balloon2HoldsThePieceOnItsTetheredRope()
        {
            StartClean();
            // This test also uses Farseer bodies, so the Farseer simulator must be emptied as well
            // as the Torque database.
            FSPhysicsSwitchboard.SimulatorInstance.Clear();
            // The static controller instance is set before the piece registers.
            BasicController.Instance = new BasicController();
            T2DSceneObject manager = new T2DSceneObject { Name = "FSManager" };
            // With gravity (0, 20), a free piece falls 0.5 × 20 × 2² = 40 units in 2 s, the figure
            // in the comment below.
            manager.Components.AddComponent(new FSPhysicsManagerComponent { Gravity = new Vector2(0, 20) });
            TorqueObjectDatabase.Instance.Register(manager);
            T2DAnimatedSprite piece = new T2DAnimatedSprite { Position = new Vector2(0, 50) };
            piece.Components.AddComponent(new FSBodyComponent());
            piece.Components.AddComponent(new ControllablePiece());
            TorqueObjectDatabase.Instance.Register(piece);

            // The scene's BalloonTemplate, cloned and registered as CassActive.selectA does.
            T2DSceneObject pointTemplate = new T2DSceneObject();
            pointTemplate.Components.AddComponent(new CircleParticle { Radius = 1 });
            // The tether is a copy of the rope's point with a Farseer body and linear spring
            // added; the balloon is given it as FSSpringToObject.
            T2DSceneObject tether = pointTemplate.Clone() as T2DSceneObject;
            tether.Components.AddComponent(new FSBodyComponent());
            tether.Components.AddComponent(new FSLinearSpringComponent());
            T2DSceneObject template = new T2DSceneObject { Size = new Vector2(9, 9) };
            template.Components.AddComponent(new Balloon2 { PointTemplate = pointTemplate, SpringTemplate = SpringTemplate(), FSSpringToObject = tether });
            T2DSceneObject balloon = template.Clone() as T2DSceneObject;
            // The balloon starts on the piece, so the rope begins with no slack to take up.
            balloon.Position = piece.Position;
            TorqueObjectDatabase.Instance.Register(balloon);

            TheGame.Ticks(120);   // a free piece falls 40 units in these 2 s
            List<T2DSceneObject> rope = Having<CircleParticle>();
            // A chain of 13 points needs 12 springs between neighbours.
            Assert.Equal(13, rope.Count);
            Assert.Equal(12, Having<SpringConstraint>().Count);
            // The piece drops at most 6 units instead of the free-fall 40, so the rope is holding
            // it.
            Assert.InRange(piece.Position.Y, 50, 56);
            Assert.True(Vector2.Distance(rope[12].Position, piece.Position) < 5);
            Assert.True(Vector2.Distance(rope[0].Position - new Vector2(0, 3), balloon.Position) < .1f);   // a third of its height above the rope
            // The rope's first point is between y 0 and 10, well above the piece at 50, so the
            // balloon has risen and carried the top of the rope with it.
            Assert.InRange(rope[0].Position.Y, 0, 10);
        }
    }
}
