/*
 * Builds a spring-linked particle body when registered. Each link point named "LinkPoint1" to
 * "LinkPointN" on the owner gets a cloned point particle at its world position. Every pair of
 * points is then joined by a cloned spring. All particles share one diagram object. The created
 * objects are kept in lists so `_OnUnregister` can delete them along with the owner. The tick
 * methods are empty, and `_OnRegister` adds no tick callback.
 */
using System;
using System.Collections.Generic;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Ape.Physics;

namespace StarterGame2D.Ape.gameParticles
{
    [TorqueXmlSchemaType]
    public class PointedObjectParticle : TorqueComponent, ITickObject
    {
        #region Variables

        private T2DSceneObject _pointTemplate;
        private T2DSceneObject _springTemplate;
        /// <summary>
        /// N points; the owner needs link points named "LinkPoint1" through "LinkPointN".
        /// </summary>
        private int _numPoints;
        private List<T2DSceneObject> springs = new List<T2DSceneObject>();
        /// <summary>
        /// Filled in link-point order, so `points[i]` sits at "LinkPoint(i+1)" and the spring loop
        /// can index it.
        /// </summary>
        private List<T2DSceneObject> points = new List<T2DSceneObject>();
        /// <summary>
        /// One shared object is handed to every point and spring particle as `OwningDiagram`.
        /// </summary>
        private T2DSceneObject diagram = new T2DSceneObject();

        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        #endregion

        #region Properties

        [TorqueXmlSchemaType]
        public T2DSceneObject PointTemplate
        {
            get { return _pointTemplate; }
            set { _pointTemplate = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject SpringTemplate
        {
            get { return _springTemplate; }
            set { _springTemplate = value; }
        }

        [TorqueXmlSchemaType]
        public int NumberOfPoints
        {
            get { return _numPoints; }
            set { _numPoints = value; }
        }

        #endregion

        #region ITickObject Members

        // ProcessTick is called at a regular interval (default is 32 per second)
        public virtual void ProcessTick(Move move, float dt)
        {

        }

        // InterpolateTick is called every rendering frame
        public virtual void InterpolateTick(float k)
        {

        }

		#endregion

        // CopyTo is only used in advanced scenarios where code is creating new components
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            PointedObjectParticle pointed = (PointedObjectParticle)obj;
            pointed.PointTemplate = PointTemplate;
            pointed.SpringTemplate = SpringTemplate;
            pointed.NumberOfPoints = NumberOfPoints;
        }

        // This is called when the object is registered with the game engine
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (owner is T2DSceneObject == false)
                return false;

            // Adding particlesController stuff
            for (int i = 0; i < _numPoints; i++)
            {
                Vector2 link = Vector2.Zero;
                float linkRotation;

                // Link names are 1-based: i = 0 reads "LinkPoint1".
                SceneObject.LinkPoints.GetLinkPoint("LinkPoint" + (i + 1), out link, out linkRotation);

                // Get the world position of the link
                Vector2 worldPos = SceneObject.GetWorldLinkPosition(link, SceneObject.Rotation, Vector2.Zero);

                // Adds the new particle to `points`, so `points` must be complete before the
                // spring loop below runs.
                doPoint(worldPos);
            }

            // `offset` equals `i` on each pass, so `j` runs from N-1 down to i+1 and always
            // exceeds `i`. Each unordered pair is linked once: with N = 4 the pairs are (0,3),
            // (0,2), (0,1), (1,3), (1,2), (2,3), which is 6 springs, or N(N-1)/2.
            int offset = 0;
            for (int i = 0; i < _numPoints; i++)
            {
                for (int j = _numPoints - 1; j > offset; j--)
                {
                    if (j != i)
                    {
                        doSpring(points[i], points[j]);
                    }
                }
                offset++;
            }

            return true;
        }

        protected void doSpring(T2DSceneObject obj1, T2DSceneObject obj2)
        {

            // The template must carry both a `SpringConstraint` and a `SpringConstraintParticle`;
            // the found components are used without a check.
            T2DSceneObject tem = _springTemplate.Clone() as T2DSceneObject;

            SpringConstraint component = tem.Components.FindComponent<SpringConstraint>();
            SpringConstraintParticle particle = tem.Components.FindComponent<SpringConstraintParticle>();

            component.Particle1 = obj1;
            component.Particle2 = obj2;

            // The spring shares the diagram its two end points use.
            particle.OwningDiagram = this.diagram;

            // Kept in `springs` so it can be deleted on unregister.
            TorqueObjectDatabase.Instance.Register(tem);
            springs.Add(tem);
        }

        protected void doPoint(Vector2 vec)
        {
            T2DSceneObject tem = _pointTemplate.Clone() as T2DSceneObject;
            // Create particle
            tem = tem.Clone() as T2DSceneObject;

            CircleParticle particle = tem.Components.FindComponent<CircleParticle>();

            particle.OwningDiagram = diagram;

            // The position is set before registration, so the particle starts at the link point's
            // world position.
            tem.Position = vec;

            TorqueObjectDatabase.Instance.Register(tem);

            // Set the owning diagram after we add the particle
            // to the database.   This will add the particle to
            // the correct scenegraph.
            particle.OwningDiagram = this.diagram;

            points.Add(tem);
        }

        /// <summary>
        /// The lists are emptied after marking, so a later registration starts with no leftover
        /// references.
        /// </summary>
        protected override void _OnUnregister()
        {
            // The points and springs go with the object.
            foreach (T2DSceneObject tem in points)
                tem.MarkForDelete = true;
            foreach (T2DSceneObject tem in springs)
                tem.MarkForDelete = true;
            points.Clear();
            springs.Clear();
            base._OnUnregister();
        }

        // This is used to register all interfaces for this component
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
