/*
 * A pause dialog driven through the `IPieceControllable` controller: it offers to continue,
 * restart the level or quit. `onPosses` slides the dialog onto the screen, clears the playing flag
 * and pauses the process list. A and Select resume play. B counts a loss where stats are kept and
 * restarts the current campaign, tutorial or challenge level. Start quits. Direction, trigger and
 * bumper inputs do nothing here. `_OnRegister` gives the owner a fixed name and adds no tick
 * callback.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lordato.Globals;
using Lordato.Utils;
using GarageGames.Torque.GameUtil;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class QuitOrContinue : TorqueComponent, ITickObject, SaveTheCore.IPieceControllable
    {
        #region Variables

        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        public void onPosses()
        {
            SceneObject.Position = LordatoGlobals.onScreenGUI;
            LordatoGlobals.PlayingGame = false;
            // Pausing the process list halts ticking objects for as long as the dialog is shown.
            ProcessList.Instance.IsPaused = true;
        }

        public void onUnPosses()
        {
            SceneObject.Position = LordatoGlobals.offScreen;
            // Control is cleared only if it still points at this dialog, so a controller already
            // handed to another item is kept.
            if (SaveTheCore.BasicController.Instance.ControlledItem == this) { SaveTheCore.BasicController.Instance.ControlledItem = null; }
        }

        /// <summary>
        /// While the dialog is up, movement, trigger and bumper input is ignored.
        /// </summary>
        public void moveLeft()
        {
            
        }

        public void moveRight()
        {
            
        }

        public void moveUp()
        {
            
        }

        public void moveDown()
        {
            
        }

        public void selectA()
        {
            // Control moves to the piece before `onUnPosses` runs; that makes the check in
            // `onUnPosses` fail, so the new controlled item survives.
            SaveTheCore.BasicController.Instance.ControlledItem = SaveTheCore.ControllablePiece.firstLocatoin;
            onUnPosses();
            ProcessList.Instance.IsPaused = false;
            LordatoGlobals.PlayingGame = true;
            SoundManager.Instance.PlaySound("effects", "Select");
        }

        public void selectB()
        {
            if (CampaignGlobals.inCampaign)
            {
                onUnPosses();
                // The level number is 1-based, so level 3 records into index 2. `Math.Abs` maps
                // level 0 to index 1 rather than -1. The loss is counted before the restart.
                LordatoGlobals.Stats.CampLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)].Losses++;
                CampaignUtils.restartCurrentLevel();
                
            }
            else if (LordatoGlobals.InTutorial)
            {
                // Tutorial restarts record no loss.
                onUnPosses();
                TutorialUtils.restartCurrentLevel();
            }
            else
            {
                onUnPosses();
                // Same indexing as the campaign branch, but it writes to the challenge stats.
                LordatoGlobals.Stats.ChallengeLevels[Math.Abs(LordatoGlobals.CurrentLevel - 1)].Losses++;
                ChallengeUtils.restartCurrentLevel();
            }
        }

        public void selectStart()
        {
            // The select sound is played after `QuitUtils.quit` returns.
            QuitUtils.quit();
            SoundManager.Instance.PlaySound("effects", "Select");
        }

        public void selectSelect()
        {
            // Behaves exactly like `selectA`: it resumes play and returns control to the piece.
            SaveTheCore.BasicController.Instance.ControlledItem = SaveTheCore.ControllablePiece.firstLocatoin;
            onUnPosses();
            ProcessList.Instance.IsPaused = false;
            LordatoGlobals.PlayingGame = true;
            SoundManager.Instance.PlaySound("effects", "Select");
        }

        public void rightTrigger()
        {
            
        }

        public void leftTrigger()
        {
            
        }

        public void rightBumper()
        {
            
        }

        public void leftBumper()
        {
            
        }

		#endregion

        #region ITickObject Members

        // ProcessTick is called at a regular interval (default is 32 per second)
        public virtual void ProcessTick(Move move, float dt)
        {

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

        // This is called when the object is registered with the game engine
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (owner is T2DSceneObject == false)
                return false;

            // Every instance gives its owner this same name.
            SceneObject.Name = "QuitOrContinue";
			
            return true;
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
