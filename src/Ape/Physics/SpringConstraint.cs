/*
 * A spring between the particles on Particle1 and Particle2 (p1 and p2). It keeps the distance the
 * two had when the spring was registered: each resolve moves the free ends toward that rest length
 * by Stiffness, shared by inverse mass, so fixed ends stay put. The spring's own scene object sits
 * at the midpoint and is turned along the spring, where its SpringConstraintParticle collides.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class SpringConstraint : AbstractConstraint
    {
        private T2DSceneObject _particle1;
        private T2DSceneObject _particle2;
        private AbstractParticle _p1;
        private AbstractParticle _p2;
        private float _restLength;

        public SpringConstraint()
        {
            _stiffness = .5f;
        }

        public T2DSceneObject Particle1
        {
            get { return _particle1; }
            set { _particle1 = value; }
        }

        public T2DSceneObject Particle2
        {
            get { return _particle2; }
            set { _particle2 = value; }
        }

        public AbstractParticle p1
        {
            get { return _p1; }
        }

        public AbstractParticle p2
        {
            get { return _p2; }
        }

        public override void resolve()
        {
            if (_p1 == null || _p2 == null)
                return;

            Vector2 delta = _particle1.Position - _particle2.Position;
            float length = delta.Length();
            float invMass = _p1.InvMass + _p2.InvMass;
            if (length > 0 && invMass > 0)
            {
                Vector2 move = delta * (Stiffness * (length - _restLength) / (length * invMass));
                _particle1.Position -= move * _p1.InvMass;
                _particle2.Position += move * _p2.InvMass;
            }
            place();
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((SpringConstraint)obj).Stiffness = Stiffness;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            _p1 = _particle1 == null ? null : _particle1.Components.FindComponent<AbstractParticle>();
            _p2 = _particle2 == null ? null : _particle2.Components.FindComponent<AbstractParticle>();
            if (_p1 == null || _p2 == null)
                return true;

            _restLength = Vector2.Distance(_particle1.Position, _particle2.Position);
            place();
            ApeEngine.addConstraint(this);
            return true;
        }

        private void place()
        {
            Vector2 d = _particle2.Position - _particle1.Position;
            SceneObject.Position = (_particle1.Position + _particle2.Position) * .5f;
            SceneObject.Rotation = MathHelper.ToDegrees((float)Math.Atan2(d.Y, d.X));
        }
    }
}
