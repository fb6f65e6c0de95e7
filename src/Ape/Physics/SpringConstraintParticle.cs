/*
 * Turns a spring constraint into a rectangular collision body whose width tracks the distance
 * between the constraint's two end particles. On collision it finds where along the spring the
 * contact lies, as a parameter from 0 at the first end to 1 at the second. It then splits the
 * correction between the ends by that parameter, or pushes only the free end when the other is
 * fixed. The segment helpers share results through the fields rca, rcb and s, so setCorners must
 * run before closestPtSegmentSegment, and s must be read right after it.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class SpringConstraintParticle : RectangleParticle, ITickObject
    {
        private SpringConstraint constraint;

        /// <summary>
        /// End points of the rectangle edge currently being tested, written by setCorners.
        /// </summary>
        private Vector2 rca = Vector2.Zero;
        private Vector2 rcb = Vector2.Zero;
        private Vector2 avgVelocity;
        /// <summary>
        /// Parameter along the spring from the latest closestPtSegmentSegment call.
        /// </summary>
        private float s;
        private float fixedEndLimit;

        private Vector2 lambda = Vector2.Zero;

        public SpringConstraint SpringContraingObject
        {
            get { return constraint; }
        }

        /// <summary>
        /// Stretches the width to the current end-to-end distance on each tick, keeping the height.
        /// </summary>
        public override void ProcessTick(Move move, float dt)
        {
            SceneObject.Size = new Vector2(Vector2.Distance(constraint.Particle1.Position, constraint.Particle2.Position), SceneObject.Size.Y);
            base.ProcessTick(move, dt);
        }

        public virtual void InterpolateTick(float k) 
        {
            
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // we need to do the normal stuff.
            if (!(owner is T2DSceneObject))
                return false;

            // The last SpringConstraint found on the owner is the one used; registration throws if
            // there is none.
            foreach(TorqueComponent component in SceneObject.Components)
            {
                if(component is SpringConstraint)
                {
                    constraint = component as SpringConstraint;
                }
            }

            if (constraint == null)
            {
                throw new Exception("Must have spring Constraint");
            }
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

        public override Vector2 getVelocity()
        {
            Vector2 v1 = constraint.Particle1.Physics.Velocity;
            Vector2 v2 = constraint.Particle2.Physics.Velocity;
            avgVelocity = new Vector2((v1.X + v2.X) / 2, (v1.Y + v2.Y) / 2);
            return avgVelocity;
        }

        /// <summary>
        /// Projects c onto the spring segment and clamps the result to [0,1]. Example: ends (0,0)
        /// and (10,0) with c at (3,5) give 30 / 100 = 0.3.
        /// </summary>
        private float closestParamPoint(Vector2 c)
        {
            Vector2 ab = constraint.p2.SceneObject.Position - constraint.p1.SceneObject.Position;
            float t = Vector2.Dot(ab, c - constraint.p1.SceneObject.Position) / Vector2.Dot(ab, ab);

            if (t < 0.0f) return 0.0f;
            if (t > 1.0f) return 1.0f;
            return t;
        }

        /// <summary>
        /// Writes edge i of r into rca and rcb, using the same corner formula and order as
        /// RectangleParticle.updateCornerPositions, so edge 3 runs from corner 3 back to corner 0.
        /// </summary>
        private void setCorners(
            RectangleParticle r,
            int i)
        {
            float x = r.SceneObject.Position.X;
            float y = r.SceneObject.Position.Y;
            List<Vector2> axes = r.Axes;
            List<float> extents = r.Extents;
            float tx = axes[0].X * extents[0];
            float ty = axes[0].Y * extents[0];

            float nx = axes[1].X * extents[1];
            float ny = axes[1].Y * extents[1];

            float ex = tx - nx;
            float ey = ty - ny;

            float Ex = tx + nx;
            float Ey = ty + ny;

            if (i == 0)
            {
                rca.X = x - Ex;
                rca.Y = y - Ey;

                rcb.X = x + ex;
                rcb.Y = y + ey;
            }
            else if (i == 1)
            {
                rca.X = x + ex;
                rca.Y = y + ey;

                rcb.X = x + Ex;
                rcb.Y = y + Ey;
            }
            else if (i == 2)
            {
                rca.X = x + Ex;
                rca.Y = y + Ey;

                rcb.X = x - ex;
                rcb.Y = y - ey;
            }
            else if (i == 3)
            {
                rca.X = x - ex;
                rca.Y = y - ey;

                rcb.X = x - Ex;
                rcb.Y = y - Ey;
            }
        }

        /// <summary>
        /// Returns the squared distance between the spring segment and the edge from rca to rcb,
        /// and leaves the spring-side parameter in s.
        /// </summary>
        private float closestPtSegmentSegment()
        {
            Vector2 p1 = constraint.p1.SceneObject.Position, q1 = constraint.p2.SceneObject.Position;
            Vector2 p2 = rca, q2 = rcb;

            Vector2 d1 = q1 - p1; // Direction vector of segment S1
            Vector2 d2 = q2 - p2; // Direction vector of segment S2
            Vector2 r = p1 - p2;
            float t;
            float a = Vector2.Dot(d1, d1); // Squared length of segment S1, always nonnegative
            float e = Vector2.Dot(d2, d2); // Squared length of segment S2, always nonnegative
            float f = Vector2.Dot(d2, r);
            float d = Vector2.Dot(d1, r);
            float c = Vector2.Dot(d1, d2);

            // denom is zero when the segments are parallel; s is then set to 0.5 and corrected
            // below.
            float denom = a * e - c * c;
            if(!Epsilon.FloatIsZero(denom))
                s = ClampUtil.Clamp(
                    (c * f - d * e) / denom,
                    0.0f,
                    1.0f);
            else
                s = 0.5f;
            t = (c * s + f) / e;
            // If the edge parameter t falls outside its segment, it is clamped to that end, and s
            // is recomputed as the spring point closest to it.
            if (t < 0.0f)
            {
                t = 0.0f;
                s = ClampUtil.Clamp(
                    -d / a,
                    0.0f,
                    1.0f);
            }
            else if (t > 1.0f)
            {
                t = 1.0f;
                s = ClampUtil.Clamp(
                    (c - d) / a,
                    0.0f,
                    1.0f);
            }
            Vector2 p3 = p1 + d1 * s;
            Vector2 p4 = p2 + d2 * t;
            Vector2 dif = p3 - p4;
            return Vector2.Dot(dif, dif);
        }

        /// <summary>
        /// For a circle, returns the spring point nearest its centre. For a rectangle, returns the
        /// s of the edge that comes closest to the spring. Any other particle type gives 0.
        /// </summary>
        private float getContactPointParam(AbstractParticle p)
        {
            float result = 0f;

            if (p is CircleParticle)
            {
                result = closestParamPoint(p.SceneObject.Position);
            }
            else if (p is RectangleParticle)
            {
                int iMin = 0;
                List<float> ts = new List<float>();
                float bestMagSq = float.PositiveInfinity;
                for (int i = 0; i < 4; ++i)
                {
                    setCorners(p as RectangleParticle, i);
                    float magSq = closestPtSegmentSegment();
                    ts.Add(0);
                    if (magSq < bestMagSq)
                    {
                        bestMagSq = magSq;
                        iMin = i;
                        ts[i] = s;
                    }
                }
                result = ts[iMin];
            }
            return result;
        }

        /// <summary>
        /// m1 and m2 weight how much of mtd each end takes, so a contact near the first end moves
        /// that end the most.
        /// </summary>
        public void resolveCollision(
            Vector2 mtd,
            Vector2 vel,
            Vector2 n,
            float d,
            float o,
            AbstractParticle ap)
        {
            if (constraint.p1 == null || constraint.p2 == null)
                return;

            float contactPointParam = getContactPointParam(ap);

            float m1 = 1 - contactPointParam;
            float m2 = contactPointParam;

            // With one end fixed, only the free end moves, by mtd divided by its weight, so a
            // contact close to the fixed end pushes the free end farther. Weights at or below
            // fixedEndLimit skip the push, which also avoids dividing by zero.
            if (constraint.p1.IsFixed)
            {
                if (m2 <= fixedEndLimit)
                    return;
                lambda = new Vector2(
                    mtd.X / m2,
                    mtd.Y / m2);
                constraint.p2.SceneObject.Position += lambda;
                constraint.p2.SceneObject.Physics.Velocity = vel;
                return;
            }
            else
            {
                if (constraint.p2.IsFixed)
                {
                    if (m1 <= fixedEndLimit)
                        return;
                    lambda = new Vector2(
                        mtd.X / m1,
                        mtd.Y / m1);
                    constraint.p1.SceneObject.Position += lambda;
                    constraint.p1.SceneObject.Physics.Velocity = vel;
                    return;
                }
            }

            // Both ends free: dividing by m1² + m2², then scaling by each weight, moves the
            // contact point by exactly mtd. Example: parameter 0.25 gives m1 0.75, m2 0.25 and sum
            // 0.625, so p1 moves 1.2·mtd and p2 moves 0.4·mtd.
            float sum = m1 * m1 + m2 * m2;
            if (Epsilon.FloatIsZero(sum))
                return;

            lambda = new Vector2(
                    mtd.X / sum,
                    mtd.Y / sum);
            constraint.p1.SceneObject.Position += (lambda * m1);
            constraint.p2.SceneObject.Position += (lambda * m2);

            // Velocity goes to both ends only for an exact middle contact. Otherwise it goes to p1
            // below 0.5, the nearer end, and to p2 above it.
            if (contactPointParam == 0.5f)
            {
                constraint.p1.SceneObject.Physics.Velocity = vel;
                constraint.p2.SceneObject.Physics.Velocity = vel;
            }
            else
            {
                AbstractParticle targetParticle =
                    (contactPointParam < 0.5) ? constraint.p1 : constraint.p2;
                targetParticle.SceneObject.Physics.Velocity = vel;
            }
        }

        /// <summary>
        /// This overload ignores the contact point; it moves each non-fixed end by the full mtd and
        /// sets that end's velocity.
        /// </summary>
        public override void resolveCollision(Vector2 mtd, Vector2 vel, Vector2 n, float d, float o)
        {
            if (!constraint.p1.IsFixed)
            {
                constraint.Particle1.Position += mtd;
                constraint.Particle1.Physics.Velocity = vel;
            }

            if (!constraint.p2.IsFixed)
            {
                constraint.Particle2.Position += mtd;
                constraint.Particle2.Physics.Velocity = vel;
            }
        }
    }    
}
