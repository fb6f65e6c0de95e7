/*
 * Hides its owning scene object as soon as the component registers, then shows it again once a set
 * number of seconds of tick time has passed. Registration rejects owners that are not
 * T2DSceneObjects, hides the owner and adds a tick callback. ProcessTick then adds each dt to a
 * running total until the total exceeds BecomeVisibleAt, and a latch flag turns every later tick
 * into a no-op.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace Lordato
{
    /// <summary>
    /// When invisible, waits until a given time then sets itself visible.
    /// </summary>
    [TorqueXmlSchemaType]
    public class BecomeVisibleComponent : TorqueComponent,
        ITickObject
    {
        float _becomeVisibleAt;
        float elapsed = 0f;

        /// <summary>
        /// Set once the owner has been shown; nothing here clears it, so each component instance
        /// shows its owner at most once.
        /// </summary>
        bool vis = false;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// The time in seconds after which the object becomes visible.
        /// </summary>
        [TorqueXmlSchemaType]
        public float BecomeVisibleAt
        {
            get { return _becomeVisibleAt; }
            set { _becomeVisibleAt = value; }
        }

        public void ProcessTick(Move move, float dt)
        {
            if (vis)
            {
                return;
            }
            elapsed += dt;
            // The comparison is strict: with BecomeVisibleAt 0.5 and ticks of 0.25, the total
            // reaches exactly 0.5 on the second tick without effect and 0.75 on the third, which
            // shows the object.
            if (elapsed > _becomeVisibleAt)
            {
                SceneObject.Visible = true;
                vis = true;
            }
        }

        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            // The owner is hidden here, at registration, so it stays invisible from its first
            // frame until the delay runs out, whatever its own Visible setting was.
            SceneObject.Visible = false;
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(GarageGames.Torque.Core.TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
