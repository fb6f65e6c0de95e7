/*
 * Runs the ally-picking screen that follows avatar selection: two cursors chosen in turn over a
 * three-by-two grid of characters, then a confirm step. The D-pad moves the active cursor with
 * wraparound, skipping the avatar's cell and, for the second cursor, the first ally's cell, and
 * each move tells a CharacterSwapper which character to show. A advances the state; B steps back
 * or hands control to AvatarSelector. Confirming either flags the pick for a networked session or
 * marks the level ready and hides everything.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lordato;
using Lordato.Globals;
using static Lordato.Globals.Characters;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using TalbeRix;
using TalbeRix.Utils;

namespace SaveTheCore
{
    [TorqueXmlSchemaType]
    public class AllySelector : TorqueComponent, ITickObject, IPieceControllable
    {

        /// <summary>
        /// Dormant ignores every input; the other three are entered in order by A and left in
        /// reverse by B.
        /// </summary>
        protected enum SelectionState
        {
            FindFirstAlly,
            FindSecondAlly,
            Confirm,
            Dormant
        }

        /// <summary>
        /// Set on registration and cleared on unregister, so it points at the most recently
        /// registered selector.
        /// </summary>
        [XmlIgnoreAttribute]
        public static AllySelector Instance = null;

        [XmlIgnoreAttribute]
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        //don't mess with these. They make the mapping work
        Vector2 offscreen = LordatoGlobals.offScreen;
        /// <summary>
        /// Replaced at registration by the owner's own position, which becomes the centre of the
        /// grid and the anchor for every message.
        /// </summary>
        Vector2 onScreen = LordatoGlobals.onScreenGUI;

        /// <summary>
        /// One sixth of the owner's width; columns sit two units apart and the rows one unit above
        /// and below the centre.
        /// </summary>
        float basicUnit;
        /// <summary>
        /// Grid cells held as whole-number floats, X in 0..2 and Y in 0..1; staying whole keeps
        /// them exact matches for the dictionary keys.
        /// </summary>
        Vector2 firstAllyVector = Vector2.Zero;
        Vector2 secondAllyVector = Vector2.Zero;

        Vector2 _left = new Vector2(-1.0f, 0.0f);
        Vector2 _right = new Vector2(1.0f, 0.0f);
        /// <summary>
        /// Up is negative Y, matching the grid, where row 0 sits above the centre.
        /// </summary>
        Vector2 _up = new Vector2(0.0f, -1.0f);
        Vector2 _down = new Vector2(0.0f, 1.0f);

        /// <summary>
        /// Cell to screen position, filled once in _OnRegister.
        /// </summary>
        Dictionary<Vector2, Vector2> gridToScreenTranslator = new Dictionary<Vector2, Vector2>();

        /// <summary>
        /// Cell to the character a cursor on that cell picks.
        /// </summary>
        Dictionary<Vector2, CharacterNames> gridToAllyTranslator = new Dictionary<Vector2, CharacterNames>();

        bool controlled;
        /// <summary>
        /// Starts Dormant so input does nothing until onPosses runs.
        /// </summary>
        SelectionState _currentState = SelectionState.Dormant;

        T2DSceneObject _firstAllyMessage;
        T2DSceneObject _secondAllyMessage;
        T2DSceneObject _firstAllySelector;
        T2DSceneObject _secondAllySelector;
        T2DSceneObject _confirmMessage;

        [TorqueXmlSchemaType]
        public T2DSceneObject FirstAllySelector
        {
            get { return _firstAllySelector; }
            set { _firstAllySelector = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject SecondAllySelector
        {
            get { return _secondAllySelector; }
            set { _secondAllySelector = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject FirstAllySelectorMessage
        {
            get { return _firstAllyMessage; }
            set { _firstAllyMessage = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject SecondAllySelectorMessage
        {
            get { return _secondAllyMessage; }
            set { _secondAllyMessage = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject ConfirmMessage
        {
            get { return _confirmMessage; }
            set { _confirmMessage = value; }
        }

        //---------Tick Function for the Selector 

        public virtual void ProcessTick(Move move, float dt)
        {
            switch (_currentState)
            {
                case SelectionState.FindFirstAlly:

                    break;

                case SelectionState.FindSecondAlly:

                    break;

                case SelectionState.Confirm:

                    break;

                case SelectionState.Dormant:

                    break;
            }
        }

        public virtual void InterpolateTick(float k) { }


        // Interface Functions Below

        public void onUnPosses()
        {
            // The state is not reset here; every element, including the avatar selector's object,
            // is only moved off screen.
            if (BasicController.Instance.ControlledItem == this)
            {
                BasicController.Instance.ControlledItem = null;
            }
            SceneObject.Position = offscreen;
            FirstAllySelectorMessage.Position = offscreen;
            SecondAllySelectorMessage.Position = offscreen;
            FirstAllySelector.Position = offscreen;
            SecondAllySelector.Position = offscreen;
            AvatarSelector.Instance.AvatarSelectorObj.Position = offscreen;
            ConfirmMessage.Position = offscreen;
        }
        public void onPosses()
        {
            BasicController.Instance.ControlledItem = this;
            SceneObject.Position = onScreen;
            // The first cursor starts 5 units above the centre until the moveLeft below places it
            // on a cell.
            FirstAllySelector.Position = onScreen - new Vector2(0.0f, 5.0f);
            SecondAllySelector.Visible = false;
            ConfirmMessage.Visible = false;
            FirstAllySelectorMessage.Visible = true;
            FirstAllySelectorMessage.Position = onScreen + new Vector2(0.0f, 20.0f);
            // Seeding (1,1) and stepping left lands on (0,1), unless that is the avatar's cell, in
            // which case the wrap continues to (2,1).
            _currentState = SelectionState.FindFirstAlly;
            firstAllyVector = new Vector2(1.0f, 1.0f);
            moveLeft();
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

        public void selectA()
        {
            switch (_currentState)
            {
                case SelectionState.Dormant:

                    break;

                case SelectionState.FindFirstAlly:
                    enterState(SelectionState.FindSecondAlly);
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;

                case SelectionState.FindSecondAlly:
                    enterState(SelectionState.Confirm);
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;

                case SelectionState.Confirm:
                    // A networked session only raises the confirm flag and a lock of 1.0, and the
                    // state stays Confirm; B is ignored while the lock is above zero.
                    if(NetworkingGlobals.networkSession != null)
                    {
                        MultiGlobals.WeConfirmedCharPicked = true;
                        MultiGlobals.WeCofirmCharLock = 1.0f;
                        SoundManager.Instance.PlaySound("effects", "Select");
                    }
                    else
                    {
                        // Going Dormant from Confirm moves everything off screen before the level
                        // loader is released and finishedPickingCharacters unpossesses.
                        enterState(SelectionState.Dormant);
                        LevelLoader.Instance.ReadyToLoad = true;
                        finishedPickingCharacters();
                        SoundManager.Instance.PlaySound("effects", "Select");
                    }
                    break;
            }
        }
        public void selectB()
        {
            switch (_currentState)
            {
                case SelectionState.Dormant:
                    break;

                case SelectionState.FindFirstAlly:
                    // Backing out of the first pick hides this screen and hands possession back to
                    // AvatarSelector.
                    onUnPosses();
                    AvatarSelector.Instance.onPosses();
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;

                case SelectionState.FindSecondAlly:
                    enterState(SelectionState.FindFirstAlly);
                    SoundManager.Instance.PlaySound("effects", "Select");
                    break;

                case SelectionState.Confirm:
                    // A networked confirm can be withdrawn only once the lock is no longer above
                    // zero; otherwise the confirm flag is cleared and the second pick reopens.
                    if ((NetworkingGlobals.networkSession != null) && (MultiGlobals.WeCofirmCharLock > 0.0f))
                    {
                        break;
                    }
                    else
                    {
                        MultiGlobals.WeConfirmedCharPicked = false;
                        enterState(SelectionState.FindSecondAlly);
                        SoundManager.Instance.PlaySound("effects", "Select");
                    }
                    break;
            }
        }
        public void selectStart()
        {
            selectA();
        }
        public void selectSelect() { }
        public void rightTrigger() { }
        public void leftTrigger() { }
        public void rightBumper() { }
        public void leftBumper() { }
        public void Kill() { }

        public void finishedPickingCharacters()
        {
            onUnPosses();
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // Copies the five element references into the clone; the grid tables are not copied
            // and are built by the clone's own registration.
            AllySelector overall = obj as AllySelector;
            overall.FirstAllySelector = FirstAllySelector;
            overall.FirstAllySelectorMessage = FirstAllySelectorMessage;
            overall.SecondAllySelector = SecondAllySelector;
            overall.SecondAllySelectorMessage = SecondAllySelectorMessage;
            overall.ConfirmMessage = ConfirmMessage;
        }

        //-------Private Functions-------

        protected void moveAllOffScreen()
        {
            SceneObject.Position = offscreen;
            AvatarSelector.Instance.AvatarSelectorObj.Position = offscreen;
            FirstAllySelector.Position = offscreen;
            SecondAllySelector.Position = offscreen;
            ConfirmMessage.Position = offscreen;
        }

        /// <summary>
        /// Returns early on a repeat, so re-entering a state never re-runs its setup. Each
        /// transition is matched on target and previous state together; a pair not matched below
        /// only changes _currentState.
        /// </summary>
        protected void enterState(SelectionState next)
        {
            if (_currentState == next)
            {
                return;
            }
            SelectionState prev = _currentState;
            _currentState = next;

            if (_currentState == SelectionState.FindSecondAlly)
            {
                if (prev == SelectionState.FindFirstAlly)
                {
                    secondAllyVector = Vector2.Zero;
                    _firstAllyMessage.Visible = false;
                    _secondAllyMessage.Visible = true;
                    _secondAllySelector.Visible = true;
                    _secondAllyMessage.Position = onScreen + new Vector2(0.0f, basicUnit * 2.0f);
                    // Runs after _currentState is already FindSecondAlly, so this moves the second
                    // cursor: from (0,0) a left step wraps to (2,0) and then keeps stepping left
                    // past taken cells.
                    moveLeft();
                }
                else if (prev == SelectionState.Confirm)
                {
                    // Coming back from Confirm keeps the second cursor where it was and only swaps
                    // the confirm message for the second-ally message.
                    _confirmMessage.Position = offscreen;
                    _secondAllyMessage.Visible = true;
                    _secondAllyMessage.Position = onScreen + new Vector2(0.0f, basicUnit * 2.0f);
                }
            }
            if ((_currentState == SelectionState.FindFirstAlly) && (prev == SelectionState.FindSecondAlly))
            {
                _secondAllyMessage.Visible = false;
                _secondAllySelector.Visible = false;
                _firstAllyMessage.Visible = true;
            }
            if (_currentState == SelectionState.Confirm)
            {
                _confirmMessage.Visible = true;
                _secondAllyMessage.Visible = false;
                _confirmMessage.Position = onScreen + new Vector2(0.0f, basicUnit * 2.0f);
            }
            if ((_currentState == SelectionState.Dormant) && (prev == SelectionState.Confirm))
            {
                moveAllOffScreen();
            }
        }

        /// <summary>
        /// Hooked to StartPickLevel in networked sessions; it only moves the confirm message off
        /// screen.
        /// </summary>
        protected void finishedPickingChars()
        {
            _confirmMessage.Position = offscreen;
        }

        /// <summary>
        /// Only the two picking states move a cursor; Confirm and Dormant drop direction input.
        /// </summary>
        protected void moveDirection(Vector2 dir)
        {
            switch (_currentState)
            {
                case SelectionState.FindFirstAlly:
                    moveFirstAllyDirection(dir);
                    break;

                case SelectionState.FindSecondAlly:
                    moveSecondAllyDirection(dir);
                    break;
            }
        }

        protected void moveFirstAllyDirection(Vector2 dir)
        {
            float x = firstAllyVector.X;
            float y = firstAllyVector.Y;

            x += dir.X;
            y += dir.Y;

            // The C# remainder keeps the sign of the left operand, so stepping left from column 0
            // gives -1 % 3 = -1, which the check below turns into 2; rows wrap the same way
            // between 0 and 1.
            x %= 3.0f;
            y %= 2.0f;

            if (x < 0.0f)
            {
                x += 3.0f;
            }
            if (y < 0.0f)
            {
                y += 2.0f;
            }

            firstAllyVector = new Vector2(x, y);

            // Landing on the avatar's cell repeats the step in the same direction. A row has three
            // cells and only one is taken, so a horizontal step always finds a free one;
            // vertically the other row is tried and, if taken, the step wraps back to the starting
            // cell.
            if (firstAllyVector.Equals(AvatarSelector.Instance.avatarVector))
            {
                moveFirstAllyDirection(dir);
                return;
            }

            // Each completed move places the cursor, plays the piece-select sound and passes the
            // cell's character to swapper B; the second cursor feeds swapper Y.
            FirstAllySelector.Position = gridToScreenTranslator[firstAllyVector];
            SoundManager.Instance.PlaySound("effects", "PieceSelect");
            CharacterSwapper.CharSwapperB.setNextCharacter(gridToAllyTranslator[firstAllyVector]);
        }


        protected void moveSecondAllyDirection(Vector2 dir)
        {
            float x = secondAllyVector.X;
            float y = secondAllyVector.Y;

            x += dir.X;
            y += dir.Y;

            x %= 3.0f;
            y %= 2.0f;

            if (x < 0.0f)
            {
                x += 3.0f;
            }
            if (y < 0.0f)
            {
                y += 2.0f;
            }

            secondAllyVector = new Vector2(x, y);

            // Both the first ally's cell and the avatar's cell are skipped, so at most two of a
            // row's three cells are excluded and the repeated step still ends on a free one.
            if (firstAllyVector.Equals(secondAllyVector))
            {
                moveSecondAllyDirection(dir);
                return;
            }

            if (secondAllyVector.Equals(AvatarSelector.Instance.avatarVector))
            {
                moveSecondAllyDirection(dir);
                return;
            }

            SecondAllySelector.Position = gridToScreenTranslator[secondAllyVector];
            SoundManager.Instance.PlaySound("effects", "PieceSelect");
            CharacterSwapper.CharSwapperY.setNextCharacter(gridToAllyTranslator[secondAllyVector]);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!(base._OnRegister(owner) && (owner is T2DSceneObject)))
                return false;

            // The position the owner was placed at becomes the grid centre, overriding the
            // onScreenGUI default.
            onScreen = SceneObject.Position;
            // With a width of 120, basicUnit is 20, so cell (2,0) sits at centre + (40, -20) and
            // cell (0,1) at centre + (-40, 20).
            basicUnit = SceneObject.Size.X / 6.0f;

            if (NetworkingGlobals.networkSession != null)
            {
                // Only networked sessions listen for StartPickLevel.
                EventRouter.Instance.add("StartPickLevel", finishedPickingChars);
            }

            Instance = this;
            // Dictionary.Add throws on a key already present, so each instance fills these tables
            // once, here.
            gridToScreenTranslator.Add(new Vector2(0.0f, 0.0f), onScreen - new Vector2(basicUnit * 2.0f, basicUnit));
            gridToScreenTranslator.Add(new Vector2(1.0f, 0.0f), onScreen - new Vector2(0.0f, basicUnit));
            gridToScreenTranslator.Add(new Vector2(2.0f, 0.0f), onScreen + new Vector2(basicUnit * 2.0f, -basicUnit));
            gridToScreenTranslator.Add(new Vector2(0.0f, 1.0f), onScreen - new Vector2(basicUnit * 2.0f, -basicUnit));
            gridToScreenTranslator.Add(new Vector2(1.0f, 1.0f), onScreen - new Vector2(0.0f, -basicUnit));
            gridToScreenTranslator.Add(new Vector2(2.0f, 1.0f), onScreen + new Vector2(basicUnit * 2.0f, basicUnit));

            gridToAllyTranslator.Add(new Vector2(0.0f, 0.0f), CharacterNames.Gertrude);
            gridToAllyTranslator.Add(new Vector2(1.0f, 0.0f), CharacterNames.Cassandra);
            gridToAllyTranslator.Add(new Vector2(2.0f, 0.0f), CharacterNames.John);
            gridToAllyTranslator.Add(new Vector2(0.0f, 1.0f), CharacterNames.Steve);
            gridToAllyTranslator.Add(new Vector2(1.0f, 1.0f), CharacterNames.Scientist);
            gridToAllyTranslator.Add(new Vector2(2.0f, 1.0f), CharacterNames.CaptiveZero);

            return true;
        }

        protected override void _OnUnregister()
        {
            Instance = null;
            EventRouter.Instance.remove("StartPickLevel", finishedPickingChars);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
