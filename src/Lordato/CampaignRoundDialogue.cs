/*
 * Drives the end-of-round dialog on an animated sprite whose three paused frames show the
 * continue, quit-confirm and restart choices. Whoever hands player control to it must set
 * CurrentState first, because onPosses reads that state to decide between a won and a lost round.
 * A loss bumps a static counter shared by every instance, and on every Nth loss the dialog hides
 * and raises a hint event instead of appearing. B flips between the round's option and quit
 * confirmation, and A carries out the shown option. Continue and restart hide the dialog, return
 * player 0's control to BasicController's object and release it.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using Lordato.Globals;
using static Lordato.Globals.Characters;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using Lordato.Utils;
using GarageGames.Torque.GameUtil;
using SaveTheCore;

namespace Lordato
{
	[TorqueXmlSchemaType]
	public class CampaignRoundDialogue : TorqueComponent, ITickObject, IPieceControllable
	{
        /// <summary>
        /// Chooses the tutorial branch when continuing or restarting; onUnPosses clears it, so it
        /// holds only until the dialog lets go of control.
        /// </summary>
        public bool inTutorial;
        #region Core
        #region Member Variables

        #region Parity
        /// <summary>
        /// Event names sent through EventRouter to start or end the restart hint, and to prompt
        /// when the player leaves the restart choice on a hint round.
        /// </summary>
        public const string StartShowingHint = "StartShowingHint";
        public const string EndShowingHint = "EndShowingHint";
        public const string PromptForRestart = "PromptForRestart";
        #endregion


        public enum dialogState { AtoRestart, AtoConfirmQuit, AtoContinue }
        /// <summary>
        /// Maps each choice to the sprite frame that shows it; filled in _OnRegister with continue
        /// 0, quit 1 and restart 2.
        /// </summary>
        private Dictionary<dialogState, uint> stateToFrame = new Dictionary<dialogState, uint>();
        /// <summary>
        /// The value present when onPosses runs decides the outcome: AtoContinue means the round
        /// was won, and anything else means a loss.
        /// </summary>
        private dialogState _currentState = dialogState.AtoContinue;
		private T2DAnimatedSprite _anim;

		#endregion
		#region Accessors

		public T2DSceneObject SceneObject
		{
			get { return Owner as T2DSceneObject; }
		}
        [System.Xml.Serialization.XmlIgnore]
        public dialogState CurrentState
        {
            get { return _currentState; }
            set {_currentState = value; }
        }
		#endregion
		#region Methods

		public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
		{
		}
		#endregion
        #endregion
        #region IPieceControllable

        #region Member variables
        /// <summary>
        /// Remembers the outcome so selectB knows whether backing out of quit returns to continue
        /// or to restart.
        /// </summary>
        bool won;
        /// <summary>
        /// Static, so losses add up across dialog instances and across rounds.
        /// </summary>
        protected static int parityOfRestart = 0;
        #region Possession
        /// <summary>
        /// True when the current loss hit the hint interval; gates the hint events in selectB and
        /// doSelectRestart.
        /// </summary>
        private bool _doingParityRestart = false;
        /// <summary>
        /// selectA and selectB ignore presses unless this is set.
        /// </summary>
        private bool _possessed;
        #endregion
        #endregion
        #region Method
        #region Pieced Control
        public void onPosses()
        {
            _possessed = true;
            SceneObject.Position = LordatoGlobals.onScreenGUI;
            _anim.SetAnimationFrame(stateToFrame[_currentState]);
            if (_currentState == dialogState.AtoContinue)
            {
                won = true;
                _doingParityRestart = false;
            }
            else
            {
                won = false;
                // Example: outside campaign and tutorial the interval is 5, so the 5th, 10th and
                // 15th losses show the hint. In a campaign every second loss does, and in a
                // tutorial every loss. Campaign takes precedence when both flags are set.
                parityOfRestart++;
                int parityCounter = 5;
                if (Lordato.Globals.CampaignGlobals.inCampaign)
                {
                    parityCounter = 2;
                }
                else if (LordatoGlobals.InTutorial)
                {
                    parityCounter = 1;
                }
                if (parityOfRestart % parityCounter == 0)
                {
                    _doingParityRestart = true;
                    EventRouter.Instance.update(StartShowingHint);
                    // On a hint round the dialog stays off screen while the hint shows.
                    SceneObject.Position = LordatoGlobals.offScreen;
                }
                else
                {
                    _doingParityRestart = false;
                }

            }
            if (!_doingParityRestart)
            {
                SceneObject.Position = LordatoGlobals.onScreenGUI;
            }
            //outside a campaign, the dialog after a won round is shifted a little for layout
            if (!Lordato.Globals.CampaignGlobals.inCampaign && won && !_doingParityRestart)
            {
                SceneObject.Position = LordatoGlobals.onScreenGUI + new Vector2(-32, 10); ;
            }
            
            // Marks gameplay as stopped while the dialog holds input.
            LordatoGlobals.PlayingGame = false;
        }

        public void onUnPosses()
        {
            inTutorial = false;
            _possessed = false;
        }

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
            if (!_possessed)
            {
                return;
            }
            // Each action may load, restart or quit and unpossesses when it goes through, but the
            // frame is reapplied afterwards either way.
            switch (_currentState)
            {
                case dialogState.AtoConfirmQuit:
                    this.doConfirmQuit();
                    break;
                case dialogState.AtoContinue:
                    this.doSelectContinue();
                    break;
                case dialogState.AtoRestart:
                    this.doSelectRestart();
                    break;
            }
            _anim.SetAnimationFrame(stateToFrame[_currentState]);
        }

        public void selectB()
        {
            if (!_possessed)
            {
                return;
            }
            //Switch statement for state machine
            switch (_currentState)
            {
                case dialogState.AtoConfirmQuit:
                    // Backing out of quit confirmation returns to the option the round offered;
                    // after a loss on a hint round the hint is raised again.
                    if (won)
                    {
                        _currentState = dialogState.AtoContinue;
                    }
                    else
                    {
                        _currentState = dialogState.AtoRestart;
                        //parity show restart hint
                        if (_doingParityRestart)
                        {
                            EventRouter.Instance.update(StartShowingHint);
                        }
                    }
                    break;
                case dialogState.AtoContinue:
                    _currentState = dialogState.AtoConfirmQuit;
                    break;
                case dialogState.AtoRestart:
                    _currentState = dialogState.AtoConfirmQuit;
                    // Leaving restart for quit on a hint round raises the restart prompt.
                    if (_doingParityRestart)
                    {
                        EventRouter.Instance.update(PromptForRestart);
                    }
                    break;
            }
            // The sound plays and the frame updates on every accepted B press, showing the state
            // just chosen.
            SoundManager.Instance.PlaySound("effects", "Select");
            _anim.SetAnimationFrame(stateToFrame[_currentState]);
        }

        public void selectStart()
        {
        }

        public void selectSelect()
        {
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
        #region Selections
        /// <summary>
        /// Loads the next level for the active mode; if the loader reports false it returns early,
        /// leaving the dialog on screen and possessed.
        /// </summary>
        protected void doSelectContinue()
        {
            SoundManager.Instance.PlaySound("effects", "Select");
            if (Lordato.Globals.CampaignGlobals.inCampaign)
            {
                if (!CampaignUtils.loadNextCampaignLevel())
                {
                    return;
                }
            }
            else if (inTutorial)
            {
                if (!TutorialUtils.loadNextTutorialLevel())
                {
                    return;
                }
            }
            else
            {
                if (!ChallengeUtils.loadNextChallengeLevel())
                {
                    return;
                }
            }
            SceneObject.Position = LordatoGlobals.offScreen;
            // Player 0's input goes back to the gameplay controller's scene object before this
            // component lets go.
            PlayerManager.Instance.GetPlayer(0).ControlObject = BasicController.Instance.SceneObject;
            onUnPosses();
            
        }
        protected void doSelectRestart()
        {
            //parity end showing hint
            if (_doingParityRestart)
            {
                // Closes the hint raised in onPosses before the level restarts.
                EventRouter.Instance.update(EndShowingHint);
            }
            SoundManager.Instance.PlaySound("effects", "Select");
            SceneObject.Position = LordatoGlobals.offScreen;
            if (Lordato.Globals.CampaignGlobals.inCampaign)
            {
                // Every mode takes the level's required score off the current score before
                // restarting; for example, 1200 with a requirement of 500 leaves 700.
                ScoreComponent.Instance.Score -= RequirementComponent.Instance.Score;
                CampaignUtils.restartCurrentLevel();
            }
            else if (inTutorial)
            {
                ScoreComponent.Instance.Score -= RequirementComponent.Instance.Score;
                TutorialUtils.restartCurrentLevel();
            }
            else
            {
                ScoreComponent.Instance.Score -= RequirementComponent.Instance.Score;

                ChallengeUtils.restartCurrentLevel();
                
            }
            PlayerManager.Instance.GetPlayer(0).ControlObject = BasicController.Instance.SceneObject;
            onUnPosses();
        }
        /// <summary>
        /// Quits through QuitUtils, then plays the select sound and releases control.
        /// </summary>
        protected void doConfirmQuit()
        {
            QuitUtils.quit();
            SoundManager.Instance.PlaySound("effects", "Select");
            onUnPosses();
        }
        #endregion
        #region Torque Object Methods

        protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			// Registration fails unless the owner is a scene object, and throws if the owner is
			// not an animated sprite, because every choice is shown by frame.
			if (!(owner is T2DSceneObject))
			{
                return false;
			}
            stateToFrame.Add(dialogState.AtoConfirmQuit, 1);
            stateToFrame.Add(dialogState.AtoContinue, 0);
            stateToFrame.Add(dialogState.AtoRestart, 2);
            _anim = owner as T2DAnimatedSprite;
            if (_anim == null)
            {
                throw new Exception("Round dialog must be placed on an animated Sprite");
            }
            // Paused so the frame stays wherever SetAnimationFrame puts it.
            _anim.PauseAnimation();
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

		#region ITickObject

		public virtual void InterpolateTick(float k)
		{
		}

		#endregion

		#region ICopyable

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
		}

		#endregion
        #endregion
        #endregion
	}
}
