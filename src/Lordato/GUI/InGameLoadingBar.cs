/*
 * Keeps a loading-bar sprite tied to game events. When registered on a T2DSceneObject, the
 * component subscribes to the "LoadingGameCampaign" event, which moves its owner on screen and
 * shows it. It also subscribes to "PlayStarted", which moves the owner off screen and hides it.
 * Unregistering removes both subscriptions, so the event router no longer calls into a detached
 * component. The tick methods are empty, so all behaviour comes from these event handlers.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using TalbeRix.Menu;
using Lordato.Globals;
using TalbeRix.Dialog;
using TalbeRix.Utils;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class InGameLoadingBar : TorqueComponent, ITickObject
    {
        #region Utility

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #endregion

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region Networking

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public void showLoadBar()
        {
            // Both handlers do nothing while the component has no T2DSceneObject owner, so an
            // event fired without one is ignored.
            if (SceneObject == null) return;
            SceneObject.Position = LordatoGlobals.onScreenGUI;
            SceneObject.Visible = true;
        }

        public void hideLoadBar()
        {
            if (SceneObject == null) return;
            SceneObject.Position = LordatoGlobals.offScreen;
            SceneObject.Visible = false;
        }

        #endregion

        #region TorqueObject Operations

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            // This component requires an owner type of T2DSceneObject and this
            // component should only be attached to a T2DSceneObject.
            if (!(owner is T2DSceneObject))
                return false;
            // _OnUnregister removes these same two event and handler pairs.
            EventRouter.Instance.add("LoadingGameCampaign", showLoadBar);
            EventRouter.Instance.add("PlayStarted", hideLoadBar);
            // Only the position is set here; visibility stays as the owner was created until one
            // of the events fires.
            SceneObject.Position = LordatoGlobals.onScreenGUI;
            return true;
        }

        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove("LoadingGameCampaign", showLoadBar);
            EventRouter.Instance.remove("PlayStarted", hideLoadBar);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion
    }
}
