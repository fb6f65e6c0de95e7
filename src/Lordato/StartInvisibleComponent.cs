/*
 * Hides its owning 2D scene object as soon as the component is registered. Ticks, copying and
 * unregistering add nothing beyond the base behaviour.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;



namespace Lordato
{
    /// <summary>
    /// Makes the object invisible on start
    /// </summary>
    [TorqueXmlSchemaType]
    public class StartInvisibleComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Casts on each access, so this is null whenever the owner is not a T2DSceneObject.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public virtual void ProcessTick(Move move, float dt)
        {}

        public virtual void InterpolateTick(float k)
        {}

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for any owner that is not a T2DSceneObject, so SceneObject is
            // non-null by the time the object is hidden.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            SceneObject.Visible = false;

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
