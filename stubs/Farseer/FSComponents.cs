// Stand-in for Torque X's Farseer components (GarageGames.Torque.FarseerEngine): on register a body component makes
// a dynamic body for its scene object, a geometry component a box fixture of the object's size on it (an object
// with a geometry but no body component is static ground), a linear spring component a spring to another object's
// body, and the manager component sets the world's gravity. The world is FSPhysicsSwitchboard.SimulatorInstance.
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Materials;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using nkast.Aether.Physics2D.Dynamics;

namespace GarageGames.Torque.FarseerEngine
{
    public static partial class FSPhysicsSwitchboard
    {
        static readonly PhysicsSimulator _simulator = new PhysicsSimulator();

        public static PhysicsSimulator SimulatorInstance { get { return _simulator; } }
    }

    /// <summary>Holds the world's gravity (scene units per second squared); it sits on the object named "FSManager".</summary>
    public partial class FSPhysicsManagerComponent : TorqueComponent
    {
        Vector2 _gravity;

        public Vector2 Gravity
        {
            get { return _gravity; }
            set { _gravity = value; if (Registered) FSPhysicsSwitchboard.SimulatorInstance.Gravity = value; }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            FSPhysicsSwitchboard.SimulatorInstance.Gravity = _gravity;
            return true;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((FSPhysicsManagerComponent)obj).Gravity = Gravity;
        }
    }

    /// <summary>The dynamic body of a scene object (mass 1). Velocities and impulses are in scene units.</summary>
    public partial class FSBodyComponent : TorqueComponent
    {
        /// <summary>Top speed, in scene units per second, while SpeedLimit is on.</summary>
        internal const float MaxSpeed = 300f;
        const float S = PhysicsSimulator.Scale;

        internal SceneBody SceneBody;
        bool _speedLimit = true;

        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }
        public TorqueComponentContainer Components { get { return Owner != null ? Owner.Components : null; } }
        public Vector2 Position { get { return SceneObject != null ? SceneObject.Position : Vector2.Zero; } }
        public RenderMaterial ShapeMaterial { get; set; }

        public bool SpeedLimit
        {
            get { return _speedLimit; }
            set { _speedLimit = value; if (SceneBody != null) SceneBody.SpeedLimit = value; }
        }

        Body _Body { get { return SceneBody != null ? SceneBody.Body : null; } }

        public Vector2 LinearVelocity
        {
            get { return _Body != null ? _Body.LinearVelocity / S : Vector2.Zero; }
            set { if (_Body != null) _Body.LinearVelocity = value * S; }
        }

        public void ApplyImpulse(Vector2 impulse)
        {
            if (_Body != null) _Body.ApplyLinearImpulse(impulse * S);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;
            SceneBody = FSPhysicsSwitchboard.SimulatorInstance.AddBody((T2DSceneObject)owner, true, sb =>
            {
                foreach (TorqueComponent c in owner.Components)
                    if (c is FSGeomComponent) ((FSGeomComponent)c).AttachTo(sb);
            });
            SceneBody.SpeedLimit = _speedLimit;
            return true;
        }

