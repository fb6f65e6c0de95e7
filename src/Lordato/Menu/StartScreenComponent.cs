/*
 * Sets up the start-screen input and starts the game for whichever gamepad presses Start with a
 * signed-in profile. On registration with a 2D scene object, it clears existing move managers,
 * binds a fresh move manager and input map for all four gamepads, and pushes a copy of the map.
 * Start on each pad is bound to its own handler. That handler looks for the signed-in gamer at the
 * matching player index, sets the current pass key from that gamertag and calls startGame; if no
 * such gamer exists, it opens the sign-in guide. The pressedStart flag lets only the first
 * successful press start the game.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.GamerServices;

using Lordato.Globals;
using Lordato.Utils;
using TalbeRix.Utils;
using TalbeRix.PauseGUI;

namespace Lordato.Menu
{
    [TorqueXmlSchemaType]
    public class StartScreenComponent : TorqueComponent, ITickObject
    {
        #region CONSTRUCTORS

        public StartScreenComponent()
        {
        }

        #endregion

        #region GENERAL METHODS

        public void ProcessTick(Move move, float dt)
        {
            
        }

        /// <summary>
        /// Interpolate the ObjectState from last tick to current tick.  This is done so the
        /// scenegraph gets a nice smoothly changing signal for where this object is rendered.
        /// </summary>
        /// <param name="k">How much to interpolate (a value between 0 and 1).</param>
        public void InterpolateTick(float k)
        {
        }

        #endregion

        #region HELPER METHODS

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Refuses owners that are not T2DSceneObjects, since the move manager is attached to
        /// SceneObject. Input is set up as soon as registration succeeds.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            init();

            return true;
        }
        /// <summary>
        /// Shared across all instances; it is set from the starting gamer's IsGuest after startGame
        /// returns.
        /// </summary>
        public static bool isGuest;

        protected void _setupInputMap()
        {
            // Clears earlier move managers so that only the one created here is bound to this
            // scene object for the start screen.
            ProcessList.Instance.clearMoveManagers();

            MoveManager mm = new MoveManager();
            ProcessList.Instance.SetMoveManager(SceneObject, mm);


            InputMap map = new InputMap();
            map.MoveManager = mm;
            int deviceId;
            #region Menu controls
            // Binds the same stick axes and buttons on all four pads to one move manager. The
            // button handlers bound here have empty bodies, so those presses do nothing on this
            // screen.
            for (int i = 0; i < 4; i++)
            {
                deviceId = InputManager.Instance.FindDevice("gamepad" + i);

                map.BindMove(deviceId, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                map.BindMove(deviceId, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
                map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Back, onPressBack, onReleaseBack);

                map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.B, onPressB, onReleaseB);
                map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.X, onPressX, onReleaseX);

                map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.RightShoulder, rBumperPress, rBumperRelease);
                map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.LeftShoulder, lBumperPress, lBumperRelease);
            }

            // Start gets a separate handler per pad so that each pad maps to one player index:
            // gamepad0 maps to PlayerIndex.One and gamer index 0, up through gamepad3, which maps
            // to PlayerIndex.Four and gamer index 3.
            deviceId = InputManager.Instance.FindDevice("gamepad0");
            map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress1, onRelease1);

            deviceId = InputManager.Instance.FindDevice("gamepad1");
            map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress2, onRelease2);

            deviceId = InputManager.Instance.FindDevice("gamepad2");
            map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress3, onRelease3);   

            deviceId = InputManager.Instance.FindDevice("gamepad3");
            map.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress4, onRelease4);
#endregion

            InputManager.Instance.PushInputMap(map.CloneInputMap());
        }

        #region Input managments
        public void init()
        {
            _setupInputMap();
        }

        private void rBumperPress()
        {           
        }

        private void rBumperRelease()
        {
        }

        private void lBumperPress()
        {
        }

        private void lBumperRelease()
        {
        }

        private void onPressBack()
        {
        }

        private void onReleaseBack()
        {
        }

        private void onRelease1()
        {
        }

        private void onPress1()
        {
            // Ignores presses once a game start has begun, and also while the Guide overlay is
            // open.
            if (pressedStart) return;
            if (Guide.IsVisible) return;
            // Only a profile signed in on the same player index as this pad may start; a profile
            // signed in on another pad is not accepted.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == PlayerIndex.One)
                {
                    Lordato.Utils.PassKeyCryption.CurrentPassKey = PassKeyCryption.toPassKey(gamer.Gamertag);
                    // startGame runs before isGuest is assigned, so anything it triggers
                    // synchronously still sees the previous isGuest value.
                    startGame(0);
                    if (gamer.IsGuest) isGuest = true;
                    else isGuest = false;
                    return;
                }
            }
            // Reached when no profile matches. Opens the sign-in panel with one pane, limited to
            // online profiles.
            Guide.ShowSignIn(1, true);
        }

        private void onRelease2()
        {
        }

        /// <summary>
        /// Same flow as onPress1, for gamepad1 and PlayerIndex.Two, starting as gamer index 1.
        /// </summary>
        private void onPress2()
        {
            if (pressedStart) return;
            if (Guide.IsVisible) return;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == PlayerIndex.Two)
                {
                    Lordato.Utils.PassKeyCryption.CurrentPassKey = PassKeyCryption.toPassKey(gamer.Gamertag);
                    startGame(1);
                    if (gamer.IsGuest) isGuest = true;
                    else isGuest = false;
                    return;
                }
            }
            Guide.ShowSignIn(1, true);
        }

        private void onRelease3()
        {

        }

        /// <summary>
        /// Same flow as onPress1, for gamepad2 and PlayerIndex.Three, starting as gamer index 2.
        /// </summary>
        private void onPress3()
        {
            if (pressedStart) return;
            if (Guide.IsVisible) return;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == PlayerIndex.Three)
                {
                    Lordato.Utils.PassKeyCryption.CurrentPassKey = PassKeyCryption.toPassKey(gamer.Gamertag);
                    startGame(2);
                    if (gamer.IsGuest) isGuest = true;
                    else isGuest = false;
                    return;
                }
            }
            Guide.ShowSignIn(1, true);
        }

        private void onRelease4()
        {

        }

        /// <summary>
        /// Same flow as onPress1, for gamepad3 and PlayerIndex.Four, starting as gamer index 3.
        /// </summary>
        private void onPress4()
        {
            if (pressedStart) return;
            if (Guide.IsVisible) return;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == PlayerIndex.Four)
                {
                    Lordato.Utils.PassKeyCryption.CurrentPassKey = PassKeyCryption.toPassKey(gamer.Gamertag);
                    startGame(3);
                    if (gamer.IsGuest) isGuest = true;
                    else isGuest = false;
                    return;
                }
            }
            Guide.ShowSignIn(1, true);
        }

        /// <summary>
        /// Nothing in this class resets the flag, so each component instance allows one start.
        /// </summary>
        private bool pressedStart = false;
        /// <summary>
        /// Records the gamer index globally, clears the sign-in-invalid flag and shows the loading
        /// screen. It then plays a trial-mode or normal confirmation sound and loads the title
        /// screen level. Setting pressedStart first blocks repeat presses while loading.
        /// </summary>
        private void startGame(int gamerIndex)
        {
            pressedStart = true;
            LordatoGlobals.PlayerId = gamerIndex;
            LordatoGlobals.SignInNotValid = false;

            LoadingScreen.Instance.init();

            if (Guide.IsTrialMode) SoundManager.Instance.PlaySound("scientist", "Scientist 18");
            else SoundManager.Instance.PlaySound("effects", "Select");
            LevelLoader.Instance.loadLevel(StartUtils.startTitleScreen);
        }

        private void onPressX()
        {
        }

        private void onReleaseX()
        {
        }

        private void onReleaseB()
        {
        }

        private void onPressB()
        {
        }
        #endregion

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

        #region PUBLIC ACCESSORS

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #endregion
    }
}
