/*
 * Stateless constraint skeleton that exposes its owner as a T2DSceneObject and refuses
 * registration on any other kind of owner. Ticking, copying and interface registration are left to
 * overrides or to the base class. Unlike AbstractConstraint it derives directly from
 * TorqueComponent, has no stiffness, and does nothing with ApeEngine when unregistered.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class AngularConstraint : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get
            {
                // Null if the owner isn't a T2DSceneObject, a case _OnRegister already rejects.
                return base.Owner as T2DSceneObject;
            }
        }

        #region Public virtual methods

        /// <summary>
        /// Empty virtual tick hooks; a derived constraint overrides them to act each tick.
        /// </summary>
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt) { }

        public virtual void InterpolateTick(float k) { }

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

            // Owners other than 2D scene objects fail registration.
            if (!(owner is T2DSceneObject))
                return false;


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

    }
}
