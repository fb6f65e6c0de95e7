/*
 * Lets a player move a cursor over a 3 by 2 grid of characters and confirm one before control
 * passes to AllySelector. Registration takes the owner's position as the screen centre and derives
 * a grid unit from its width. It then fills two lookups from grid cell to cursor position and to
 * character name, and publishes the static Instance. Possession is deferred: onPosses does its
 * work only once setup is true, which ProcessTick sets on the first tick that has setupRequired
 * raised. Moving the cursor also sets MainAvatar to the highlighted character at once, and selectA
 * then steps from choosing to confirming to handing over.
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

using Lordato;
using CharacterNames = Lordato.Globals.Characters.CharacterNames;



namespace SaveTheCore
{
   [TorqueXmlSchemaType()]
    public class AvatarSelector : TorqueComponent, ITickObject, IPieceControllable
    {
        private enum SelectionState { None, SelectAvatar, Confirm, Dormant };
        /// <summary>
        /// Only SelectAvatar and Confirm are acted on. SelectAvatar is both the start state and the
        /// state onPosses resets to.
        /// </summary>
        private SelectionState _currentState = SelectionState.SelectAvatar;
        private SelectionState _lastState;
        [XmlIgnore()]
        public bool setupRequired = false;
        [XmlIgnore()]
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        private Vector2 offscreen = Lordato.Globals.LordatoGlobals.offScreen;
        private Vector2 onScreen = Lordato.Globals.LordatoGlobals.onScreenGUI;
        /// <summary>
        /// Current grid cell, with X as column 0 to 2 and Y as row 0 to 1. onPosses does not reset
        /// it, so a repeat possession continues from the last cell.
        /// </summary>
        public Vector2 avatarVector = Vector2.Zero;
        private Vector2 _left = new Vector2(-1, 0);
        private Vector2 _right = new Vector2(1, 0);
        private Vector2 _up = new Vector2(0, -1);
        private Vector2 _down = new Vector2(0, 1);

        private Dictionary<Vector2, Vector2> gridToScreenTranslator = new Dictionary<Vector2, Vector2>();
        private Dictionary<Vector2, CharacterNames> gridToAllyTranslator = new Dictionary<Vector2, CharacterNames>();

        [XmlIgnore()]
        public static AvatarSelector Instance;

        /// <summary>
        /// One sixth of the owner's width, set in _OnRegister. Every offset used for the cursor and
        /// messages is a multiple of it.
        /// </summary>
        private float basicUnit;
        private bool controlled = false;
        private bool setup = false;


        private T2DSceneObject _avatarSelector;
        [TorqueXmlSchemaType()]
        public T2DSceneObject AvatarSelectorObj
        {
            get { return _avatarSelector; }
            set { _avatarSelector = value; }
        }

        private T2DSceneObject _avatarSelectorMessage;
        [TorqueXmlSchemaType()]
        public T2DSceneObject AvatarSelectorMessage
        {
            get { return _avatarSelectorMessage; }
            set { _avatarSelectorMessage = value; }
        }

        private T2DSceneObject _confirmMessage;
        [TorqueXmlSchemaType()]
        public T2DSceneObject ConfirmMessage
        {
            get { return _confirmMessage; }
            set { _confirmMessage = value; }
        }

        public virtual void ProcessTick(Move move, float dt)
        {
            if (!setupRequired)
                return;


            switch (_currentState)
            {

                case SelectionState.SelectAvatar:

                    // The first qualifying tick marks setup as done before calling onPosses, which
                    // would otherwise return early and skip the placement.
                    if (!setup)
                    {
                        setup = true;
                        onPosses();
                    }
                    
                    break;
                case SelectionState.Confirm:
                    
                    break;
            }

            


        }            

        public virtual void InterpolateTick(float k){}

        public void onUnPosses()
        {

            this.SceneObject.Position = offscreen;
            AvatarSelectorMessage.Position = offscreen;
            ConfirmMessage.Position = offscreen;
            
            // Releases the controller only if this selector still holds it, so another item that
            // has taken control is not cleared.
            if (this == BasicController.Instance.ControlledItem)
                BasicController.Instance.ControlledItem = null;
        }

        public void onPosses(){

            _currentState = SelectionState.SelectAvatar;


            // Before the first tick has set setup, this call only resets the state.
            if(!setup)
                return;
            BasicController.Instance.ControlledItem = this;

            SceneObject.Position = onScreen; 
            _avatarSelector.Position = onScreen - new Vector2(0f, basicUnit);
            // Moves the cursor one step left from its current cell, which also places it and sets
            // the main avatar. From the starting cell (0,0) this wraps to (2,0), John.
            moveLeft();

            AvatarSelectorMessage.Position = onScreen + new Vector2(0, basicUnit * 2);
            AvatarSelectorMessage.Visible = true;

            // Stops ProcessTick from possessing again on later ticks.
            setupRequired = false;
        }

        public void moveLeft()
        {

            moveDirection(_left);

        }
        public void moveRight()
        {

            moveDirection(_right);
        }

        public void moveUp()
        {

            moveDirection(_up);

        }
        public void moveDown()
        {
            moveDirection(_down);

        }

        protected void moveDirection(Vector2 dir)
        {


            switch (_currentState)
            {

                case SelectionState.SelectAvatar:

                    moveAvatarDirection(dir);

                    break;

            }
        }


        protected void moveAvatarDirection(Vector2 dir)
        {

            SoundManager.Instance.PlaySound("effects", "PieceSelect");

            float x = avatarVector.X;
            float y = avatarVector.Y;


            x += dir.X;
            y += dir.Y;



            // C# float remainder keeps the sign of the dividend, so stepping off the left or top
            // edge leaves -1 here, and the next lines wrap it. For example, x = 0 moving left
            // gives -1 % 3 = -1, then 3 + -1 = 2; x = 2 moving right gives 3 % 3 = 0.
            x = x % 3;
            y = y % 2;


            
            if (x < 0)
                x = 3 + x;
            if (y < 0)
                y = 2 + y;


            avatarVector = new Vector2(x, y);
            AvatarSelectorObj.Position = gridToScreenTranslator[avatarVector];

            // The main avatar changes as soon as the cursor moves, before any confirmation.
            Lordato.MainAvatar.Instance.setTo(gridToAllyTranslator[avatarVector]);

        }

        public void selectA()
        {
            switch (_currentState)
            {
                case SelectionState.SelectAvatar:
                
                    // The first press locks the choice and swaps the prompt for the confirm
                    // message in the same spot.
                    _currentState = SelectionState.Confirm;
                    _avatarSelectorMessage.Visible = false;
                    _confirmMessage.Visible = true;
                    _confirmMessage.Position = onScreen + new Vector2(0, basicUnit * 2);
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;
                case SelectionState.Confirm:

                    // The second press moves this selector's objects off-screen and releases the
                    // controller before AllySelector takes over.
                    onUnPosses();
                    AllySelector.Instance.onPosses();
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;

            }
        }

        public void selectB()
        {
            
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

        public void Kill()
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            AvatarSelector a = obj as AvatarSelector;
            // Only the three object references are copied, so the copy shares the same scene
            // objects as this one.
            a.ConfirmMessage = this.ConfirmMessage;
            a.AvatarSelectorObj = this.AvatarSelectorObj;
            a.AvatarSelectorMessage = this.AvatarSelectorMessage;
        }

       
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(Owner is T2DSceneObject))
                return false;


            // The placed position becomes the on-screen centre, replacing the global default.
            onScreen = SceneObject.Position;

            basicUnit = SceneObject.Size.X / 6;

            AvatarSelector.Instance = this;



            // Columns sit 2 units left of, at, and 2 units right of the centre; row 0 is 1 unit
            // above it and row 1 is 1 unit below. For example, a width of 600 gives a unit of 100
            // and puts cell (0,1) at centre plus (-200, 100).
            gridToScreenTranslator.Add(new Vector2(0, 0), onScreen - new Vector2(basicUnit * 2, basicUnit));
            gridToScreenTranslator.Add(new Vector2(1, 0), onScreen - new Vector2(0, basicUnit));
            gridToScreenTranslator.Add(new Vector2(2, 0), onScreen + new Vector2(basicUnit * 2, -basicUnit));

            gridToScreenTranslator.Add(new Vector2(0, 1), onScreen - new Vector2(basicUnit * 2, -basicUnit));
            gridToScreenTranslator.Add(new Vector2(1, 1), onScreen - new Vector2(0, -basicUnit));
            gridToScreenTranslator.Add(new Vector2(2, 1), onScreen + new Vector2(basicUnit * 2, basicUnit));

            gridToAllyTranslator.Add(new Vector2(0, 0), CharacterNames.Gertrude);
            gridToAllyTranslator.Add(new Vector2(1, 0), CharacterNames.Cassandra);
            gridToAllyTranslator.Add(new Vector2(2, 0), CharacterNames.John);
            gridToAllyTranslator.Add(new Vector2(0, 1), CharacterNames.Steve);
            gridToAllyTranslator.Add(new Vector2(1, 1), CharacterNames.Scientist);
            gridToAllyTranslator.Add(new Vector2(2, 1), CharacterNames.CaptiveZero);

            // With a network session, the selector is queued for possession on the first tick.
            // Otherwise setupRequired stays false and ticks do nothing until it is set to true.
            if (TalbeRix.NetworkingGlobals.networkSession != null)
            {
                onPosses();
                setupRequired = true;
            }

            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }

        protected override void _OnUnregister()
        {
            // Clears the static handle so it does not point at an unregistered component.
            AvatarSelector.Instance = null;
            base._OnUnregister();

        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

    }
}
