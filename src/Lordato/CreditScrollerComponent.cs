/*
 * Shows a list of credit sprites one at a time, taking each through a fade in, a hold and a fade
 * out using states registered with the shared FSM. The component also acts as the menu
 * controllable, so releasing B returns to the title screen. _OnRegister registers the three
 * states, adds the tick callback and takes menu control. Each tick lazily enters the fade-in state
 * on the first tick, then calls the current state's update to advance the timer and set
 * visibility, then runs FSM.Execute so the state can name its successor. FadingIn.Enter fetches
 * the next credit by name from the object database and places it at the owner. After the last
 * credit has been shown, fading out is skipped and the FSM stays put, so the last credit remains
 * fully visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using TalbeRix.Menu;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using System.Xml.Serialization;
using GarageGames.Torque.PlatformerDemo;
using TalbeRix.Utils;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class CreditScrollerComponent : TorqueComponent, ITickObject, IFSMObject, IMenuControllable
    {
        #region FSMState's
        /// <summary>
        /// Base for the registered states. update advances the shared timer, and Execute returning
        /// null keeps the FSM in the current state.
        /// </summary>
        protected class CreditState : FSMState
        {
            public virtual void update(float dt, CreditScrollerComponent csc)
            {
                // elapsed is the outer class's static field, so all states and all instances share
                // one timer; each state's Enter zeroes it.
                elapsed += dt;
                
            }
            public override string Execute(IFSMObject obj)
            {
                return null;
            }
        }
        protected class FadingOut : CreditState {
            override public void update(float dt, CreditScrollerComponent csc)
            {
                elapsed += dt;

                // Once every credit has been shown, this state does not fade, so the final credit
                // stays at full visibility.
                if (csc.CurrentIndex >= csc.Credits.Count)
                {
                    return;
                }

                // Example: with fadeOutTime 2 and elapsed 0.5, the visibility level is 1 - 0.25 =
                // 0.75, clamped to the range 0 to 1.
                csc.CurrentObject.VisibilityLevel = MathHelper.Clamp(1f-elapsed/csc.fadeOutTime, 0, 1);
            }

            public override void Enter(IFSMObject obj)
            {
                elapsed = 0;
                
                base.Enter(obj);
            }

            public override string Execute(IFSMObject obj)
            {
                // With no credits left, the FSM stays in this state for good, which ends the
                // sequence.
                if (((CreditScrollerComponent)obj).CurrentIndex >= ((CreditScrollerComponent)obj).Credits.Count)
                {
                    return null; 
                }
                // The state moves on only once elapsed strictly exceeds fadeOutTime, then returns
                // to FadeInState for the next credit.
                if(elapsed > ((CreditScrollerComponent)obj).fadeOutTime){
                    return Fade_in_State;
                }
                return null;
            }
        }
        protected class FadingIn : CreditState
        {
            public override void Enter(IFSMObject obj)
            {
                CreditScrollerComponent csc = (CreditScrollerComponent)obj;

                // The previous credit is hidden outright before the next one is fetched.
                if (csc.CurrentObject != null)
                {
                    csc.CurrentObject.Visible = false;
                }
                 
                // The post-increment reads Credits[CurrentIndex] and then advances it, so the
                // first entry leaves CurrentIndex at 1. Credits needs at least one name, since the
                // first tick indexes it.
                csc.CurrentObject = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(csc.Credits[csc.CurrentIndex++]);
                // The credit must be a T2DStaticSprite with a SimpleMaterial; color blending is
                // switched on before its visibility is faded.
                T2DStaticSprite temp = (T2DStaticSprite)csc.CurrentObject;
                SimpleMaterial tmpmat = (SimpleMaterial)temp.Material;
                tmpmat.IsColorBlended = true;

                // Every credit appears at the owner's position, starting fully transparent.
                csc.CurrentObject.Position = csc.SceneObject.Position;
                csc.CurrentObject.VisibilityLevel = 0;
                elapsed = 0;
                base.Enter(obj);
            }

            public override void update(float dt, CreditScrollerComponent csc)
            {
                elapsed += dt;
                // Example: with fadeInTime 1.5 and elapsed 0.3, the visibility level is 0.2.
                csc.CurrentObject.VisibilityLevel = MathHelper.Clamp(elapsed/csc.fadeInTime, 0, 1);
            }
            public override string Execute(IFSMObject obj)
            {
                if (elapsed > ((CreditScrollerComponent)obj).fadeInTime)
                {
                    return Hold_State;
                }
                return null;
            }
        }
        protected class RunOutFromRightState : FSMState{
            public void update()
            {
            }
            public override string Execute(IFSMObject obj){
                return null;
            }
        
        }

        /// <summary>
        /// Keeps the credit fully visible for HoldTime seconds and then hands over to FadeOutState.
        /// </summary>
        protected class Holding : CreditState
        {
            public override void update(float dt, CreditScrollerComponent csc)
            {
                elapsed += dt;
                csc.CurrentObject.VisibilityLevel = 1f;
            }

            public override void Enter(IFSMObject obj)
            {
                elapsed = 0;
                base.Enter(obj);
            }

            public override string Execute(IFSMObject obj)
            {
                if (elapsed > ((CreditScrollerComponent)obj).HoldTime)
                {
                    return Fade_Out_State;
                }
                return null;
            }
        }

        #endregion
        /// <summary>
        /// State names act as FSM keys; _OnRegister registers only Fade_in_State, Fade_Out_State
        /// and Hold_State.
        /// </summary>
        const string Run_In_From_Left_State = "RunInFromLeftState";
        const string Run_In_From_Right_State = "RunInFromRightState";
        const string Run_Out_From_Left_State = "RunOutFromLeftState";
        const string Run_Out_From_Right_State = "RunOutFromRightState";
        const string Fade_Out_From_Right_State = "FadeOutFromRightState";
        const string Fade_in_From_Right_State = "FadeInFromRightState";
        const string Fade_Out_From_Left_State = "FadeOutFromLeftState";
        const string Fade_in_From_Left_State = "FadeInFromLeftState";
        const string Fade_in_State = "FadeInState";
        const string Fade_Out_State = "FadeOutState";
        const string Hold_State = "HoldState";


        #region Vars
        /// <summary>
        /// Index of the next credit to fetch; after FadingIn.Enter it is one past the credit on
        /// screen.
        /// </summary>
        public int CurrentIndex = 0;
        /// <summary>
        /// Credit sprite currently being faded or held.
        /// </summary>
        public T2DSceneObject CurrentObject;
        T2DSceneObject _phaseBack;
        T2DSceneObject _phaseMid;
        T2DSceneObject _phaseFront;
        T2DSceneObject _back;
        
        T2DScroller _midScroller;
        T2DScroller _frontScroller;

        /// <summary>
        /// Names of scene objects that FadingIn looks up in the object database, in display order.
        /// </summary>
        List<string> _credits = new List<string>();

        bool _runRight;
        //they all end with a "Time" this sets how long they have to do the action in seconds
        float _fadeInTime;
        float _fadeOutTime;
        float _holdTime;

        T2DSceneObject _runner;
        float _runnerY;
        
        #endregion

        #region properties
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }
        [TorqueXmlSchemaType]
        public T2DSceneObject PhaseBack
        {
            get { return _phaseBack; }
            set { _phaseBack = value; }
        }
        [TorqueXmlSchemaType]
        public T2DSceneObject PhaseMid
        {
            get { return _phaseMid; }
            set { _phaseMid = value; }
        }
        [TorqueXmlSchemaType]
        public T2DSceneObject PhaseFront
        {
            get { return _phaseFront; }
            set { _phaseFront = value; }
        }
        [TorqueXmlSchemaType]
        public bool RunRight
        {
            get { return _runRight; }
            set { _runRight = value; }
        }
        [TorqueXmlSchemaType]
        public List<string> Credits
        {
            get { return _credits; }
            set { _credits = value; }
        }
        [TorqueXmlSchemaType]
        public float fadeInTime
        {
            get { return _fadeInTime; }
            set { _fadeInTime = value; }
        }
        [TorqueXmlSchemaType]
        public float fadeOutTime
        {
            get { return _fadeOutTime; }
            set { _fadeOutTime = value; }
        }
        [TorqueXmlSchemaType]
        public float HoldTime
        {
            get { return _holdTime; }
            set { _holdTime = value; }
        }
        [TorqueXmlSchemaType]
        public T2DSceneObject Runner
        {
            get { return _runner; }
            set { _runner = value; }
        }
        /// <summary>
        /// FSM state is runtime-only and is kept out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public FSMState CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; }
        }
        [XmlIgnore]
        public FSMState PreviousState
        {
            get { return _prevState; }
            set { _prevState = value; }
        }
        #endregion

        #region ITickObject Members
        //beginning state is fading in
        private FSMState _currentState;
        private FSMState _prevState;
        protected static float elapsed;

        /// <summary>
        /// Drives the FSM once per tick and keeps the menu view attached to the canvas.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt)
        {
            // The first tick enters the fade-in state directly; the states were registered in
            // _OnRegister, so they can be found here.
            if(CurrentState == null){
                CurrentState = FSM.Instance.GetState(this, Fade_in_State);
                CurrentState.Enter(this);
            }
            ((CreditState)CurrentState).update(dt,this);
            FSM.Instance.Execute(this);
            // Each tick pushes the menu view to the back of the canvas and sets its folder to the
            // canvas again.
            GUICanvas.Instance.PushObjectToBack(MenuView.Instance);
            MenuView.Instance.Folder = GUICanvas.Instance;
        }

        public virtual void InterpolateTick(float k) { }
        #endregion
        #region componment stuff

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        #endregion

        
        
        #region IMenuControllable Members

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
        #region unused buttons

        public void release()
        {
        }

        #endregion

        #region pause Functions

        /// <summary>
        /// Set on B press so that a release only acts after a press this component has seen.
        /// </summary>
        bool _holdB = false;
        
        //on press = B on the control pad
        public void pressBack()
        {
            
        }
        //on release = let go of B on control pad
        public void releaseBack(){}
        //on press = B
        public void pressB()
        {
            _holdB = true;
        }
        //on release = let go of B
        public void releaseB()
        {
            // A release returns to the title screen only once a credit has been fetched
            // (CurrentIndex > 0); otherwise it just clears the flag.
            if(_holdB){
                if (CurrentIndex > 0)
                {
                    back();
                }
                else
                {
                    _holdB = false;
                }
            }
        }
        //on press = X
        public void pressX()
        {
        }
        //on release = let go of X
        public void releaseX()
        {
        }
        /// <summary>
        /// Unloads everything, flags every registered scene object for deletion, and only then
        /// starts the title screen.
        /// </summary>
        public void back(){
            GarageGames.Torque.PlatformerDemo.Game.Instance.unloadAll();
            foreach (T2DSceneObject item in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()){
				if (item.IsRegistered)
				{
					item.MarkForDelete = true;
				}
			}
            StartUtils.startTitleScreen();
		}

        #endregion

        public void start()
        {
        }

        #region unused buttons on controls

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

        #endregion

        public void onUnPosses()
        {
        }
        public void onPosses()
        {
        }

        #endregion

        #region private methods
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for owners that are not scene objects, before any state or
            // callback is set up.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)){ 
                return false;}
            
            // States are registered before the tick callback is added, so the first ProcessTick
            // can find FadeInState.
            FSM.Instance.RegisterState<FadingIn>(this, Fade_in_State);
            FSM.Instance.RegisterState<FadingOut>(this, Fade_Out_State);
            FSM.Instance.RegisterState<Holding>(this, Hold_State);
            ProcessList.Instance.AddTickCallback(owner, this);
            MenuView.Instance.Folder = GUICanvas.Instance;
            // This component becomes the target of menu controller input, which is how pressB and
            // releaseB get called.
            MenuController.Instance.Controllable = this;
            return true;
        }
        protected override void _OnUnregister()
        {
            // The menu view is given a new empty folder, which detaches it from the canvas it was
            // tied to during ticks.
            MenuView.Instance.Folder = new TorqueFolder();
            base._OnUnregister();
        }
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        #endregion 
        
    }
}
