// Stand-in for Farseer Physics (FarseerGames.FarseerPhysics): the simulator that the Torque X Farseer components
// share. It hands the physics on to an Aether.Physics2D world, stepped once per engine tick (not while the game is
// paused). Scene units are scaled by Scale into the world's metres; each body has mass 1, so game impulses and
// spring constants act in scene units as they are. Before a step, moves and velocity changes that the game made
// on a scene object flow into its body; after it, positions, rotations and velocities flow back.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.FarseerEngine;
using FarseerGames.FarseerPhysics.Collisions;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using nkast.Aether.Physics2D.Common;
using Manifold = nkast.Aether.Physics2D.Collision.Manifold;

namespace FarseerGames.FarseerPhysics
{
    public partial class PhysicsSimulator
    {
        /// <summary>World metres per scene unit: a 20-unit piece is a 2 m box, gravity 24 units/s² is 2.4 m/s².</summary>
        internal const float Scale = 0.1f;

        internal readonly World World = new World(Vector2.Zero);
        readonly List<SceneBody> _bodies = new List<SceneBody>();
        readonly List<Action> _deferred = new List<Action>();
        internal readonly List<FSLinearSpringComponent> Springs = new List<FSLinearSpringComponent>();
        readonly Dictionary<Contact, bool> _calledThisStep = new Dictionary<Contact, bool>();

        internal PhysicsSimulator()
        {
            // Step after the engine's own scene-object pass, which is set up by T2DSceneObject's type constructor.
            RuntimeHelpers.RunClassConstructor(typeof(T2DSceneObject).TypeHandle);
            ProcessList.EngineTick += _Tick;
            World.ContactManager.PreSolve += _PreSolve;
        }

        /// <summary>Gravity in scene units per second squared.</summary>
        public Vector2 Gravity
        {
            get { return World.Gravity / Scale; }
            set { World.Gravity = value * Scale; }
        }

        /// <summary>Removes every body, geometry and spring from the world (gravity stays).</summary>
        public void Clear()
        {
            Run(() =>
            {
                foreach (SceneBody b in _bodies) b.Body = null;
                _bodies.Clear();
                World.Clear();
            });
        }

        /// <summary>Runs the change now, or after the step when the world is stepping (collision delegates).</summary>
        internal void Run(Action change)
        {
            if (World.IsLocked) _deferred.Add(change); else change();
        }

        /// <summary>A body for the object, made now or after the step; created is called with it once it exists.</summary>
        internal SceneBody AddBody(T2DSceneObject obj, bool dynamic, Action<SceneBody> created)
        {
            SceneBody sb = new SceneBody(obj, dynamic);
            Run(() =>
            {
                sb.Body = World.CreateBody(obj.Position * Scale, MathHelper.ToRadians(obj.Rotation),
                                           dynamic ? BodyType.Dynamic : BodyType.Static);
                sb.Body.Tag = sb;
                if (dynamic)
                {
                    sb.Body.LinearVelocity = obj.Physics.Velocity * Scale;
                    sb.Body.AngularVelocity = MathHelper.ToRadians(obj.Physics.AngularVelocity);
                }
                sb.Remember();
                _bodies.Add(sb);
                created(sb);
            });
            return sb;
        }

        internal void RemoveBody(SceneBody sb)
        {
            if (sb == null) return;
            Run(() =>
            {
                if (sb.Body != null && sb.Body.World == World) World.Remove(sb.Body);
                sb.Body = null;
                _bodies.Remove(sb);
            });
        }

        void _Tick(float dt)
        {
            if (ProcessList.Instance.IsPaused || dt <= 0) return;
            foreach (SceneBody sb in _bodies.ToArray())
            {
                if (!sb.Obj.IsRegistered) RemoveBody(sb);   // its object left without unregistering (a fresh start)
                else sb.Push(dt);
            }
            foreach (FSLinearSpringComponent s in Springs.ToArray()) s.Apply();
            _calledThisStep.Clear();
            World.Step(dt);
            foreach (Action a in _deferred.ToArray()) a();
            _deferred.Clear();
            foreach (SceneBody sb in _bodies.ToArray()) sb.Pull();
        }

