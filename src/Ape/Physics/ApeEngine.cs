/*
 * The particle engine that ApeDriver steps once per tick. A step accelerates the free particles by
 * their AdditionalForces and damps them, lets every constraint resolve, then finds the overlapping
 * collidable pairs by a separating axis test on the projections that CircleParticle and
 * RectangleParticle give (a box takes its object's current size and rotation first), and hands
 * each pair to CollisionResolver. Particles of one OwningDiagram,
 * and a spring and the particles it joins, do not collide. Particles and constraints whose objects
 * are no longer registered are dropped.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ape.Physics
{
    public static class ApeEngine
    {
        private static readonly List<AbstractParticle> particles = new List<AbstractParticle>();
        private static readonly List<AbstractConstraint> constraints = new List<AbstractConstraint>();
        private static float damping = .99f;
        internal static float stepTime;

        public static float getDamping()
        {
            return damping;
        }

        public static void addParticle(AbstractParticle p)
        {
            if (!particles.Contains(p))
                particles.Add(p);
        }

        public static void removeParticle(AbstractParticle p)
        {
            particles.Remove(p);
        }

        public static void addConstraint(AbstractConstraint c)
        {
            if (!constraints.Contains(c))
                constraints.Add(c);
        }

        public static void removeConstraint(AbstractConstraint c)
        {
            constraints.Remove(c);
        }

        public static void step(float dt)
        {
            stepTime = dt;
            particles.RemoveAll(p => p.Owner == null || !p.Owner.IsRegistered);
            constraints.RemoveAll(c => c.Owner == null || !c.Owner.IsRegistered);
            AbstractParticle[] ps = particles.ToArray();

            foreach (AbstractParticle p in ps)
            {
                p.IsColliding = false;
                p.StepStart = p.SceneObject.Position;
                if (p.IsFixed || p is SpringConstraintParticle)
                    continue;
                Vector2 v = p.getVelocity();
                Vector2 a = p.AdditionalForces * p.InvMass;
                // A circle's velocity comes from its change of position, so it is moved; a
                // rectangle keeps its velocity, so that is changed.
                if (p is CircleParticle)
                    p.SceneObject.Position += (a * dt + v * (damping - 1)) * dt;
                else
                    p.SceneObject.Physics.Velocity = (v + a * dt) * damping;
            }

            foreach (AbstractConstraint c in constraints.ToArray())
                c.resolve();
            foreach (AbstractParticle p in ps)
                if (p is RectangleParticle)
                    fit((RectangleParticle)p);

            for (int i = 0; i < ps.Length; i++)
                for (int j = i + 1; j < ps.Length; j++)
                    collide(ps[i], ps[j]);
        }

        private static void collide(AbstractParticle a, AbstractParticle b)
        {
            if (!a.Collidable || !b.Collidable || (a.IsFixed && b.IsFixed))
                return;
            if (a.OwningDiagram != null && a.OwningDiagram == b.OwningDiagram)
                return;
            if (joined(a, b) || joined(b, a))
                return;

            RectangleParticle ra = a as RectangleParticle, rb = b as RectangleParticle;
            Vector2 pa = a.SceneObject.Position, pb = b.SceneObject.Position;
            List<Vector2> axes = new List<Vector2>();
            if (ra != null) axes.AddRange(ra.Axes);
            if (rb != null) axes.AddRange(rb.Axes);
            if (ra == null && rb == null)
                axes.Add(pa == pb ? Vector2.UnitX : pa - pb);
            else if (ra == null)
                axes.Add(pa - closestPoint(rb, pa));
            else if (rb == null)
                axes.Add(closestPoint(ra, pb) - pb);

            // The normal points from b to a, as CollisionResolver moves a along it.
            float depth = float.MaxValue;
            Vector2 normal = Vector2.Zero;
            foreach (Vector2 raw in axes)
            {
                if (raw.LengthSquared() < 1e-8f)
                    continue;
                Vector2 axis = Vector2.Normalize(raw);
                // a's bounds are read out before b is projected.
                Interval ia = project(a, axis);
                float amin = ia.min, amax = ia.max;
                Interval ib = project(b, axis);
                float below = amax - ib.min, above = ib.max - amin;
                if (below <= 0 || above <= 0)
                    return;
                if (below < depth) { depth = below; normal = -axis; }
                if (above < depth) { depth = above; normal = axis; }
            }
            if (normal == Vector2.Zero)
                return;

            a.IsColliding = true;
            b.IsColliding = true;
            CollisionResolver.resolveParticleParticle(a, b, normal, depth);
        }

        /// <summary>
        /// A box takes its object's current size and rotation: a spring's object is stretched by its
        /// SpringConstraintParticle and turned along the spring.
        /// </summary>
        private static void fit(RectangleParticle r)
        {
            float t = MathHelper.ToRadians(r.SceneObject.Rotation);
            r.Extents[0] = r.SceneObject.Size.X / 2;
            r.Extents[1] = r.SceneObject.Size.Y / 2;
            r.Axes[0] = new Vector2((float)System.Math.Cos(t), (float)System.Math.Sin(t));
            r.Axes[1] = new Vector2(-r.Axes[0].Y, r.Axes[0].X);
        }

        private static Interval project(AbstractParticle p, Vector2 axis)
        {
            CircleParticle c = p as CircleParticle;
            return c != null ? c.getProjection(axis) : ((RectangleParticle)p).getProjection(axis);
        }

        /// <summary>
        /// The point of the box r nearest to point (point itself when it lies inside).
        /// </summary>
        private static Vector2 closestPoint(RectangleParticle r, Vector2 point)
        {
            Vector2 centre = r.SceneObject.Position, result = centre;
            for (int i = 0; i < 2; i++)
                result += r.Axes[i] * MathHelper.Clamp(Vector2.Dot(point - centre, r.Axes[i]), -r.Extents[i], r.Extents[i]);
            return result;
        }

        /// <summary>
        /// True when a is a spring's particle and b is one of the spring's ends, or the particle of a
        /// spring that shares an end with it: these overlap by construction.
        /// </summary>
        private static bool joined(AbstractParticle a, AbstractParticle b)
        {
            SpringConstraintParticle sa = a as SpringConstraintParticle, sb = b as SpringConstraintParticle;
            SpringConstraint c = sa == null ? null : sa.SpringContraingObject;
            if (c == null)
                return false;
            if (b == c.p1 || b == c.p2)
                return true;
            SpringConstraint d = sb == null ? null : sb.SpringContraingObject;
            return d != null && (c.p1 == d.p1 || c.p1 == d.p2 || c.p2 == d.p1 || c.p2 == d.p2);
        }
    }
}
