// Stand-in for the Torque X engine: the 2D scene object's components (physics velocity, link points, light).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.T2D
{
    public partial class T2DPhysicsComponent : TorqueComponent
    {
        public Vector2 Velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        public float AngularVelocity { get; set; }
        /// <summary>Adds the impulse to the velocity (the stand-in's objects have unit mass).</summary>
        public void ApplyImpulse(Vector2 impulse) { Velocity += impulse; }

        /// <summary>
        /// Copies only the two velocities, the only physics state this stub keeps. Torque X's
        /// physics component also holds and copies its other settings, such as mass.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            T2DPhysicsComponent p = (T2DPhysicsComponent)obj;
            p.Velocity = Velocity; p.AngularVelocity = AngularVelocity;
        }
    }

    public partial class T2DLinkPointComponent : TorqueComponent
    {
        struct LinkPoint { public Vector2 Position; public float Rotation; }
        readonly Dictionary<string, LinkPoint> _points = new Dictionary<string, LinkPoint>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Position in object space (-1..1 across the size), rotation in degrees.</summary>
        public void AddLinkPoint(string name, Vector2 position, float rotation)
        {
            lock (_points) _points[name] = new LinkPoint { Position = position, Rotation = rotation };
        }

        public bool GetLinkPoint(string name, out Vector2 position, out float rotation)
        {
            LinkPoint p = new LinkPoint();
            bool found;
            lock (_points) found = name != null && _points.TryGetValue(name, out p);
            position = p.Position; rotation = p.Rotation;
            return found;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            T2DLinkPointComponent l = (T2DLinkPointComponent)obj;
            lock (_points) foreach (KeyValuePair<string, LinkPoint> kv in _points) l._points[kv.Key] = kv.Value;
        }
    }

    public partial class T2DLightComponent : TorqueComponent
    {
        public bool IsEnabled { get; set; } = true;

        public override void CopyTo(TorqueComponent obj) { base.CopyTo(obj); ((T2DLightComponent)obj).IsEnabled = IsEnabled; }
    }
}
