/*
 * A single shared input router. The lazily built instance binds player 0's gamepad buttons and
 * left stick and forwards every press, release and stick move to whichever menu is set as
 * Controllable, doing nothing while none is set. The stick is polled every tick and repeats while
 * held, whereas the D-pad moves once per release. Building the instance, or calling init, clears
 * the move managers and pushes a fresh input map. kill drops the instance, so the next Instance
 * access builds and binds again.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.GameUtil;
using Lordato.Globals;

namespace TalbeRix.Menu
{
    public class MenuController : GarageGames.Torque.Core.TorqueObject, GarageGames.Torque.Sim.ITickObject
    {
        /// <summary>
        /// Target of all forwarded input; while it is null, all input is dropped.
        /// </summary>
        private IMenuControllable _controllable;

        public MenuController()
	    {
            // Registers for ticks before binding, so stick polling starts as soon as the instance
            // exists.
            GarageGames.Torque.Sim.ProcessList.Instance.AddTickCallback(this, this);
            _setupInputMap();
	    }

        private static MenuController _instance;

        #region Properties

        public IMenuControllable Controllable { 
            get 
            {
                return _controllable;
            }
            set
            {
                _controllable = value;
            }
        }

        /// <summary>
        /// Because creation is lazy, the first access from anywhere performs all the binding in the
        /// constructor.
        /// </summary>
        public static MenuController Instance
        {
            get 
            { 
                if (_instance == null)
                    _instance = new MenuController();
                return _instance;
            }
        }

        #endregion //Properties

        /// <summary>
        /// Rebinds player 0. Each call pushes one more copy of the map onto the input stack.
        /// </summary>
        public void init()
        {
            _setupInputMap();
        }

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (move != null)
            {
                // With nothing to steer, the stick checks are skipped.
                if (_controllable == null)
                    return;

                //Process left thumbstick
                if (move.Sticks[0].X < -0.25f)
                    _controllable.moveLeft();
                else if (move.Sticks[0].X > 0.25f)
                    _controllable.moveRight();

                // X and Y are tested separately, so a diagonal beyond 0.25 on both axes calls two
                // moves in one tick. For example, an X of -0.3 calls moveLeft and a Y of 0.2 calls
                // nothing. Exactly 0.25 counts as centred because the tests are strict.
                if (move.Sticks[0].Y < -0.25f)
                    _controllable.moveDown();
                else if (move.Sticks[0].Y > 0.25f)
                    _controllable.moveUp();
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        protected void _setupInputMap()
        {
            ProcessList.Instance.clearMoveManagers();

            // Controller player
            PlayerManager.Instance.GetPlayer(0).ControlObject = this;
            GarageGames.Torque.Sim.InputMap inputmap = PlayerManager.Instance.GetPlayer(0).InputMap;

            // The device name is "gamepad" followed by the player id. A negative result means
            // there is no such pad: none of these bindings are added, but the map is still cloned
            // and pushed.
            int device = InputManager.Instance.FindDevice("gamepad" + LordatoGlobals.PlayerId);

            if (device >= 0)
            {
                // Move controls
                inputmap.BindMove(device, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                // Both stick axes feed move.Sticks[0], which ProcessTick reads.
                inputmap.BindMove(device, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);

                // Command controls
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Back, new InputMap.MakeDelegate(onPressBack), new InputMap.BreakDelegate(onReleaseBack));

                // A and Start both route to press and release, so menus cannot tell the two
                // buttons apart.
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.A, new InputMap.MakeDelegate(onPress), new InputMap.BreakDelegate(onRelease));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.B, new InputMap.MakeDelegate(onPressB), new InputMap.BreakDelegate(onReleaseB));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.X, new InputMap.MakeDelegate(onPressX), new InputMap.BreakDelegate(onReleaseX));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Start, new InputMap.MakeDelegate(onPress), new InputMap.BreakDelegate(onRelease));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.RightShoulder, new InputMap.MakeDelegate(rBumperPress), new InputMap.BreakDelegate(rBumperRelease));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.LeftShoulder, new InputMap.MakeDelegate(lBumperPress), new InputMap.BreakDelegate(lBumperRelease));

                // The D-pad binds no make delegate, so only the release moves. That gives one step
                // per tap rather than the stick's per-tick repeat.
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Left, null, new InputMap.BreakDelegate(moveLeft));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Right, null, new InputMap.BreakDelegate(moveRight));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Up, null, new InputMap.BreakDelegate(moveUp));
                inputmap.BindCommand(device, (int)XGamePadDevice.GamePadObjects.Down, null, new InputMap.BreakDelegate(moveDown));
            }

            // Push the new map onto the top of the stack.
            InputManager.Instance.PushInputMap(inputmap.CloneInputMap());
        }

        /// <summary>
        /// This and the handlers below forward to the current controllable and drop the input when
        /// there is none.
        /// </summary>
        private void moveLeft()
        {
            if (Controllable == null)
                return;
            Controllable.moveLeft();
        }

        private void moveRight()
        {
            if (Controllable == null)
                return;
            Controllable.moveRight();
        }

        private void moveUp()
        {
            if (Controllable == null)
                return;
            Controllable.moveUp();
        }

        private void moveDown()
        {
            if (Controllable == null)
                return;
            Controllable.moveDown();
        }

        private void rBumperPress()
        {
            if (_controllable == null)
                return;

            _controllable.rBumperPress();
        }

        private void rBumperRelease()
        {
            if (_controllable == null)
                return;

            _controllable.rBumperRelease();
        }

        private void lBumperPress()
        {
            if (_controllable == null)
                return;

            _controllable.lBumperPress();
        }

        private void lBumperRelease()
        {
            if (_controllable == null)
                return;

            _controllable.lBumperRelease();
        }

        private void onPressBack()
        {
            if (_controllable == null)
                return;

            _controllable.pressBack();
        }

        private void onReleaseBack()
        {
            if (_controllable == null)
                return;

            _controllable.releaseBack();
        }

        private void onRelease()
        {
            if (_controllable == null)
                return;

            _controllable.release();
        }


        private void onPress()
        {
            if (_controllable == null)
                return;

            _controllable.press();
        }

        private void onPressX()
        {
            if (_controllable == null)
                return;

            _controllable.pressX();
        }

        private void onReleaseX()
        {
            if (_controllable == null)
                return;

            _controllable.releaseX();
        }

        private void onReleaseB()
        {
            if (_controllable == null)
                return;

            _controllable.releaseB();
        }

        private void onPressB()
        {
            if (_controllable == null)
                return;

            _controllable.pressB();
        }

        //Removes the controller from the process list and drops the instance
        public void kill()
        {
            // remove from process lists
            ProcessList.Instance.RemoveObject(this);

            // Clearing the instance makes the next Instance access build a new controller, which
            // registers for ticks and binds again.
            _instance = null;
        }

        /// <summary>
        /// Clears the shared instance, as kill does.
        /// </summary>
        protected void _OnUnregister()
        {
            _instance = null;
        }
    }
}
