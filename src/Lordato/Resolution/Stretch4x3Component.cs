/*
 * Component for a T2DSceneObject that widens its owner once, at registration, when the display is
 * not 16:9. The tick and other overrides add nothing to the base behavior.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Lordato.Utils;
using GarageGames.Torque.Sim;

namespace Lordato.Resolution
{
    [TorqueXmlSchemaType]
    public class Stretch4x3Component : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        public virtual void ProcessTick(Move move, float dt)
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
            // Refusing any owner that is not a T2DSceneObject keeps SceneObject non-null in the
            // code below.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Scales only X, applied to the current Size: a 300 by 100 object becomes 399 by 100,
            // and its height stays.
            if (!ResolutionUtils.is16x9())
                SceneObject.Size *= new Vector2(1.33f, 1.0f);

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
