using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TalbeRix.Menu;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Lordato.Globals;
using static Lordato.Globals.Characters;
using Lordato.Music;

namespace Lordato
{
    /// <summary>
    /// <para>
    /// TorqueComponent that drives the sound options menu: it switches between the effects,
    /// music and dialog sliders and changes their volume. It is also an ITickable itself.
    /// </para>
    /// <para>
    /// It is also a child of TorqueComponent and must override abstract methods.
    /// </para>
    /// </summary>
    [TorqueXmlSchemaType()]
    public class SoundControl : TorqueComponent, ITickObject, IMenuControllable, IFSMObject
    {
        #region Class Properties / Accessors

        protected const string Effects_State = "EffectsState";
        protected const string Dialog_State = "DialogState";
        protected const string Music_State = "MusicState";

        /// <summary>
        /// A property that casts the Owner object as T2DSceneObject.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region SubClassed States

        #region SoundControl State
        protected abstract class SoundState : FSMState
        {
            #region Virtual Methods
            public virtual void increaseVolume(SoundControl _soundControl) { }
            public virtual void decreaseVolume(SoundControl _soundControl) { }
            public virtual void testSound() { }
            public virtual void rightBumper(IFSMObject obj) { }
            public virtual void leftBumper(IFSMObject obj) { }
            #endregion

            public override string Execute(IFSMObject obj)
            {
                return null;
            }
        }
        #endregion

        #region Effects State

        protected class EffectsState : SoundState
        {
            #region Overrides
            public override void increaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.EffectsVolume >= 1)
                {
                    LordatoGlobals.Stats.EffectsVolume = 1;

                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects");
                    myCategory.SetVolume(LordatoGlobals.Stats.EffectsVolume);
                }
                else
                {
                    LordatoGlobals.Stats.EffectsVolume = MathHelper.Clamp(LordatoGlobals.Stats.EffectsVolume + 0.05f, 0.0f, 1.0f);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects").SetVolume(LordatoGlobals.Stats.EffectsVolume);
                    Volume_Slider myComponent = _soundControl.EffectsSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.EffectsVolume;
                }

            }

