/*
 * A menu item component for quick match. On registration it stores its owner as an animated
 * sprite, records the normal size and a size 1.2 times larger, and takes menu control at once, so
 * it shows enlarged. Each tick it keeps the animation paused and counts down a cooldown. Pressing
 * and then releasing B unloads the game and opens the multi-screen start. Every other input
 * handler is empty.
 */
using System;

using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalbeRix.Globals;
using TalbeRix.Utils;

namespace TalbeRix.Menu
{
    [TorqueXmlSchemaType]
    public class QuickMatchControl : TorqueComponent, ITickObject, IMenuControllable
    
    {
        #region Variables

        private T2DAnimatedSprite me;
        private Vector2 originalSize;
        private Vector2 largeSize;
        /// <summary>
        /// Seconds left: reset to 0.25 when focus is gained or lost and reduced by `dt` each tick.
        /// At 32 ticks per second it passes zero after 8 ticks.
        /// </summary>
        float coolDown;

        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        public void rBumperPress() { }

        public void rBumperRelease() { }

        public void lBumperPress() { }

        public void lBumperRelease() { }

        public void pressBack() { }

        public void releaseBack() { }

        public void moveLeft() { }

        public void moveRight(){}

        public void moveDown(){}
        
        public void moveUp(){}

        public void stop() { }

        public void press() { }

        public void release() { }
        
        public void back() 
        {
            // The current game is unloaded before the multi-screen start is opened.
            GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
            StartUtils.startMultiScreen(false);            
        }

        public void start() { }

        public void onUnPosses()
        {
            
            // Restores the size recorded at registration.
            me.Size = originalSize;
            coolDown = 0.25F;
        }

        /// <summary>
        /// Set by `pressB`, so a B release with no earlier press on this control does nothing.
        /// </summary>
        private bool pressedB = false;

        public void releaseB() 
        {
            if (pressedB)
            {
                back();
                releaseAll();
            }
        }

        public void pressB() { pressedB = true; }

        public void releaseX() { }
        public void pressX() { }

        public void onPosses() 
        {
            // Claims the menu controller, then shows the enlarged size as the focus cue.
            MenuController.Instance.Controllable = this;
            me.Size = largeSize;
            coolDown = 0.25F;
        }

		#endregion

 

        #region ITickObject Members

        // ProcessTick is called at a regular interval (default is 32 per second)
        public virtual void ProcessTick(Move move, float dt)
        {
            // Pausing on every tick holds the sprite on its current frame.
            me.PauseAnimation();

            coolDown -= dt;

        }

        // InterpolateTick is called every rendering frame
        public virtual void InterpolateTick(float k)
        {

        }

		#endregion

        // CopyTo is only used in advanced scenarios where code is creating new components
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (owner is T2DSceneObject == false)
                return false;

            // The owner must be a `T2DAnimatedSprite`; `me` is used on the next line without a
            // check.
            me = owner as T2DAnimatedSprite;
            originalSize = new Vector2(me.Size.X, me.Size.Y);
            // The enlarged size scales both axes: 100×40 becomes 120×48.
            largeSize = Vector2.Multiply(me.Size, 1.2F);

            // The control takes focus as soon as it is registered, before its tick callback is
            // added.
            onPosses();

            ProcessList.Instance.AddTickCallback(this.Owner, this);
			
            return true;
        }

        private void releaseAll()
        {
            // Clears the B flag so the next back action needs a fresh press.
            pressedB = false;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        // This is used to register all interfaces for this component
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
