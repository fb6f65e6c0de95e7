using System.Collections.Generic;
using Ape.Physics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using StarterGame2D.Ape.gameParticles;
using Xunit;

namespace Game.Tests
{
    public class ApePhysicsTests
    {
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
            T2DSceneObject point = new T2DSceneObject { Position = new Vector2(x, y) };
            point.Components.AddComponent(new CircleParticle { Radius = radius, IsFixed = isFixed });
            TorqueObjectDatabase.Instance.Register(point);
            return point;
        }

        static void Ticks(int n)
        {
            for (int i = 0; i < n; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
        }

        [Fact]
        public void OverlappingCirclesArePushedApart()
        {
            StartClean();
            T2DSceneObject a = Point(0, 0, 2, false), b = Point(3, 0, 2, false);
            Ticks(10);
            Assert.True(Vector2.Distance(a.Position, b.Position) >= 3.99f);
            Assert.True(a.Position.X < 0 && b.Position.X > 3);
            Assert.Equal(0, a.Position.Y, 3);
        }

        [Fact]
        public void FixedParticleStaysWhileTheFreeOneIsPushedOut()
        {
            StartClean();
            T2DSceneObject wall = Point(0, 0, 2, true), ball = Point(3, 0, 2, false);
            wall.Components.FindComponent<CircleParticle>().AdditionalForces = new Vector2(0, 500);
            Ticks(10);
            Assert.Equal(Vector2.Zero, wall.Position);
            Assert.True(ball.Position.X >= 3.99f);
        }

        [Fact]
        public void SpringPullsItsFreeEndBackToTheRestLength()
        {
            StartClean();
            T2DSceneObject anchor = Point(0, 0, 1, true), end = Point(10, 0, 1, false);
            T2DSceneObject spring = new T2DSceneObject { Size = new Vector2(4, 1) };
            spring.Components.AddComponent(new SpringConstraint { Particle1 = anchor, Particle2 = end, Stiffness = .5f });
            spring.Components.AddComponent(new SpringConstraintParticle());
            TorqueObjectDatabase.Instance.Register(spring);

            end.Components.FindComponent<CircleParticle>().setpx(16);
            end.Components.FindComponent<CircleParticle>().setpy(8);
            Ticks(120);
            Assert.Equal(10, Vector2.Distance(anchor.Position, end.Position), 1);
            Assert.Equal(Vector2.Zero, anchor.Position);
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
            body.LinkPoints.AddLinkPoint("LinkPoint1", new Vector2(-1, 0), 0);
            body.LinkPoints.AddLinkPoint("LinkPoint2", new Vector2(1, 0), 0);
            body.LinkPoints.AddLinkPoint("LinkPoint3", new Vector2(0, 1), 0);
            body.Components.AddComponent(new PointedObjectParticle { PointTemplate = pointTemplate, SpringTemplate = springTemplate, NumberOfPoints = 3 });
            TorqueObjectDatabase.Instance.Register(body);

            Ticks(60);
            List<Vector2> points = new List<Vector2>();
            foreach (T2DSceneObject o in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
                if (o.Components.FindComponent<CircleParticle>() != null) points.Add(o.Position);
            Assert.Equal(new[] { new Vector2(-2, 0), new Vector2(2, 0), new Vector2(0, 2) }, points);
        }
    }
}
