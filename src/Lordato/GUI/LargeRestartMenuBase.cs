/*
 * Drives a hint panel through three router events. StartShowingHint makes the owner visible on
 * frame 0 near the GUI position and initialises the dialog view. PromptForRestart switches it to
 * frame 1, and EndShowingHint moves it off screen. The handlers are added on register and removed
 * on unregister with the same delegates.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using Lordato.PauseGUI;
using Lordato.Globals;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class LargeRestartMenuBase : TorqueComponent, ITickObject
    {

        #region Properties

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #endregion

        #region TorqueComponent

        /// <summary>
        /// Empty hooks for subclasses; this class adds no tick callback, so they only run if
        /// something else registers one.
        /// </summary>
        virtual public void ProcessTick(Move move, float dt)
        {
        }

        virtual public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        protected void endShowingHint()
        {
            // Only the position changes; Visible stays true, and startShowingHint sets it again
            // anyway.
            this.SceneObject.Position = LordatoGlobals.offScreen;
        }

        protected void startShowingHint()
        {
            this.SceneObject.Visible = true;

            (this.SceneObject as T2DAnimatedSprite).SetAnimationFrame(0);

            // Subtracting (0, 400) shifts the panel 400 units along negative Y from onScreenGUI;
            // for example, onScreenGUI at (0, 0) places it at (0, -400).
            this.SceneObject.Position = LordatoGlobals.onScreenGUI - new Microsoft.Xna.Framework.Vector2(0, 400);

            DialogView.Instance.init();
        }

        protected void promptForRestart()
        {

            (this.SceneObject as T2DAnimatedSprite).SetAnimationFrame(1);
        }

        #region TorqueObject

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            EventRouter.Instance.add("EndShowingHint", endShowingHint);
            EventRouter.Instance.add("StartShowingHint", startShowingHint);

            EventRouter.Instance.add("PromptForRestart", promptForRestart);


            return true;
        }

        protected override void _OnUnregister()
        {
          
            EventRouter.Instance.remove("EndShowingHint", endShowingHint);
            EventRouter.Instance.remove("StartShowingHint", startShowingHint);
            EventRouter.Instance.remove("PromptForRestart", promptForRestart);
            
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {


            base._RegisterInterfaces(owner);
        }

        #endregion
    }
}