            public override void decreaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.EffectsVolume <= 0)
                {
                    LordatoGlobals.Stats.EffectsVolume = 0;

                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects");
                    myCategory.SetVolume(LordatoGlobals.Stats.EffectsVolume);
                }
                else
                {
                    LordatoGlobals.Stats.EffectsVolume = MathHelper.Clamp(LordatoGlobals.Stats.EffectsVolume - 0.05f, 0.0f, 1.0f);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects").SetVolume(LordatoGlobals.Stats.EffectsVolume);
                    Volume_Slider myComponent = _soundControl.EffectsSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.EffectsVolume;
                }
            }

            public override void testSound()
            {
                SoundManager.Instance.PlaySound("effects", "PieceSelect");
            }

            public override void Enter(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;

                Volume_Slider myComponent = myObject.EffectsSliderComponent;
                myComponent.Volume = LordatoGlobals.Stats.EffectsVolume;

                myComponent.onPosses();
                base.Enter(obj);
            }
            public override void Exit(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;
                Volume_Slider myComponent = myObject.EffectsSliderComponent;
                myComponent.onUnPosses();
                base.Exit(obj);
            }

            public override void rightBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Music_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            public override void leftBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Dialog_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            #endregion 

        }
        #endregion 

        #region Music State

        protected class MusicState : SoundState
        {
            #region Overrides
            public override void increaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.MusicVolume >= 1)
                {
                    LordatoGlobals.Stats.MusicVolume = 1;

                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
                    myCategory.SetVolume(LordatoGlobals.Stats.MusicVolume);
                }
                else
                {
                    LordatoGlobals.Stats.MusicVolume = MathHelper.Clamp(LordatoGlobals.Stats.MusicVolume + 0.05f, 0.0f, 1.0f);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(LordatoGlobals.Stats.MusicVolume);
                    Volume_Slider myComponent = _soundControl.MusicSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.MusicVolume;
                }
            }

            public override void decreaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.MusicVolume <= 0)
                {
                    LordatoGlobals.Stats.MusicVolume = 0;
                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
                    myCategory.SetVolume(LordatoGlobals.Stats.MusicVolume);
                }
                else
                {
                    LordatoGlobals.Stats.MusicVolume = MathHelper.Clamp(LordatoGlobals.Stats.MusicVolume - 0.05f, 0.0f, 1.0f);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(LordatoGlobals.Stats.MusicVolume);
                    Volume_Slider myComponent = _soundControl.MusicSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.MusicVolume;
                }
            }

            public override void testSound()
            {
                MusicManager.Instance.playTheme(CharacterNames.CaptiveZero.ToString(), 5);
            }
            
            public override void Enter(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;

                Volume_Slider myComponent = myObject.MusicSliderComponent;
                myComponent.Volume = LordatoGlobals.Stats.MusicVolume;

                myComponent.onPosses();
                base.Enter(obj);
            }
            public override void Exit(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;
                Volume_Slider myComponent = myObject.MusicSliderComponent;
                myComponent.onUnPosses();
                base.Exit(obj);
            }

            public override void rightBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Dialog_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            public override void leftBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Effects_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            #endregion
        }
         #endregion

        #region Dialog State
        protected class DialogState : SoundState
        {
            #region Overrides
            public override void increaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.DialogVolume >= 1)
                {
                    LordatoGlobals.Stats.DialogVolume = 1;

                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default");
                    myCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                    AudioCategory mySecondCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("AllOut");
                    mySecondCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                }
                else
                {
                    LordatoGlobals.Stats.DialogVolume = MathHelper.Clamp(LordatoGlobals.Stats.DialogVolume + 0.05f, 0.0f, 1.0f);
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default");
                    myCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("AllOut").SetVolume(LordatoGlobals.Stats.DialogVolume); 
                    Volume_Slider myComponent = _soundControl.DialogSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.DialogVolume;
                }
            }

            public override void decreaseVolume(SoundControl _soundControl)
            {
                if (LordatoGlobals.Stats.DialogVolume <= 0)
                {
                    LordatoGlobals.Stats.DialogVolume = 0;

                    //We aren't changing the volume of the components of the category individually, just the
                    //category in general
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default");
                    myCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                    AudioCategory mySecondCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("AllOut");
                    mySecondCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                }
                else
                {
                    LordatoGlobals.Stats.DialogVolume = MathHelper.Clamp(LordatoGlobals.Stats.DialogVolume - 0.05f, 0.0f, 1.0f);
                    AudioCategory myCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default");
                    myCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
                    TorqueEngineComponent.Instance.SFXDevice.GetCategory("AllOut").SetVolume(LordatoGlobals.Stats.DialogVolume);
                    Volume_Slider myComponent = _soundControl.DialogSliderComponent;
                    myComponent.Volume = LordatoGlobals.Stats.DialogVolume;
                }
            }
            public override void testSound()
            {
                SoundManager.Instance.PlaySound("john", "John 12");
            }
            public override void Enter(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;

                Volume_Slider myComponent = myObject.DialogSliderComponent;
                myComponent.Volume = LordatoGlobals.Stats.DialogVolume;

                myComponent.onPosses();
                base.Enter(obj);
            }
            public override void Exit(IFSMObject obj)
            {
                SoundControl myObject = obj as SoundControl;
                Volume_Slider myComponent = myObject.DialogSliderComponent;
                myComponent.onUnPosses();
                base.Exit(obj);
            }

            public override void rightBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Effects_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            public override void leftBumper(IFSMObject obj)
            {
                //about to switch states
                obj.PreviousState = obj.CurrentState;
                //go to next
                obj.CurrentState = FSM.Instance.GetState(obj, Music_State);
                //clean up
                obj.PreviousState.Exit(obj);
            }
            #endregion
        }
        #endregion
        #endregion

        #region Protected Members

        /// <summary>
        /// A reference to the currently selected slider
        /// </summary>
        [XmlIgnoreAttribute()]
        public Volume_Slider CurrentSlider;
        /// <summary>
        /// A reference to the effects slider positiion
        /// </summary>
        [XmlIgnoreAttribute()]
        public Volume_Slider EffectsSliderComponent;
        /// <summary>
        /// A reference to the dialog slider position
        /// </summary>
        [XmlIgnoreAttribute()]
        public Volume_Slider DialogSliderComponent;
        /// <summary>
        /// A reference to the music slider position
        /// </summary>
        [XmlIgnoreAttribute()]
        public Volume_Slider MusicSliderComponent;

        /// <summary>
        /// A visual indicator of the option for HUD purposes
        /// </summary>
        T2DAnimatedSprite _volumeIndicator;

        /// <summary>
        /// FSM Tracker
        /// </summary>
        FSMState _currentState;
        /// <summary>
        /// FSM Tracker; 
        /// </summary>
        FSMState _prevState;

        //bumper logic for reading if buttons have been pressed (rather than continuously pressed)
        //used mostly for the menu system
        protected bool _rbHold = false;
        protected bool _lbHold = false;
        protected bool _aHold = false;
        protected bool _bHold = false;
        protected float moveElapsed = 0.25f;
        #endregion

        #region Private Members

        /// <summary>
        /// Points to the Effects Slider
        /// </summary>
        private T2DSceneObject _effectsSlider = null;

        /// <summary>
        /// Points to the Music Slider
        /// </summary>
        private T2DSceneObject _musicSlider = null;

        /// <summary>
        /// Points to the Dialog Slider
        /// </summary>
        private T2DSceneObject _dialogSlider = null;

        #endregion

        #region Accessors

        /// <summary>
        /// get/set the visual indicator
        /// </summary>
        [XmlIgnoreAttribute()]
        public T2DAnimatedSprite VolumeIndicator
        {
            get { return _volumeIndicator; }
            set { _volumeIndicator = value; }
        }

        /// <summary>
        /// get/set current state ref  for FSM
        /// </summary>
        [XmlIgnoreAttribute()]
        public FSMState CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; }
        }

        /// <summary>
        /// get/set previous state ref for FSM
        /// </summary>
        [XmlIgnoreAttribute()]
        public FSMState PreviousState
        {
            get { return _prevState; }
            set { _prevState = value; }
        }

        /// <summary>
        /// Return Effects Slider
        /// </summary>
        public T2DSceneObject EffectsSlider
        {
            get { return _effectsSlider; }
            set { _effectsSlider = value; }
        }

        /// <summary>
        /// Return Music Slider
        /// </summary>
        public T2DSceneObject MusicSlider
        {
            get { return _musicSlider; }
            set { _musicSlider = value; }
        }

        /// <summary>
        /// Return Dialog Slider
        /// </summary>
        public T2DSceneObject DialogSlider
        {
            get { return _dialogSlider; }
            set { _dialogSlider = value; }
        }


        #endregion

        #region IMenuControllable implementation methods and helpers

        public void moveLeft()
        {
            if (moveElapsed > 0)
                return;
            (CurrentState as SoundState).decreaseVolume(this);
            moveElapsed = 0.25f;
        }
        public void moveRight()
        {
            if (moveElapsed > 0)
                return;
            (CurrentState as SoundState).increaseVolume(this);
            moveElapsed = 0.25f;
        }
        public void moveDown()
        {
            this.rBumperPress();
            this.rBumperRelease();
        }
        public void moveUp()
        {
            this.lBumperPress();
            this.lBumperRelease();
        }
        public void stop() { }
        public void press()
        {
            _aHold = true;
        }
        public void release()
        {
            if (_aHold)
            {
                if (moveElapsed > 0)
                    return;
                moveElapsed = 0.25f;
                this.releaseAll();
                (CurrentState as SoundState).testSound();
            }
        }
        public void pressB()
        {
            _bHold = true;
        }
        public void releaseB()
        {
            if (_bHold)
            {
                //return to the title screen
                if (moveElapsed > 0)
                    return;
                moveElapsed = 0.25f;
                this.releaseAll();
                TalbeRix.Utils.StartUtils.startTitleScreen(); 
            }
        }
        public void pressBack()
        {
            _bHold = true;
        }
        public void releaseBack()
        {
            this.releaseB();
        }
        public void pressX() { }
        public void releaseX() { }
        public void back() { }
        public void start() { }
        public void rBumperPress()
        {
            _rbHold = true;
        }
        public void rBumperRelease()
        {
            if (_rbHold)
            {
                if (moveElapsed > 0)
                    return;
                moveElapsed = 0.25f;
                this.releaseAll();
                (CurrentState as SoundState).rightBumper(this);  
                this.CurrentState.Enter(this);
            }
        }
        public void lBumperPress()
        {
            _lbHold = true;
        }
        public void lBumperRelease()
        {
            if (_lbHold)
            {
                if (moveElapsed > 0)
                    return;
                moveElapsed = 0.25f;
                this.releaseAll();
               (CurrentState as SoundState).leftBumper(this);
                this.CurrentState.Enter(this);
            }
        }
        public void onUnPosses() { }
        public void onPosses() { }
        private void releaseAll()
        {
            _rbHold = false;
            _lbHold = false;
            _aHold = false;
            _bHold = false;
        }
        #endregion 
        #endregion

        #region Implementation of ITickObject

        /// <summary>
        /// Implements ITickObject interface. Preforms calculations on TorqueObject by processing its tick
        /// for the elapsed time interval.
        /// </summary>
        /// <param name="move">Move reference, that describes ...</param>
        /// <param name="dt">Elapsed time passed from ProcessList</param>
        public virtual void ProcessTick(Move move, float dt)
        {
            if(CurrentState == null)
            {
                CurrentState = FSM.Instance.GetState(this, Music_State);
                CurrentState.Enter(this);
            }
            EffectsSliderComponent.Volume = LordatoGlobals.Stats.EffectsVolume;
            DialogSliderComponent.Volume = LordatoGlobals.Stats.DialogVolume;
            MusicSliderComponent.Volume = LordatoGlobals.Stats.MusicVolume;

            //this is for the input stuff.
            moveElapsed -= dt;
        }

        /// <summary>
        /// Implements ITickObject interface. Interpolates between ProcessTick intervals
        /// </summary>
        /// <param name="k">An interpolation coefficient.</param>
        public virtual void InterpolateTick(float k) { }
        #endregion

        #region Component Methods

        /// <summary>
        /// Copy selected information from passed in Object. Not really used, but 
        /// extremely handy. Also not sure if necessarily.
        /// </summary>
        /// <param name="obj"> TorqueComponent object reference, use it to copy from other instance</param>
        /// <see cref="TorqueComponent.CopyTo"/>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        #region Destruction methods

        /// <summary>
        /// Implements TorqueComponent abstract method. Preforms object registration, registers the
        /// FSM states, takes menu control and registers object with ITickable.
        /// </summary>
        /// <param name="owner">TorqueObject reference made available by TorqueComponent. Describes the owner object</param>
        /// <returns>A boolean value describing whether or not the call from the base class succeded.</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || (!(owner is T2DSceneObject)))
                return false;

            FSM.Instance.RegisterState<MusicState>(this, Music_State);
            FSM.Instance.RegisterState<EffectsState>(this, Effects_State);
            FSM.Instance.RegisterState<DialogState>(this, Dialog_State);

            MenuController.Instance.Controllable = this;
            ProcessList.Instance.AddTickCallback(owner, this);

            EffectsSliderComponent = EffectsSlider.Components.FindComponent<Volume_Slider>();
            DialogSliderComponent = DialogSlider.Components.FindComponent<Volume_Slider>();
            MusicSliderComponent = MusicSlider.Components.FindComponent<Volume_Slider>();
            CurrentSlider = MusicSliderComponent;
            return true;
        }// end _OnRegister method

        /// <summary>
        /// Implements TorqueComponent abstract method.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Implements TorqueComponent abstract method.
        /// </summary>
        /// <param name="owner">The TorqueObject reference describing the object that owns this class</param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        #endregion
    }//end class SoundControl
}//end namespace