        // Each touching contact, once a step: both geometries' delegates, as Farseer called them; a false return
        // disables the contact for this step.
        void _PreSolve(Contact contact, ref Manifold oldManifold)
        {
            bool collide;
            if (!_calledThisStep.TryGetValue(contact, out collide))
            {
                Geom a = contact.FixtureA.Tag as Geom, b = contact.FixtureB.Tag as Geom;
                collide = true;
                if (a != null && b != null)
                {
                    ContactList points = new ContactList();
                    Vector2 normal;
                    FixedArray2<Vector2> world;
                    contact.GetWorldManifold(out normal, out world);
                    for (int i = 0; i < contact.Manifold.PointCount; i++) points.Add(world[i] / Scale);
                    CollisionEventHandler ha = a.Component.OnCollision, hb = b.Component.OnCollision;
                    if (ha != null && !ha(a, b, points)) collide = false;
                    if (hb != null && !hb(b, a, points)) collide = false;
                }
                _calledThisStep[contact] = collide;
            }
            if (!collide) contact.Enabled = false;
        }
    }

    /// <summary>A scene object and its Aether body, with what was last written to the object.</summary>
    internal sealed class SceneBody
    {
        internal readonly T2DSceneObject Obj;
        internal readonly bool Dynamic;
        internal Body Body;
        internal bool SpeedLimit;
        Vector2 _pos, _vel;
        float _rot, _angVel;

        internal SceneBody(T2DSceneObject obj, bool dynamic) { Obj = obj; Dynamic = dynamic; }

        const float S = PhysicsSimulator.Scale;

        /// <summary>Game moves into the body. A dynamic body's object has its velocity mirrored in Physics, which
        /// the engine's own pass has just applied; only a change beyond that is a move by the game.</summary>
        internal void Push(float dt)
        {
            if (Body == null) return;
            Vector2 expected = _pos;
            float expectedRot = _rot;
            if (Dynamic)
            {
                T2DPhysicsComponent p = Obj.Physics;
                if (Obj.MountedTo == null) { expected += p.Velocity * dt; expectedRot += p.AngularVelocity * dt; }
                if (p.Velocity != _vel) Body.LinearVelocity = p.Velocity * S;
                if (p.AngularVelocity != _angVel) Body.AngularVelocity = MathHelper.ToRadians(p.AngularVelocity);
            }
            if (Vector2.DistanceSquared(Obj.Position, expected) > 1e-6f || Math.Abs(Obj.Rotation - expectedRot) > 1e-3f)
            {
                // Where the game put it, less the engine pass's own move, which the body's step makes again.
                Body.SetTransform((Obj.Position - expected + _pos) * S, MathHelper.ToRadians(Obj.Rotation - expectedRot + _rot));
                Body.Awake = true;
                if (!Dynamic) Remember();
            }
        }

        /// <summary>The body's position, rotation and velocity back to the scene object.</summary>
        internal void Pull()
        {
            if (Body == null || !Dynamic) return;
            float top = FSBodyComponent.MaxSpeed * S;
            if (SpeedLimit && Body.LinearVelocity.LengthSquared() > top * top)
                Body.LinearVelocity = Vector2.Normalize(Body.LinearVelocity) * top;
            Obj.Position = Body.Position / S;
            float deg = MathHelper.ToDegrees(Body.Rotation) % 360f;
            Obj.Rotation = deg < 0 ? deg + 360f : deg;
            T2DPhysicsComponent p = Obj.Physics;
            p.Velocity = Body.LinearVelocity / S;
            p.AngularVelocity = MathHelper.ToDegrees(Body.AngularVelocity);
            Remember();
        }

        internal void Remember()
        {
            _pos = Obj.Position;
            _rot = Obj.Rotation;
            if (!Dynamic) return;
            T2DPhysicsComponent p = Obj.Physics;
            _vel = p.Velocity;
            _angVel = p.AngularVelocity;
        }
    }
}
