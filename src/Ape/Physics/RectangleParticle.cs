/*
 * Models an oriented rectangle collision body for the physics engine. Half-size extents and two
 * unit axes, taken from the owner's size and rotation at registration, give its projection onto
 * any axis and its four corner positions. Corners are recomputed only when updateCornerPositions
 * is called, because ProcessTick here does nothing. On request it also creates four zero-radius
 * circle particles placed on the corners.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class RectangleParticle : AbstractParticle, ITickObject
    {
        /// <summary>
        /// Axes[0] is the rectangle's local x direction and Axes[1] its perpendicular; setAxes
        /// makes both unit length.
        /// </summary>
        [XmlIgnore]
        public List<Vector2> Axes = new List<Vector2>();

        [XmlIgnore]
        public List<Vector2> _cornerPositions = new List<Vector2>();

        [XmlIgnore]
        private List<AbstractParticle> _cornerParticles = new List<AbstractParticle>();

        /// <summary>
        /// Half the owner's width and height, in the same order as Axes.
        /// </summary>
        private List<float> _extents = new List<float>();

        private float _rotation;

        private T2DSceneObject _compassPoint;

        private float originalRotation;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [XmlIgnore]
        public List<float> Extents
        {
            get { return _extents; }
            set { _extents = value; }
        }        

        [TorqueXmlSchemaType]
        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject CompassPoint
        {
            get { return _compassPoint; }
            set { _compassPoint = value; }
        }

        /// <summary>
        /// Projects the box onto axis as centre ± radius, where the radius sums each extent times
        /// the absolute dot product with its axis. The result is written into the inherited
        /// Interval and returned. Example: extents 4 and 2, rotation 0, axis (1,0) and position x
        /// 10 give [6, 14].
        /// </summary>
        public Interval getProjection(Vector2 axis)
        {
            float r = _extents[0] * Math.Abs(Vector2.Dot(axis, Axes[0])) + _extents[1] * Math.Abs(Vector2.Dot(axis, Axes[1]));
            float c = Vector2.Dot(SceneObject.Position, axis);
            Interval.min = c - r;
            Interval.max = c + r;
            return Interval;
        }

        /// <summary>
        /// Fills four placeholders and computes them only if the list is empty. After _OnRegister
        /// it already holds four entries and is returned as is.
        /// </summary>
        public List<Vector2> getCornerPositions()
        {
            if (_cornerPositions.Count == 0)
            {
                _cornerPositions.Add(new Vector2(0, 0));
                _cornerPositions.Add(new Vector2(0, 0));
                _cornerPositions.Add(new Vector2(0, 0));
                _cornerPositions.Add(new Vector2(0, 0));
                updateCornerPositions();
            }

            return _cornerPositions;
        }

        /// <summary>
        /// Creates the four corner circles the first time only, then places them on the current
        /// corner positions.
        /// </summary>
        public List<AbstractParticle> getCornerParticles()
        {
            if (_cornerParticles.Count == 0)
            {
                addCircleParticle();
                addCircleParticle();
                addCircleParticle();
                addCircleParticle();
                updateCornerParticles();
            }
            return _cornerParticles;
        }

        /// <summary>
        /// Each corner is centre ± (t ± n), where t and n are the axes scaled by their extents,
        /// listed in order around the rectangle. Example: position (10,5), extents 4 and 2 and
        /// rotation 0 give (6,3), (14,3), (14,7), (6,7).
        /// </summary>
        public void updateCornerPositions()
        {
            float tx = Axes[0].X * _extents[0];
            float ty = Axes[0].Y * _extents[0];

            float nx = Axes[1].X * _extents[1];
            float ny = Axes[1].Y * _extents[1];

            float ex = tx - nx;
            float ey = ty - ny;

            float Ex = tx + nx;
            float Ey = ty + ny;

            _cornerPositions[0] = new Vector2(SceneObject.Position.X - Ex, SceneObject.Position.Y - Ey);
            _cornerPositions[1] = new Vector2(SceneObject.Position.X + ex, SceneObject.Position.Y + ey);
            _cornerPositions[2] = new Vector2(SceneObject.Position.X + Ex, SceneObject.Position.Y + Ey);
            _cornerPositions[3] = new Vector2(SceneObject.Position.X - ex, SceneObject.Position.Y - ey);            
        }

        public override void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k) 
        {
        }

        /// <summary>
        /// Gives the copy its own Axes, Extents and corner lists.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            RectangleParticle t = (RectangleParticle)obj;
            t.Rotation = Rotation;
            t.Extents = new List<float>(Extents);
            t.Axes = new List<Vector2>(Axes);
            t._cornerPositions = new List<Vector2>(_cornerPositions);
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // we need to do the normal stuff.
            if (!(owner is T2DSceneObject))
                return false;

            //construct axes
            Axes.Add(Vector2.Zero);
            Axes.Add(Vector2.Zero);

            //construct extents
            _extents.Add(0);
            _extents.Add(0);

            //construct positions
            _cornerPositions.Add(Vector2.Zero);
            _cornerPositions.Add(Vector2.Zero);
            _cornerPositions.Add(Vector2.Zero);
            _cornerPositions.Add(Vector2.Zero);

            //initially calculate scene object, rotation, axes, and corner positions
            _extents[0] = SceneObject.Size.X / 2;
            _extents[1] = SceneObject.Size.Y / 2;
            Rotation = SceneObject.Rotation;
            // Rotation is read in degrees and converted to radians for setAxes.
            setAxes(Rotation * 0.0174532924f);
            // getCornerPositions returns the same list here, since it already holds four entries.
            _cornerPositions = getCornerPositions();
            updateCornerPositions();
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

        /// <summary>
        /// Each corner circle gets its own new scene object, is zero-radius and non-collidable, and
        /// is added to ApeEngine. The guard caps the set at four.
        /// </summary>
        private void addCircleParticle()
        {
            if (_cornerParticles.Count >= 4) return;
            CircleParticle circle = new CircleParticle();
            circle.Radius = 0;
            T2DSceneObject sceneobject = new T2DSceneObject();
            sceneobject.Components.AddComponent(circle);
            circle.Collidable = false;
            circle.IsFixed = false;
            circle.Elasticity = 0.3f;
            circle.Mass = 1f;
            circle.Friction = 0.0f;
            TorqueObjectDatabase.Instance.Register(sceneobject);
            ApeEngine.addParticle(circle);
            _cornerParticles.Add(circle);
        }

        private void updateCornerParticles()
        {
            for (int i = 0; i < 4; ++i)
            {
                getCornerParticles()[i].setpx(_cornerPositions[i].X);
                getCornerParticles()[i].setpy(_cornerPositions[i].Y);
            }
        }

        /// <summary>
        /// Takes radians. Example: 90 degrees gives Axes[0] = (0,1) and Axes[1] = (-1,0).
        /// </summary>
        private void setAxes(float t)
        {
            float s = (float)Math.Sin(t);
            float c = (float)Math.Cos(t);

            Axes[0] = new Vector2(c, s);
            Axes[1] = new Vector2(-s, c);
        }
    }
}
