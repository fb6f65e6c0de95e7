/*
 * Implements a multiplayer menu button that cycles through four configurable title actions with
 * left and right, showing the selected one as an animation frame. Releasing after a press runs the
 * queued action through TitleUtils.doTitleFuction. Left and right moves are throttled by a
 * 0.25-second cooldown that ProcessTick counts down. Registration captures the sprite sizes, takes
 * menu control only if the first action is Invite, and adds the tick callback. Pressing and then
 * releasing B unloads the game and returns to the title screen.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalbeRix.Globals;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;


using GarageGames.Torque.Materials;

using Microsoft.Xna.Framework.Media;

using TalbeRix.Utils;

using GarageGames.Torque.PlatformerDemo;

using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeRix.Menu
{
    [TorqueXmlSchemaType]
    public class MutltiButton : TorqueComponent, ITickObject, IMenuControllable
    {
        private T2DAnimatedSprite me;
        private T2DSceneObject _down;
        private T2DSceneObject _up;

        private Vector2 originalSize;
        private Vector2 largeSize;

        private bool goingUp;
        private bool goingDown;

        private float coolDown;

        /// <summary>
        /// The four actions correspond to curExe values 1 to 4 and to animation frames 0 to 3 in
        /// setQueuedExe.
        /// </summary>
        private TitleConstants.titleFunctions _exeMethod = TitleConstants.titleFunctions.Invite;
        private TitleConstants.titleFunctions _secondExe = TitleConstants.titleFunctions.Quickmatch;
        private TitleConstants.titleFunctions _thirdExe = TitleConstants.titleFunctions.HostGame;
        private TitleConstants.titleFunctions _fourtExe = TitleConstants.titleFunctions.FindGame;

        /// <summary>
        /// Holds the action that release runs. It is set from ExeMethod at registration and changed
        /// by setQueuedExe.
        /// </summary>
        private TitleConstants.titleFunctions queuedExe = TitleConstants.titleFunctions.Invite;

        /// <summary>
        /// curExe starts at 1 to match queuedExe starting as ExeMethod, and it wraps within 1 to
        /// numExes.
        /// </summary>
        private int numExes = 4;
        private int curExe = 1;

        /// <summary>
        /// Set by press, so a release with no preceding press on this control does nothing. It is
        /// cleared by onUnPosses and releaseAll.
        /// </summary>
        private bool pressed;
        private bool pressedB;
        #region Properties
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [TorqueXmlSchemaType]
        public TitleConstants.titleFunctions ExeMethod
        {
            get { return _exeMethod; }
            set { _exeMethod = value;}
        }

        [TorqueXmlSchemaType]
        public TitleConstants.titleFunctions SecondExe
        {
            get { return _secondExe; }
            set { _secondExe = value; }
        }

        [TorqueXmlSchemaType]
        public TitleConstants.titleFunctions ThirdExe
        {
            get { return _thirdExe; }
            set { _thirdExe = value; }
        }

        [TorqueXmlSchemaType]
        public TitleConstants.titleFunctions FourthExe
        {
            get { return _fourtExe; }
            set { _fourtExe = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject Up
        {
            get { return _up; }
            set { _up = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject Down
        {
            get { return _down; }
            set { _down = value; }
        }
        #endregion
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

        public void pressBack()
        {
        }

        public void releaseBack()
        {
        }

        public void moveLeft()
        {
            // A move is accepted only once the cooldown has gone below zero, roughly a quarter
            // second after the last move or control change.
            if (coolDown < 0)
            {
                curExe--;
                // Wraps backward, so moving left from 1 gives 4.
                if (curExe < 1)
                    curExe = numExes;
                setQueuedExe();
                coolDown = 0.25f;
            }
        }

        public void moveRight()
        {
            if (coolDown < 0)
            {
                curExe++;
                // Wraps forward, so moving right from 4 gives 1.
                if (curExe > numExes)
                    curExe = 1;
                setQueuedExe();
                coolDown = 0.25f;
            }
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
            pressed = true;
        }

        public void release()
        {
            if (pressed)
                TitleUtils.doTitleFuction(queuedExe);
        }

        public void back()
        {
            GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
            StartUtils.startTitleScreen();
        }

        public void start()
        {
        }

        public void onUnPosses()
        {
            // Restores the normal size and clears the pending press. The cooldown reset blocks
            // moves for a moment if control returns.
            goingUp = false;
            goingDown = false;
            pressed = false;
            me.Size = originalSize;
            coolDown = 0.25f;
        }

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

        public void onPosses()
        {
            MenuController.Instance.Controllable = this;
            me.Size = largeSize;
            coolDown = 0.25f;
        }
        #endregion
        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
            me.PauseAnimation();
            coolDown -= dt;
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion
        #region Overrides
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
            {
                return false;
            }

            me = owner as T2DAnimatedSprite;
            me.PauseAnimation();
            // Sizes are captured before onPosses can enlarge the sprite.
            originalSize = new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);
            queuedExe = _exeMethod;
            // Only a button whose first action is Invite takes control at load, so that button
            // starts focused.
            if (me != null && _exeMethod == TitleConstants.titleFunctions.Invite)
            {
                onPosses();
            }

            // Register so updates get called
            ProcessList.Instance.AddTickCallback(Owner, this);

            
            return true;
        }

        private void releaseAll()
        {
            pressed = false;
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
        #endregion

        /// <summary>
        /// Copies the action for curExe into queuedExe and shows frame curExe - 1. For example,
        /// curExe 3 queues ThirdExe (HostGame by default) and shows frame 2. Pausing keeps that
        /// frame from advancing.
        /// </summary>
        private void setQueuedExe()
        {
            switch (curExe)
            {
                case 1:
                    queuedExe = ExeMethod; break;
                case 2:
                    queuedExe = SecondExe; break;
                case 3:
                    queuedExe = ThirdExe; break;
                case 4:
                    queuedExe = FourthExe; break;
                // The wrapping in moveLeft and moveRight keeps curExe between 1 and 4, so this
                // case is not reached while numExes is 4.
                default:
                    break;
            }
            me.SetAnimationFrame((uint)(curExe - 1));
            me.PauseAnimation();
        }
    }
}
