/*
 * Base of the Verlet particles (CircleParticle, RectangleParticle). The particle's position is its
 * scene object's Position, and its velocity (SceneObject.Physics.Velocity) comes from the change of
 * position since Prev; the engine moves the scene object by that velocity each tick, which carries
 * the particle's inertia. Registering adds the particle to ApeEngine and to the tick list;
 * unregistering takes it out of ApeEngine. A fixed particle has inverse mass 0: springs and
 * collisions leave it where it is.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class AbstractParticle : TorqueComponent, ITickObject
    {
        protected Vector2 _prev;
        private Interval _interval = new Interval();
        private bool _isFixed;
        private float _mass = 1f;
        private float _elasticity = .3f;
        private float _friction;
        private bool _collidable = true;
        private bool _isColliding;
        private Vector2 _additionalForces;
        private T2DSceneObject _owningDiagram;
        internal Vector2 StepStart;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public Vector2 Prev
        {
            get { return _prev; }
            set { _prev = value; }
        }

        public Interval Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "false")]
        public bool IsFixed
        {
            get { return _isFixed; }
            set { _isFixed = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public float Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        /// <summary>
        /// 0 for a fixed particle (or one without mass), 1 / Mass otherwise.
        /// </summary>
        internal float InvMass
        {
            get { return (_isFixed || _mass <= 0) ? 0 : 1f / _mass; }
        }

        [TorqueXmlSchemaType(DefaultValue = ".3")]
        public float Elasticity
        {
            get { return _elasticity; }
            set { _elasticity = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public float Friction
        {
            get { return _friction; }
            set { _friction = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "true")]
        public bool Collidable
        {
            get { return _collidable; }
            set { _collidable = value; }
        }

        /// <summary>
        /// True when the latest ApeEngine.step found the particle touching another.
        /// </summary>
        public bool IsColliding
        {
            get { return _isColliding; }
            set { _isColliding = value; }
        }

        /// <summary>
        /// Force on the particle; ApeEngine.step accelerates it by the force times its inverse mass.
        /// </summary>
        [TorqueXmlSchemaType]
        public Vector2 AdditionalForces
        {
            get { return _additionalForces; }
            set { _additionalForces = value; }
        }

        /// <summary>
        /// The soft body the particle belongs to; particles of one diagram do not collide with each
        /// other.
        /// </summary>
        public T2DSceneObject OwningDiagram
        {
            get { return _owningDiagram; }
            set { _owningDiagram = value; }
        }

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// During a step a circle's moves since the step began (StepStart) count as velocity, as
        /// its next tick will count them.
        /// </summary>
        public virtual Vector2 getVelocity()
        {
            Vector2 v = SceneObject.Physics.Velocity;
            return this is CircleParticle ? v + (SceneObject.Position - StepStart) / ApeEngine.stepTime : v;
        }

        /// <summary>
        /// Splits the velocity into its part along normal (vn) and the rest (vt).
        /// </summary>
        public Collision getComponents(Vector2 normal)
        {
            Vector2 v = getVelocity();
            Vector2 vn = normal * Vector2.Dot(v, normal);
            return new Collision(vn, v - vn);
        }

        public virtual void resolveCollision(Vector2 mtd, Vector2 vel, Vector2 normal, float depth, float order)
        {
            if (_isFixed)
                return;
            SceneObject.Position += mtd;
            // A circle's velocity comes from its move since Prev: StepStart and Prev follow the
            // push-out and the change to vel, whether or not the circle has ticked before this step.
            if (this is CircleParticle)
            {
                Vector2 shift = (getVelocity() - vel) * ApeEngine.stepTime;
                StepStart += shift;
                _prev += shift;
            }
            else
                SceneObject.Physics.Velocity = vel;
        }

        /// <summary>
        /// Puts the particle at x with no velocity along x: Prev goes there too.
        /// </summary>
        public void setpx(float x)
        {
            SceneObject.Position = new Vector2(x, SceneObject.Position.Y);
            _prev.X = x;
        }

        public void setpy(float y)
        {
            SceneObject.Position = new Vector2(SceneObject.Position.X, y);
            _prev.Y = y;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            AbstractParticle p = (AbstractParticle)obj;
            p.IsFixed = IsFixed;
            p.Mass = Mass;
            p.Elasticity = Elasticity;
            p.Friction = Friction;
            p.Collidable = Collidable;
            p.AdditionalForces = AdditionalForces;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            _prev = SceneObject.Position;
            ProcessList.Instance.AddTickCallback(owner, this);
            ApeEngine.addParticle(this);
            return true;
        }

        protected override void _OnUnregister()
        {
            ApeEngine.removeParticle(this);
            base._OnUnregister();
        }
    }
}
