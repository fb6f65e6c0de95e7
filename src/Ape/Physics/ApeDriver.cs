/*
 * Advances the physics engine once per game tick. Registration adds a tick callback for the owner.
 * After that, each ProcessTick passes the tick's elapsed time to the static ApeEngine.step.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class ApeDriver : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #region ITickObject implementation

        public virtual void ProcessTick(Move move, float dt)
        {
            // The engine is static, so every registered driver steps the same simulation, and two
            // drivers would step it twice per tick.
            ApeEngine.step(dt);
        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // ProcessTick runs only once this callback is added, so without it the physics engine
            // would never advance.
            ProcessList.Instance.AddTickCallback(owner, this);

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
