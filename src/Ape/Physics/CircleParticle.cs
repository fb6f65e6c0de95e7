/*
 * Models a circular physics particle that sits on a Torque 2D scene object and takes its position
 * from that object. Its velocity is derived from how far the object moved since the last tick,
 * rather than being integrated. The projection and interval methods give the circle's extent along
 * an axis, or along X or Y. They write the result into the inherited Interval member and return
 * it. Registration seeds the previous position, which ProcessTick then keeps current.
 */
using System;
using System.Collections.Generic;
using Lordato;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;

namespace Ape.Physics
{
    [TorqueXmlSchemaType()]
    public class CircleParticle : AbstractParticle, ITickObject
    {

        #region Variables
        #region Data

        /// <summary>
        /// Radius used by every projection; it is added and subtracted around the centre, so each
        /// interval is 2 * radius wide.
        /// </summary>
        private float _radius;

        [TorqueXmlSchemaType(DefaultValue = "3")]
        public float Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        #endregion
        #endregion

        /// <summary>
        /// Projects the centre onto the axis and pads it by the radius. The axis should be unit
        /// length, because the radius is not scaled by the axis length.
        /// </summary>
        public Interval getProjection(Vector2 axis)
        {
            // Example: position (3, 4) on axis (1, 0) gives a centre of 3; with radius 3 the
            // interval is [0, 6].
            float centre = Vector2.Dot(this.SceneObject.Position , axis);
            Interval.min = centre - _radius;
            Interval.max = centre + _radius;
            return Interval;
        }

        /// <summary>
        /// Same as getProjection on the unit X axis, without the dot product.
        /// </summary>
        public Interval getIntervalX()
        {
			Interval.min = this.SceneObject.Position.X - _radius;
			Interval.max = this.SceneObject.Position.X + _radius;
            return Interval;
        }

        public Interval getIntervalY()
        {
			Interval.min = this.SceneObject.Position.Y - _radius;
			Interval.max = this.SceneObject.Position.Y + _radius;
            return Interval;
        }

        #region ITickObject Members
        /// <summary>
        /// Velocity is the displacement since the previous tick divided by dt. For example, a move
        /// from (0, 0) to (2, 0) with dt 0.5 gives (4, 0). A fixed particle reports zero.
        /// </summary>
        public override void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
            SceneObject.Physics.Velocity = IsFixed ? Vector2.Zero : (SceneObject.Position - _prev) * (1f / dt);
            // Must run after the velocity line, or the displacement would always be zero.
            _prev = SceneObject.Position;
        }
        #endregion
        #region ITickObject Members

        public virtual void InterpolateTick(float k) { }

        #endregion
        /// <summary>
        /// The Interval is copied as a new instance, so the copy does not write into this
        /// particle's bounds.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CircleParticle circleParticle = obj as CircleParticle;

            circleParticle.Radius = this.Radius;
            circleParticle.IsColliding = this.IsColliding;
            circleParticle.Interval = new Interval(this.Interval.min, this.Interval.max);
            circleParticle.IsFixed = this.IsFixed;
            circleParticle.Mass = this.Mass;
            circleParticle.Elasticity = this.Elasticity;
            circleParticle.Friction = this.Friction;
            circleParticle.AdditionalForces = this.AdditionalForces;
            circleParticle.Prev = this.Prev;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

            // Seeds the previous position with the current one, so the first tick reports zero
            // velocity instead of a jump from the default position.
            _prev = SceneObject.Position;

            return true;
        }
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
