/*
 * Switches the owner's visibility as the versus match moves along. The object is shown when the
 * StartChooseAvatar event fires and hidden when StartGameWait fires. Both handlers are subscribed
 * at registration and removed at unregistration. Until the first event arrives, the object keeps
 * the visibility the scene gave it.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class VSMarkerComponent : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #region ITickObject implementation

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

        #endregion

        /// <summary>
        /// The null check covers a router call that arrives when the owner is not a scene object.
        /// </summary>
        public void doVisible() {
            if (SceneObject != null)
            {
                SceneObject.Visible = true;
            }
        }

        public void doInvisible()
        {
            if (SceneObject != null)
            {
                SceneObject.Visible = false;
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // Both event names come from MultiGlobals, which keeps the strings in one place for
            // every subscriber.
            EventRouter.Instance.add(Globals.MultiGlobals.StartChooseAvatar, this.doVisible);
            EventRouter.Instance.add(Globals.MultiGlobals.StartGameWait, this.doInvisible);


            return true;
        }

        protected override void _OnUnregister()
        {
            // This removal mirrors the two subscriptions, so the router stops calling these
            // methods once the component is gone.
            EventRouter.Instance.remove(Globals.MultiGlobals.StartChooseAvatar, this.doVisible);
            EventRouter.Instance.remove(Globals.MultiGlobals.StartGameWait, this.doInvisible);

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
