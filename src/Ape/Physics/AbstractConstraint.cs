/*
 * Base component for a constraint attached to a 2D scene object. Registration accepts only
 * T2DSceneObject owners, and unregistration removes the constraint from ApeEngine before base
 * teardown. Stiffness, which defaults to .5 through the schema, is stored for subclasses. resolve,
 * ProcessTick and InterpolateTick are empty virtual hooks that subclasses override.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class AbstractConstraint : TorqueComponent, ITickObject
    {

        protected float _stiffness;


        public T2DSceneObject SceneObject
        {
            get
            {
                // Null whenever the owner isn't a T2DSceneObject, although _OnRegister refuses
                // such owners.
                return base.Owner as T2DSceneObject;
            }
        }

        [TorqueXmlSchemaType(DefaultValue = ".5")]
        public float Stiffness
        {
            get
            {
                return _stiffness;
            }
            set
            {
                _stiffness = value;
            }
        }

        #region Public virtual methods
        /// <summary>
        /// Empty here; a subclass that overrides it supplies the constraint's actual behaviour.
        /// </summary>
        public virtual void resolve()
        {


        }

        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        { }

        public virtual void InterpolateTick(float k)
        { }

        /// <summary>
        /// Copies component and its state
        /// </summary>
        /// <param name="obj">The destination component</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion
        #region Protected methods

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (!(owner is T2DSceneObject))
                return false;


            return true;
        }

        protected override void _OnUnregister()
        {
            // The constraint is removed from ApeEngine before base unregistration, while the
            // component is still attached to its owner.
            ApeEngine.removeConstraint(this);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        #endregion

    }
}
