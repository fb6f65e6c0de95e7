/*
 * Sign-in menu screen that receives gamepad input from the menu controller once onPosses makes it
 * the active controllable. Taking possession enlarges its sprite by a fifth and shows it together
 * with the XboxLive object; losing possession restores the size and hides both. Only button B
 * acts: a press arms a flag, and the next release unloads the game and starts the title screen.
 * Every other input is ignored.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;
using TalbeRix.Menu;

namespace TalbeRix.Menu
{
    [TorqueXmlSchemaType]
    public class SignInControl : TorqueComponent, ITickObject, IMenuControllable
    {
        #region Public data

        /// <summary>
        /// Used for convenience (and clarity) in the template
        /// </summary>
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        /// <summary>
        /// Owner sprite, hidden at registration and shown only while this screen is possessed.
        /// </summary>
        private T2DStaticSprite me;
        private T2DSceneObject _start;
        private T2DSceneObject _xboxLive;

        // Magnifier variables
        Vector2 originalSize;
        /// <summary>
        /// Sizes captured at registration. For example, a 100 by 50 sprite gets a large size of 120
        /// by 60.
        /// </summary>
        Vector2 largeSize;
        /// <summary>
        /// Reset to 0.25 seconds on every possession change and lowered by the tick time on every
        /// tick.
        /// </summary>
        float coolDown;
        /// <summary>
        /// Set by pressB and cleared by releaseAll. A B release without a matching press seen here
        /// does nothing.
        /// </summary>
        private bool pressedB;

        #endregion

        #region Properties

        [TorqueXmlSchemaType]
        public T2DSceneObject MultiButton { get { return _start; } set { _start = value; } }
        [TorqueXmlSchemaType]
        public T2DSceneObject XboxLive { get { return _xboxLive; } set { _xboxLive = value; } }

        #endregion //Properties

        #region IMenuControllable Members

        public void rBumperPress()
        {
        }

        public void rBumperRelease()
        {
        }

        public void lBumperPress()
        {
        }

        public void lBumperRelease()
        {
        }

        public void moveLeft()
        {
        }

        public void moveRight()
        {
        }

        public void moveDown()
        {
        }

        public void moveUp()
        {
        }

        public void pressBack()
        {
        }

        public void releaseBack()
        {
        }

        public void stop()
        {
        }

        public void press()
        {
        }

        public void release()
        {
        }

        /// <summary>
        /// Unloads the running game before starting the title screen; releaseB is the only caller
        /// shown.
        /// </summary>
        public void back()
        {
            GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
            Utils.StartUtils.startTitleScreen();
        }

        public void start()
        {
        }

        /// <summary>
        /// Reverses onPosses, except that it leaves the menu controller's controllable untouched;
        /// the next onPosses call replaces it.
        /// </summary>
        public void onUnPosses()
        {
            me.Size = originalSize;
            coolDown = 0.25f;
            me.Visible = false;
            XboxLive.Visible = false;
        }

        /// <summary>
        /// Goes back if B was pressed before this release
        /// </summary>
        public void releaseB()
        {
            // Requires a press followed by a release, so holding B does nothing until the button
            // is let go.
            if (pressedB)
            {
                back();
                // Clears the flag after going back so that a later release does not trigger it
                // again.
                releaseAll();
            }
        }

        public void pressB()
        {
            pressedB = true;
        }

        public void releaseX()
        {
        }

        public void pressX()
        {
        }

        public void onPosses()
        {
            // Claims the menu controller, so all pad, stick and button input comes here until
            // another controllable takes over.
            MenuController.Instance.Controllable = this;
            me.Size = largeSize;
            coolDown = 0.25f;
            me.Visible = true;
            _xboxLive.Visible = true;
        }

        #endregion //IMenuControllable

        #region ITickObject Members


        /// <summary>
        /// Responsibility: count down the magnifier cooldown
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public virtual void ProcessTick(Move move, float dt)
        {
            coolDown -= dt;
        }
        /// <summary>
        /// Game responsibility: interpolation
        /// Core responsibility: remain at the current position and maintain it
        /// </summary>
        /// <param name="k"></param>
        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region Component Copy Methods

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion //Component Copy Methods

        #region Torque Managed Methods

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

            me = owner as T2DStaticSprite;
            me.Visible = false;
            // Records the size at registration as the size onUnPosses restores.
            originalSize = new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);

            ProcessList.Instance.AddTickCallback(base.Owner, this);

            return true;
        }

        private void releaseAll()
        {
            pressedB = false;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Core responsibility: registers the interfaces of the subcomponents
        /// </summary>
        /// <param name="owner"></param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion //Torque Managed Methods
    }
}
