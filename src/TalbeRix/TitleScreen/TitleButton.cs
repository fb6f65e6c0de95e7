/*
 * Makes one title-screen menu entry that can hold focus, pass focus to linked entries and run its
 * assigned title function when pressed. Focus moves in two steps: onPosses on the new button
 * claims MenuController, shows frame 0 and moves the shared selector over it, then onUnPosses on
 * the old button resets it to frame 1. Each tick applies the chosen frame and counts down a
 * cooldown that gates focus moves. In trial mode, the X button either opens the marketplace for
 * the signed-in player or, for guests, shows a guest indicator.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarageGames.Torque;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using TalbeRix.Menu;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeRix.TitleScreen
{
	[TorqueXmlSchemaType()]
	public class TitleButton : TorqueComponent, ITickObject, IMenuControllable
	{
        private TalbeRix.Globals.TitleConstants.titleFunctions _exeMethod;
        private T2DAnimatedSprite me;
        private T2DSceneObject _down;
        private T2DSceneObject _up;
        private Vector2 originalSize;
        private Vector2 largeSize;
        bool goingUp = false;
        bool goingDown = false;
        /// <summary>
        /// Seconds left before up or down may move focus. It is set to 0.25 on every focus change.
        /// </summary>
        float coolDown;
        bool pressed = false;
        private T2DSceneObject _selector;
        bool used = false;
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Frame shown by ProcessTick: 0 while focused, 1 otherwise.
        /// </summary>
        private uint targetFrame = 1;


        [TorqueXmlSchemaType()]
        public TalbeRix.Globals.TitleConstants.titleFunctions ExeMethod
        {
            get { return _exeMethod; }
            set { _exeMethod = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject Up
        {
            get { return _up; }
            set { _up = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject Down
        {
            get { return _down; }
            set { _down = value; }
        }

        public T2DSceneObject Selector
        {
            get { return _selector; }
            set { _selector = value; }
        }

        public void rBumperPress() { }
        public void rBumperRelease() { }
        public void lBumperPress() { }
        public void lBumperRelease() { }
        public void moveLeft(){}
        public void moveRight(){}

        public void pressBack() { }
        public void releaseBack() { }

        public void moveDown(){
            

            // Focus moves only after the cooldown has gone below zero. For example, with a dt of
            // 0.016 a button needs 16 ticks after gaining focus before it can pass focus on.
            if (coolDown < 0)
            {
                TitleButton nextButton = _down.Components.FindComponent<TitleButton>();
                // The next button is possessed before this one lets go, so it takes MenuController
                // and the selector while this one only resets its own frame and flags.
                nextButton.onPosses();
                onUnPosses();

                SoundManager.Instance.PlaySound("effects", "MenuMove");
            }
        
        }
        public void moveUp()
        {
            if (coolDown < 0)
            {
                TitleButton nextButton = _up.Components.FindComponent<TitleButton>();
                nextButton.onPosses();
                onUnPosses();
                SoundManager.Instance.PlaySound("effects", "MenuMove");
            }

           
        }
        public void stop(){}

        public void press()
        {
            pressed = true;
        
        
        }
        public void release()
        {
            // used lets the title function run at most once for this component.
            if (used)
                return;

            // A release counts only after a press on this button while it had focus, because
            // losing focus clears pressed.
            if (pressed)
            {
                SoundManager.Instance.PlaySound("effects", "Select");
                Utils.TitleUtils.doTitleFuction(_exeMethod);
                used = true;
            }
        }
        public void back() { }
        public void start() { }

        public void releaseB() { }
        public void pressB() { }
        public void releaseX() { }

        T2DSceneObject _xIndicator;
        T2DSceneObject _buyIndicator;
        T2DSceneObject _guestIndicator;

        public void pressX() {
            // Outside trial mode, X does nothing.
            if (!Guide.IsTrialMode) return;

            
            //if Player is a guest simply say that they are in trial mode and they cant buy the new level.
            if (Lordato.Menu.StartScreenComponent.isGuest)
            {
                SoundManager.Instance.PlaySound("effects", "negativeBloop");
                _xIndicator.Visible = false;
                _buyIndicator.Visible = false;
                _guestIndicator.Visible = true;
                return;
            }

            //Finally if Player is LOGGED in show Market place for the Active Player Index
            switch (Lordato.Globals.LordatoGlobals.PlayerId )
            {

                 // PlayerId values 0 to 3 map to PlayerIndex One to Four, and any other value
                 // opens nothing.
                 case 0:
                        Guide.ShowMarketplace(PlayerIndex.One);
                        break;
                    case 1:
                        Guide.ShowMarketplace(PlayerIndex.Two);
                        break;
                    case 2:
                        Guide.ShowMarketplace(PlayerIndex.Three);
                        break;
                    case 3:
                        Guide.ShowMarketplace(PlayerIndex.Four);
                        break;
            }

        }

        public void onUnPosses()
        {


            goingUp = false;
            goingDown = false;

            // Clearing pressed keeps a press begun on this button from firing after focus has
            // moved away.
            pressed = false;
            targetFrame = 1;

            coolDown = 0.25f;
           

        }
        public void onPosses()
        {

            TalbeRix.Menu.MenuController.Instance.Controllable = this;
            targetFrame = 0;

            coolDown = 0.25f;
            // The single selector object is moved over whichever button has focus.
            _selector.Position = SceneObject.Position;
        }


        public virtual void ProcessTick(Move move, float dt)
        {

            // The frame is reapplied on every tick rather than only when it changes.
            me.SetAnimationFrame(targetFrame);

            coolDown -= dt;
            
        }            

        public virtual void InterpolateTick(float k){}

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
          
        }

        


        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(Owner is T2DSceneObject))
                return false;

            // The indicator objects are found by name in the object database at registration.
            _xIndicator = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("xIndicator") as T2DSceneObject;
            _buyIndicator = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("buyIndicator") as T2DSceneObject;
            _guestIndicator = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject("guestIndicator") as T2DSceneObject;

            // In trial mode, the X prompt and buy indicator are shown and the guest indicator
            // stays hidden until a guest presses X.
            if (Guide.IsTrialMode)
            {
                _xIndicator.Visible = true;
                _buyIndicator.Visible = true;
                _guestIndicator.Visible = false;
            }

            me = owner as T2DAnimatedSprite;
            originalSize= new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);
            targetFrame = 1;




            // The LevelSelect entry takes focus as soon as it registers, making it the starting
            // choice.
            if(me != null && _exeMethod == TalbeRix.Globals.TitleConstants.titleFunctions.LevelSelect)
            {
                onPosses();
            }

            ProcessList.Instance.AddTickCallback(Owner, this);

            return true;

        }

        
        protected override void _OnUnregister()
        {

            // Releases the menu controller only if this button still holds it.
            if (TalbeRix.Menu.MenuController.Instance.Controllable == this)
                TalbeRix.Menu.MenuController.Instance.Controllable = null;

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }




	}
}