        protected override void _OnUnregister()
        {
            FSPhysicsSwitchboard.SimulatorInstance.RemoveBody(SceneBody);
            SceneBody = null;
            base._OnUnregister();
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            FSBodyComponent b = (FSBodyComponent)obj;
            b.SpeedLimit = SpeedLimit;
            b.ShapeMaterial = ShapeMaterial;
        }
    }

    /// <summary>A box fixture of the scene object's size, with friction, restitution and a collision delegate.</summary>
    public partial class FSGeomComponent : TorqueComponent
    {
        const float S = PhysicsSimulator.Scale;

        float _friction = 0.2f, _restitution;
        Fixture _fixture;
        SceneBody _on, _ownStatic;
        bool _live;

        public FSGeomComponent() { Geom = new Geom(this); }

        internal Geom Geom { get; private set; }

        /// <summary>Called with this geometry first while it touches another (scene data names one of the game's delegates).</summary>
        public CollisionEventHandler OnCollision { get; set; }

        public float FrictionCoefficient
        {
            get { return _friction; }
            set { _friction = value; if (_fixture != null) _fixture.Friction = value; }
        }

        public float RestitutionCoefficient
        {
            get { return _restitution; }
            set { _restitution = value; if (_fixture != null) _fixture.Restitution = value; }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;
            _live = true;
            FSBodyComponent body = owner.Components.FindComponent<FSBodyComponent>();
            if (body == null)
                _ownStatic = FSPhysicsSwitchboard.SimulatorInstance.AddBody((T2DSceneObject)owner, false, AttachTo);
            else if (body.SceneBody != null && body.SceneBody.Body != null)
                AttachTo(body.SceneBody);
            return true;
        }

        internal void AttachTo(SceneBody sb)
        {
            if (!_live || _fixture != null || sb.Body == null) return;
            Vector2 size = ((T2DSceneObject)Owner).Size * S;
            float w = Math.Max(Math.Abs(size.X), 0.01f), h = Math.Max(Math.Abs(size.Y), 0.01f);
            _fixture = sb.Body.CreateRectangle(w, h, 1f / (w * h), Vector2.Zero);
            _fixture.Tag = Geom;
            _fixture.Friction = _friction;
            _fixture.Restitution = _restitution;
            _on = sb;
        }

        protected override void _OnUnregister()
        {
            _live = false;
            if (_ownStatic != null) FSPhysicsSwitchboard.SimulatorInstance.RemoveBody(_ownStatic);
            else if (_fixture != null)
            {
                Fixture f = _fixture;
                SceneBody on = _on;
                FSPhysicsSwitchboard.SimulatorInstance.Run(() => { if (on.Body != null && f.Body == on.Body) on.Body.Remove(f); });
            }
            _fixture = null;
            _on = _ownStatic = null;
            base._OnUnregister();
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            FSGeomComponent g = (FSGeomComponent)obj;
            g.FrictionCoefficient = FrictionCoefficient;
            g.RestitutionCoefficient = RestitutionCoefficient;
            g.OnCollision = OnCollision;
        }
    }

    /// <summary>A linear spring from a point on this object's body to a point on Body's (or to Body itself when it
    /// has no physics body). Attach points are offsets from each object's centre in its own frame, in scene units.</summary>
    public partial class FSLinearSpringComponent : TorqueComponent
    {
        const float S = PhysicsSimulator.Scale;
        /// <summary>Force per unit of closing speed along the spring, so that a balloon comes to rest.</summary>
        const float DampingConstant = 1f;

        public Vector2 AttachPoint1 { get; set; }
        public Vector2 AttachPoint2 { get; set; }
        public float RestLength { get; set; }
        public float SpringConstant { get; set; }
        public T2DSceneObject Body { get; set; }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;
            FSPhysicsSwitchboard.SimulatorInstance.Springs.Add(this);
            return true;
        }

        protected override void _OnUnregister()
        {
            FSPhysicsSwitchboard.SimulatorInstance.Springs.Remove(this);
            base._OnUnregister();
        }

        /// <summary>Before a step: the spring force k * stretch plus damping, on both ends (world units).</summary>
        internal void Apply()
        {
            if (Body == null || !Body.IsRegistered) return;
            Body a, b;
            Vector2 pa, pb, va, vb;
            _End((T2DSceneObject)Owner, AttachPoint1, out a, out pa, out va);
            _End(Body, AttachPoint2, out b, out pb, out vb);
            if (a == null && b == null) return;
            Vector2 d = pb - pa;
            float len = d.Length();
            if (len < 1e-5f) return;
            Vector2 dir = d / len;
            Vector2 force = dir * (SpringConstant * (len - RestLength * S) + DampingConstant * Vector2.Dot(vb - va, dir));
            if (a != null) a.ApplyForce(force, pa);
            if (b != null) b.ApplyForce(-force, pb);
        }

        static void _End(T2DSceneObject obj, Vector2 attach, out Body body, out Vector2 point, out Vector2 velocity)
        {
            FSBodyComponent fs = obj.Components.FindComponent<FSBodyComponent>();
            body = fs != null && fs.SceneBody != null ? fs.SceneBody.Body : null;
            if (body != null)
            {
                point = body.GetWorldPoint(attach * S);
                velocity = body.GetLinearVelocityFromWorldPoint(point);
            }
            else
            {
                point = (obj.Position + T2DVectorUtil.Rotate(attach, obj.Rotation)) * S;
                velocity = Vector2.Zero;
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            FSLinearSpringComponent s = (FSLinearSpringComponent)obj;
            s.AttachPoint1 = AttachPoint1; s.AttachPoint2 = AttachPoint2;
            s.RestLength = RestLength; s.SpringConstant = SpringConstant; s.Body = Body;
        }
    }
}
