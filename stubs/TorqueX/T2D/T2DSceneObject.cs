// Stand-in for the Torque X engine: 2D scene objects (position, size, rotation in degrees, layer, visibility,
// physics velocity, mounting on link points, cloning). Each tick a registered object moves by its velocity,
// turns by its angular velocity, and a mounted object follows its mount. Nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Util;

namespace GarageGames.Torque.T2D
{
    public interface ISceneObject2D
    {
        T2DSceneGraph SceneGraph { get; set; }
        Vector2 Position { get; set; }
    }

    public partial class T2DSceneObject : TorqueObject, ISceneObject2D
    {
        static readonly List<T2DSceneObject> _live = new List<T2DSceneObject>();

        static T2DSceneObject() { ProcessList.EngineTick += _UpdateAll; }

        public T2DSceneObject() { Size = new Vector2(10, 10); Visible = true; VisibilityLevel = 1f; TrackMountRotation = true; }

        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        /// <summary>Degrees, clockwise; 0 points up.</summary>
        public float Rotation { get; set; }
        public int Layer { get; set; }
        public bool Visible { get; set; }
        public float VisibilityLevel { get; set; }
        public bool FlipX { get; set; }
        public RenderMaterial Material { get; set; }
        public T2DSceneGraph SceneGraph { get; set; }

        /// <summary>The physics component, added on first use when the object has none.</summary>
        public T2DPhysicsComponent Physics
        {
            get
            {
                T2DPhysicsComponent p = Components.FindComponent<T2DPhysicsComponent>();
                if (p == null) { p = new T2DPhysicsComponent(); Components.AddComponent(p); }
                return p;
            }
        }

        /// <summary>The link point component; null when the object has none.</summary>
        public T2DLinkPointComponent LinkPoints { get { return Components.FindComponent<T2DLinkPointComponent>(); } }

        public void SetPosition(Vector2 position, bool resetInterpolation) { Position = position; }
        public void WarpToPosition(Vector2 position, float rotation) { Position = position; Rotation = rotation; }

        /// <summary>World position of a link point given in object space (-1..1 across the size), rotated, plus offset.</summary>
        public Vector2 GetWorldLinkPosition(Vector2 linkPosition, float rotation, Vector2 offset)
        {
            return Position + T2DVectorUtil.Rotate(linkPosition * Size * 0.5f, rotation) + offset;
        }

        #region Mounting
        T2DSceneObject _mountedTo;
        string _mountLink;
        bool _ownedByMount;

        public T2DSceneObject MountedTo { get { return _mountedTo; } }
        public bool TrackMountRotation { get; set; }
        public bool InheritMountFlip { get; set; }

        /// <summary>Mounts on the named link point of the mount ("" is its centre); owned objects die with the mount.</summary>
        public bool Mount(T2DSceneObject mount, string linkPointName, bool ownedByMount)
        {
            if (mount == null || mount == this) return false;
            _mountedTo = mount;
            _mountLink = linkPointName;
            _ownedByMount = ownedByMount;
            SnapToMount();
            return true;
        }

        public void SnapToMount()
        {
            if (_mountedTo == null) return;
            Vector2 local = Vector2.Zero;
            float rot;
            T2DLinkPointComponent lp = _mountedTo.LinkPoints;
            if (lp != null && !string.IsNullOrEmpty(_mountLink)) lp.GetLinkPoint(_mountLink, out local, out rot);
            Position = _mountedTo.GetWorldLinkPosition(local, _mountedTo.Rotation, Vector2.Zero);
            if (TrackMountRotation) Rotation = _mountedTo.Rotation;
            if (InheritMountFlip) FlipX = _mountedTo.FlipX;
        }
        #endregion

        public override bool OnRegister()
        {
            if (!base.OnRegister()) return false;
            if (SceneGraph == null) SceneGraph = TorqueObjectDatabase.Instance.CurrentSceneGraph;
            lock (_live) _live.Add(this);
            return true;
        }

        public override void OnUnregister()
        {
            lock (_live) _live.Remove(this);
            foreach (T2DSceneObject o in TorqueUtil.Snapshot(_live))
                if (o._mountedTo == this) { o._mountedTo = null; if (o._ownedByMount) o.MarkForDelete = true; }
            base.OnUnregister();
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DSceneObject o = obj as T2DSceneObject;
            if (o == null) return;
            o.Position = Position; o.Size = Size; o.Rotation = Rotation; o.Layer = Layer;
            o.Visible = Visible; o.VisibilityLevel = VisibilityLevel; o.FlipX = FlipX;
            o.Material = Material; o.SceneGraph = SceneGraph;
            o.TrackMountRotation = TrackMountRotation; o.InheritMountFlip = InheritMountFlip;
        }

        /// <summary>Per-tick engine update of this object (animated sprites add their frames).</summary>
        protected virtual void _UpdateTick(float dt)
        {
            T2DPhysicsComponent p = Components.FindComponent<T2DPhysicsComponent>();
            if (p == null || _mountedTo != null) return;
            Position += p.Velocity * dt;
            Rotation += p.AngularVelocity * dt;
        }

        /// <summary>The engine pass of each tick, also while the process list is paused: the game pauses for its
        /// explosions and win sequence and waits for their animations, and dialog boxes stay mounted.</summary>
        static void _UpdateAll(float dt)
        {
            lock (_live) _live.RemoveAll(o => !o.IsRegistered);
            List<T2DSceneObject> all = TorqueUtil.Snapshot(_live);
            foreach (T2DSceneObject o in all)
                if (o.IsRegistered) o._UpdateTick(dt);
            foreach (T2DSceneObject o in all)
                if (o.IsRegistered && o._mountedTo != null) o._FollowMount(0);
        }

        void _FollowMount(int depth)
        {
            if (depth < 8 && _mountedTo._mountedTo != null) _mountedTo._FollowMount(depth + 1);
            SnapToMount();
        }
    }
}
