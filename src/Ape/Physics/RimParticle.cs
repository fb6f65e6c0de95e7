/*
 * Moves a point around a wheel's rim, with positions kept relative to the hub at the origin. Each
 * tick pushes the point along the rim by a speed clamped to MaxTorque, applies a Verlet inertia
 * step damped by ApeEngine, then pulls the point back to WheelRadius from the hub. Curr, Prev and
 * the speed are exposed for reading and setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.XNA;
using GarageGames.Torque.MathUtil;
using Ape;

namespace Ape.Physics
{
	[TorqueXmlSchemaType]
	public class RimParticle : TorqueComponent, ITickObject
	{

		#region Member Variables
        /// <summary>
        /// Position before the last step; its difference from _cur is the velocity used in the
        /// Verlet step.
        /// </summary>
        private Vector2 _prev = Vector2.Zero;
		private float _wheelRadius = 0;
        private float _maxTorque = 0;

        private float _speed; //horizontal _speed

        private Vector2 _cur; //current position

		#endregion
		#region Methods
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }
        [TorqueXmlSchemaType(DefaultValue = "2")]
        public float MaxTorque
        {
            get { return _maxTorque; }
            set { _maxTorque = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public float WheelRadius
        {
            get { return _wheelRadius; }
            // Setting the radius also puts the point at angle zero, for example (3, 0) for radius
            // 3.
            set { _wheelRadius = value; _cur = new Vector2(_wheelRadius, 0); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public Vector2 Prev
        {
            get { return _prev; }
            set { _prev = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public Vector2 Curr
        {
            get { return _cur;}
            set { _cur = value; }
        }

        public float getSpeed()
        {
            return _speed;
        }

        public void setSpeed(float s)
        {
            _speed = s;
        }

		/// <summary>
		/// The speed first gains the owner's angular velocity and is then clamped to plus or minus
		/// MaxTorque. For example, with MaxTorque 2, speed 1.5 and angular velocity 1, it becomes
		/// 2.
		/// </summary>
		public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
		{
            //speed adjuster
            _speed = Math.Max(-MaxTorque, Math.Min(MaxTorque, _speed + SceneObject.Physics.AngularVelocity));
            
            //normalize 90 deg rotated _cur vector
            float dirX = -_cur.Y;
            // (-y, x) is _cur turned a quarter turn, which is the tangent at the point; (3, 0)
            // gives (0, 3).
            float dirY = _cur.X;
            float dist = (float)Math.Sqrt(dirX * dirX + dirY * dirY);
            dirX /= dist;
            dirY /= dist;
            // After the division the tangent has unit length, so the point moves exactly _speed
            // units along it.
            _cur = _cur + new Vector2(_speed * dirX, _speed * dirY);

            //generate verlet values
            float x = _prev.X;
            float y = _prev.Y;
            _prev.X = _cur.X;
            _prev.Y = _cur.Y;
            // _prev keeps the position after the tangential push, and the previous step's
            // movement, scaled by damping, is added again as inertia.
            _cur = _cur + new Vector2(_prev.X - x, _prev.Y - y) * ApeEngine.getDamping();

            //normalize new y and x values so the new vector _wheelRadius length away from anchor point
            float length = _cur.Length();
            // diff is the fraction by which the point overshoots the radius. With radius 3 and
            // length 3.5, diff is about 0.143, and scaling by 1 - diff brings the length back to
            // 3.
            float diff = (length - _wheelRadius) / length;
            _cur = _cur - new Vector2(_cur.X * diff, _cur.Y * diff);
		}

		#endregion


		#region Torque Object Methods

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			if (!(owner is T2DSceneObject))
			{
                return false;
			}
            _cur = new Vector2(_wheelRadius, 0);
            _prev = Vector2.Zero;

			// Ticks start once the component is registered.
			ProcessList.Instance.AddTickCallback(owner, this);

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
		#endregion

		#region ITickObject

		public virtual void InterpolateTick(float k)
		{
		}

		#endregion

		#region ICopyable

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			((RimParticle)obj).MaxTorque = MaxTorque;
		}

		#endregion
	}
}
