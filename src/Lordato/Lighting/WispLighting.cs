/*
 * Moves a light-carrying object to follow one of two wisps. Each tick the object is placed at a
 * quarter of the chosen wisp's position, shifted by (0,-1050). IsRedWisp picks the wisp, which is
 * read from the static BlueWisp and RedWisp fields. When that wisp is null or no longer
 * registered, the object is parked at LordatoGlobals.offScreen instead. On registration it enables
 * the T2DLightComponent on the same object and subscribes to ticks.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using Lordato.Globals;

namespace Lordato.Lighting
{
    [TorqueXmlSchemaType]
    public class WispLighting : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Shared by every WispLighting instance. The particles RedWisp component assigns RedWisp
        /// when it registers.
        /// </summary>
        public static T2DSceneObject BlueWisp;
        public static T2DSceneObject RedWisp;

        protected T2DLightComponent _lightComponent = null;
        protected bool _isRedWisp = false;

        /// <summary>
        /// Gets the scene object associated to this component.
        /// </summary>
        /// <returns></returns>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Serialized flag. True follows RedWisp, false follows BlueWisp.
        /// </summary>
        [TorqueXmlSchemaType()]
        public bool IsRedWisp
        {
            get { return _isRedWisp; }
            set { _isRedWisp = value; }
        }

        #region overrides

        public virtual void ProcessTick(Move move, float dt)
        {
            if (_isRedWisp)
            {
                // The IsRegistered check stops the light from tracking a wisp that has been
                // unregistered but is still referenced.
                if(RedWisp != null && RedWisp.IsRegistered == true)
                {
                    // For example, a wisp at (400,200) puts the light at (100,50) + (0,-1050),
                    // which is (100,-1000).
                    SceneObject.Position = RedWisp.Position / 4.0f;
                    SceneObject.Position += new Vector2(0, -1050);
                }
                else
                {
                    SceneObject.Position = LordatoGlobals.offScreen;
                }
            }
            else
            {
                if (BlueWisp != null && BlueWisp.IsRegistered == true)
                {
                    SceneObject.Position = BlueWisp.Position / 4.0f;
                    SceneObject.Position += new Vector2(0, -1050);
                }
                else
                {
                    SceneObject.Position = LordatoGlobals.offScreen;
                }
            }
        }

        #endregion overrides

        #region ITickObject Members

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region TorqueComponent overrides

        /// <summary>
        /// Assists in copying the settings of one particular component to another.
        /// </summary>
        /// <param name="obj">TorqueComponent</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            // The target must be a WispLighting, because the result of the cast is used without a
            // null check.
            WispLighting wispLighting = obj as WispLighting;
            wispLighting.IsRedWisp = IsRedWisp;
        }

        #endregion TorqueComponent overrides

        /// <summary>
        /// Register any interfaces (mostly Managers) that this component uses/interacts with.
        /// </summary>
        /// <param name="owner">TorqueObject</param>
        /// <returns>success</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            //grab light component
            _lightComponent = SceneObject.Components.FindComponent<T2DLightComponent>();
            _lightComponent.IsEnabled = true;
            // Ticks start only after the light component has been found and enabled.
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        /// <summary>
        /// Unregister any interfaces (mostly Managers) registered as part of _OnRegister.
        /// </summary>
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
