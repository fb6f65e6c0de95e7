/*
 * Attaches to 2D scene objects only and adds no behaviour beyond that check: its tick, copy and
 * unregistration methods do nothing past the base class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using Lordato.Globals;
using TalbeRix.Managers;

namespace Lordato.GhostBackground
{
    [TorqueXmlSchemaType]
    public class GhostComponent : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }
        /// <summary>
        /// _OnRegister adds no tick callback, so these run only if something else registers the
        /// object for ticks.
        /// </summary>
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for owners that are not T2D scene objects, so SceneObject is
            // non-null while the component is registered.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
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
    }
}
