/*
 * Extends the circle particle into a driven wheel that is coupled to a RimParticle on the same
 * owner. When a collision is resolved, the rim's spin is turned into motion along the contact
 * surface. Part of the rim speed becomes a slip velocity, and the rim speed is then reduced by the
 * traction factor. The slip is stored and added on the next tick, after the base class has
 * recomputed velocity from position. Registration fails with an exception if the owner has no
 * RimParticle.
 */
using System;
using System.Collections.Generic;
using Lordato;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using RectD = GarageGames.Torque.MathUtil.RectD;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Ape.Physics
{
    [TorqueXmlSchemaType()]
    public class WheelParticle : CircleParticle, ITickObject
    {
        #region Variables

        #region Data

        private float _traction;

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public float Traction
        {
            get { return _traction; }
            set { _traction = value; }
        }

        #endregion

        /// <summary>
        /// Scratch vectors reused on every collision, so resolve allocates nothing.
        /// </summary>
        Vector2 tan = Vector2.Zero;
        Vector2 normSlip = Vector2.Zero;
        RimParticle rp;
        /// <summary>
        /// Set by resolve and consumed once by the next ProcessTick.
        /// </summary>
        bool velocityIsDirty;
        #endregion

        #region ITickObject Members

        public override void ProcessTick(Move move, float dt)
        {
            base.ProcessTick(move, dt);
            // The slip must be added after base.ProcessTick, because the base overwrites Velocity
            // from the position difference.
            if (velocityIsDirty)
                this.SceneObject.Physics.Velocity += dt * normSlip;
            velocityIsDirty = false;
        }

        #endregion

        public override void resolveCollision(Vector2 mtd, Vector2 velocity, Vector2 normal, float depth, float order)
        {
            base.resolveCollision(mtd, velocity, normal, depth, order);
            // Flips the normal by the sign of depth * order. If that product is zero, Math.Sign
            // gives 0, so the normal and the slip both become zero.
            resolve(normal * System.Math.Sign(depth * order));
        }

        void resolve(Vector2 n)
        {
            // Rotates the rim position by 90 degrees, giving a direction tangent to the rim.
            tan.X = -rp.Curr.Y;
            tan.Y = rp.Curr.X;
            tan.Normalize();

            Vector2 vr = tan * rp.getSpeed();
            Vector2 v = getVelocity();
            Vector2 velocity = v + vr;
            // The 2D cross product of the combined wheel and rim velocity with the normal gives
            // the signed speed along the contact.
            float vp = cross(velocity, n);

            tan = tan * vp;
            // Setting Prev one tangent step behind Curr makes the rim's next step move by vp along
            // the tangent.
            rp.Prev = rp.Curr - tan;

            // Example: traction 0.25 and rim speed 4 give s = 1, and the rim speed drops to 3
            // below.
            float s = _traction * rp.getSpeed();

            // Swaps the normal's components, scaled by s, to build the slip vector.
            normSlip.X = s * n.Y;
            normSlip.Y = s * n.X;

            velocityIsDirty = true;

            // With traction 1 the rim stops fully; with traction 0 it keeps its speed and s is
            // zero.
            rp.setSpeed(rp.getSpeed() * (1 - _traction));
        }
        /// <summary>
        /// Z component of the 2D cross product; (1, 0) x (0, 1) = 1.
        /// </summary>
        public float cross(Vector2 v1, Vector2 v2)
        {
            return v1.X * v2.Y - v1.Y * v2.X;
        }
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((WheelParticle)obj).Traction = Traction;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

            // Uses the first RimParticle found among the owner's components.
            foreach (TorqueComponent item in owner.Components)
            {
                if (item is RimParticle)
                {
                    rp = item as RimParticle;
                    break;
                }
            }
            if (rp == null)
                throw new Exception("Must have rim particle!");
            // Radius must already hold its final value here, because it is copied to the rim only
            // at registration.
            rp.WheelRadius = Radius; 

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
