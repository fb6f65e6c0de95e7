/*
 * Invite-match menu control that only offers a way back. It takes menu focus when registered and
 * enlarges its sprite while focused. A B press followed by a release unloads the scene and returns
 * to the multiplayer screen. Other inputs are ignored, and each tick only keeps the animation
 * paused and counts coolDown down.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using TalbeRix.Utils;
using GarageGames.Torque.PlatformerDemo;


namespace TalbeRix.Menu
{
    /// <summary>
    /// Invite match menu control, backs out to the multiplayer screen
    /// </summary>
    [TorqueXmlSchemaType]
    public class InviteMatchControl : TorqueComponent, ITickObject, IMenuControllable
    {
        /// <summary>
        /// The owner as an animated sprite, switched between originalSize and largeSize.
        /// </summary>
        T2DAnimatedSprite me;

        Vector2 originalSize;
        /// <summary>
        /// 1.2 times the size captured at registration.
        /// </summary>
        Vector2 largeSize;

        float coolDown;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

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

            public void stop()
            {
            }

            public void press()
            {
            }

            public void release()
            {
            }



            public void pressBack()
            {
            }

            public void releaseBack()
            {

            }

            /// <summary>
            /// Unloads the current scene before opening the multiplayer screen.
            /// </summary>
            public void back()
            {
                GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
                StartUtils.startMultiScreen(false);
            }

            public void start()
            {
            }

            public void onUnPosses()
            {
                me.Size = originalSize;
                coolDown = 0.25f;
            }

            bool pressedB = false;
            /// <summary>
            /// Back runs only when a press was recorded first, so a release with no matching press
            /// does nothing; releaseAll then clears the flag.
            /// </summary>
            public void releaseB()
            {
                if (pressedB)
                {
                    back();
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

            /// <summary>
            /// Makes this the MenuController's target, enlarges the sprite and resets the cooldown.
            /// </summary>
            public void onPosses()
            {
                MenuController.Instance.Controllable = this;
                me.Size = largeSize;
                coolDown = 0.25f;
            }

        #endregion

        public virtual void ProcessTick(Move move, float dt)
        {
            // Paused on every tick, so the sprite holds its current frame.
            me.PauseAnimation();
            coolDown -= dt;
        }

        public virtual void InterpolateTick(float k)
        {}

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for owners that are not T2DSceneObject.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            
            me = (owner as T2DAnimatedSprite);

            originalSize = new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);

            // Gives this control menu focus immediately on registration.
            onPosses();

            // Without this callback, ProcessTick would not be called.
            GarageGames.Torque.Sim.ProcessList.Instance.AddTickCallback(Owner, this);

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

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
