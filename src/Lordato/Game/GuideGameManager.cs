/*
 * Pauses and resumes the game while the system guide overlay is visible, using a two-state machine
 * run by the Torque FSM. The constructor registers both states, starts in the playing state and
 * launches a background thread that calls update every 50 ms until the game's gameOver flag is
 * set. Each update lets FSM.Instance.Execute run the current state's Execute, whose non-null
 * return names the next state. Entering the guide state pauses sound cues and sets the engine time
 * scale to zero, and leaving it restores both.
 */
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using GarageGames.Torque.GameUtil;

namespace Lordato.Game
{
    public class GuideGameManager : IFSMObject
    {
        protected const string Playing_Game_State = "PlayingGameState";

        protected const string Guide_Showing_State = "GuideShowingState";

        /// <summary>
        /// Set by the constructor as well as by Instance, so constructing a manager directly also
        /// makes it the shared one.
        /// </summary>
        private static GuideGameManager _instance;
        private FSMState _currentState;
        private FSMState _prevState;
        private GuideChecker _checker;

        public GuideGameManager()
        { 
            FSM.Instance.RegisterState<PlayingGameState>(this, Playing_Game_State);    
    
            FSM.Instance.RegisterState<GuideShowingState>(this, Guide_Showing_State);   
    
            // Both states must be registered first, because GetState looks up the name registered
            // above.
            this.CurrentState = FSM.Instance.GetState(this, Playing_Game_State);

            // Must be assigned before the thread starts: checkGuide reaches this object through
            // Instance, and a null _instance there would make it construct a second manager.
            _instance = this;
            _checker = new GuideChecker();
            Thread checkThread = new Thread(_checker.checkGuide);
            checkThread.Start();
        }

        public void init()
        { 
        }

        #region IFSMObject Members

        public FSMState CurrentState
        {
            get
            {
                return this._currentState;
            }
            set
            {
                this._currentState = value;
            }
        }

        public FSMState PreviousState
        {
            get
            {
                return this._prevState;
            }
            set
            {
                this._prevState = value;
            }
        }

        /// <summary>
        /// Lazily creates the manager on first access, which also starts the polling thread.
        /// </summary>
        public static GuideGameManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GuideGameManager();
                }
                return _instance;
            }
        }
        #endregion

        public void update()
        {
            FSM.Instance.Execute(this);
        }


        protected class PlayingGameState : FSMState
        {

            public override void Enter(IFSMObject obj)
            {
                base.Enter(obj);    
            }

            public override string Execute(IFSMObject obj)
            {

                if (Guide.IsVisible)
                {
                    return Guide_Showing_State;  // we return the state name we want to transition to.               
                }

                return null;
            }

            public override void Exit(IFSMObject obj)
            {
                base.Exit(obj);    
            }  

        }

        protected class GuideShowingState : FSMState
        {

            public override void Enter(IFSMObject obj)
            {
                SoundManager.Instance.GuidePauseAllCues();
                // A time scale of 0 freezes game time while the guide is shown.
                StarterGame2D.Game.Instance.Engine.GameTimeScale = 0f;
                base.Enter(obj);    
            }

            public override string Execute(IFSMObject obj)
            { 
                if (!Guide.IsVisible)
                {
                    return Playing_Game_State;  // we return the state name we want to transition to.
                }

                return null;
            }

            public override void Exit(IFSMObject obj)
            {
                SoundManager.Instance.GuideResumeAllCues();
                StarterGame2D.Game.Instance.Engine.GameTimeScale = 1f;
                base.Exit(obj);    
            } 
        }

        protected class GuideChecker
        {
            public void checkGuide()
            {
                do
                {
                    // The loop tests gameOver only after each update and 50 ms sleep, so at least
                    // one update always runs.
                    GuideGameManager.Instance.update();
                    Thread.Sleep(50);
                } while (!StarterGame2D.Game.gameOver);
            }
        }
    }
}
