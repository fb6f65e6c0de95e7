/*
 * Removes editor-only marker objects at runtime: as soon as the component registers on a scene
 * object, it hides that object and flags it for deletion, so it never takes part in play. Its tick
 * methods are empty, and its other overrides only defer to the base class.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using System.Collections.Generic;


namespace Lordato
{
    [TorqueXmlSchemaType]
    public class EditorMarkerComponent : TorqueComponent, ITickObject
    {

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt) { }
        public virtual void InterpolateTick(float k) { }

        #endregion

		public override void CopyTo(TorqueComponent obj)
		{
			
            base.CopyTo(obj);
		}

        #region Private stuff

        #region Component Setup

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Owners that are not scene objects are rejected before anything is hidden or deleted.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;
           
            SceneObject.MarkForDelete = true;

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

        #endregion 
        #endregion
    }
}
