/*
 * Turns one player's gamepad input into actions on whichever IPieceControllable is currently
 * possessed. On registration the component publishes itself as the static Instance, binds two
 * analog sticks as moves and seven buttons as press/release pairs, and asks to be ticked.
 * ProcessTick counts down a shared cooldown in real time, then either possesses the first board
 * piece or steers the possessed item with stick 0. Buttons work in two steps: a press handler only
 * records a flag once the cooldown has expired, and the matching release handler acts only if that
 * flag is set, then restarts the cooldown and clears every flag through releaseAll, so each press
 * yields at most one action.
 */
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Platform;
using Lordato;
using Lordato.Globals;
using StarterGame2D;
using static Lordato.Globals.Characters;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerDemo;

namespace SaveTheCore
{
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaDependency(Type = typeof(T2DPhysicsComponent))]
    public class BasicController : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Set in _OnRegister to the most recently registered controller, so other code can reach
        /// the active controller through it.
        /// </summary>
        public static BasicController Instance = null;

        /// <summary>
        /// Receives stick moves and button selects. It is null until ProcessTick possesses the
        /// first piece, and selectReleased swaps in the quit prompt.
        /// </summary>
        public IPieceControllable ControlledItem;

        int _playerNumber = 0;
        /// <summary>
        /// The player number that this player's inputs come from
        /// </summary>
        /// <value>The player number</value>
        public int PlayerNumber
        {
            get
            {
                return _playerNumber;
            }
            set
            {
                _playerNumber = value;
            }
        }


        T2DSceneObject _sceneObject = null;
        public T2DSceneObject SceneObject
        {
            get
            {
                return _sceneObject;
            }
        }

        IPieceControllable controllPiece = null;

        /// <summary>
        /// Press flags: each is set by its press handler and read by the matching release handler.
        /// releaseAll clears them all after any action, so a release only acts on a press seen
        /// since the last action.
        /// </summary>
        bool _aPressed = false;
        bool _bPressed = false;
        bool _yPressed = false;
        bool _xPressed = false;

        bool _lbPressed = false;
        bool _startPressed = false;
        bool _selectPressed = false;

        /// <summary>
        /// Seconds left before input is accepted again, counted down in ProcessTick. It starts at
        /// 0.5, so input is ignored briefly after registration; stick moves reset it to 0.2 and
        /// button actions to regCooldown.
        /// </summary>
        float cooldown = 0.5f;
        float regCooldown = 0.2f;

        /// <summary>
        /// resetCam restores gameCamExtent; gameMaxCamExtent.X is the width past which expandCam
        /// stops growing the camera.
        /// </summary>
        Vector2 gameCamExtent = new Vector2(512, 288);
        Vector2 gameMaxCamExtent = new Vector2(689, 388);

        /// <summary>
        /// True after expandCam has grown the camera, so resetCam only writes the extent when it
        /// has changed.
        /// </summary>
        bool camExtended = false;

        /// <summary>
        /// Toggled by lbRelease; true means "LBOnScreen" was the last event sent, or that none has
        /// been sent yet.
        /// </summary>
        bool showDialog = true;

        #region ITickObject Members

        public void InterpolateTick(float k)
        { }

        public void ProcessTick(GarageGames.Torque.Sim.Move move, float elapsed)
        {
            
                            // Dividing by the time scale makes the cooldown run in real time: at
                            // GameTimeScale 0.5 a 0.1 s tick counts as 0.2 s, so slowed gameplay
                            // doesn't slow input repeat. Scales at or below 0.01 are left alone,
                            // which also avoids dividing by zero.
                            if(StarterGame2D.Game.Instance.Engine.GameTimeScale>.01f)
            {
                elapsed /= StarterGame2D.Game.Instance.Engine.GameTimeScale;

            }
                            cooldown -= elapsed;
            // The cooldown keeps falling below zero while idle, but every reset assigns it
            // outright, so the negative value never builds up.
            if (cooldown > 0)
            {
                return;
            }
            // An invalid sign-in stops play, pauses the process list and quits before any input is
            // handled.
            if (Lordato.Globals.LordatoGlobals.SignInNotValid == true)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                Lordato.Utils.QuitUtils.quit();
                return;
            }


            // With nothing possessed, the first piece is taken only while a game is in progress.
            // The tick ends either way, so the new item first receives input on the next tick.
            if (ControlledItem == null)
            {
                if (LordatoGlobals.PlayingGame == true)
                {
                    if (ControllablePiece.firstLocatoin != null)
                    {
                        ControlledItem = ControllablePiece.firstLocatoin;
                        ControlledItem.onPosses();
                    }
                }
                return;
            }
            if (move != null)
            {

                // Items that aren't ControllablePiece get discrete four-way moves. X is tested
                // before Y, so a diagonal such as (0.7, 0.7) moves right only, and each move sets
                // a 0.2 s cooldown, giving one step per 0.2 s while the stick is held. A
                // ControllablePiece instead gets the raw stick direction, with Y negated, whenever
                // either axis exceeds 0.6 and with no cooldown, so it is steered continuously.
                if (!(ControlledItem is ControllablePiece))
                {
                    //check for characters
                    if (move.Sticks[0].X > .5f)
                    {
                        ControlledItem.moveRight();
                        cooldown = 0.2f;
                    }
                    else if (move.Sticks[0].X < -.5f)
                    {
                        ControlledItem.moveLeft();
                        cooldown = 0.2f;
                    }
                    else if (move.Sticks[0].Y < -.5f)
                    {
                        ControlledItem.moveDown();
                        cooldown = 0.2f;
                    }
                    else if (move.Sticks[0].Y > .5f)
                    {
                        ControlledItem.moveUp();
                        cooldown = 0.2f;
                    }
                }
                else
                {
                    //assume all other things are abilities
                    if (Math.Abs(move.Sticks[0].Y) > .6f || Math.Abs(move.Sticks[0].X) > .6f)
                    {
                        (ControlledItem as ControllablePiece).moveToVector(new Vector2(move.Sticks[0].X, -move.Sticks[0].Y));

                    }
                }

            }
        }

        /// <summary>
        /// Each call grows the extent by (1.77, 1), keeping about the 512:288 aspect. Calls stop
        /// only once X is already past 689, so the last step can overshoot that width by up to
        /// 1.77.
        /// </summary>
        void expandCam()
        {
            if ((Lordato.LevelView.Instance.Camera as T2DSceneCamera).Extent.X > gameMaxCamExtent.X)
            {
                return;
            }
            camExtended = true;
            (Lordato.LevelView.Instance.Camera as T2DSceneCamera).Extent += new Vector2(1.77f,1f);
        }

        /// <summary>
        /// Snaps back to gameCamExtent only if expandCam ran since the last reset.
        /// </summary>
        void resetCam()
        {
            if (camExtended == false)
            {
                return;
            }
            camExtended = false;
            (Lordato.LevelView.Instance.Camera as T2DSceneCamera).Extent = gameCamExtent;
        }

        /// <summary>
        /// Called when this object is being added to the sim
        /// </summary>
        /// <param name="owner">The object to which we are being added</param>
        /// <returns>True if registration is successful</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            // If the owner isn't a T2DSceneObject, registration fails before Instance or any input
            // binding is touched.
            if (!(base.Owner is T2DSceneObject))
                return false;

            Instance = this;


            _sceneObject = owner as T2DSceneObject;

            // _playerNumber picks which player's control object and input map are set. The gamepad
            // device itself is looked up by LordatoGlobals.PlayerId inside _SetupInputMap.
            _SetupInputMap(_sceneObject, _playerNumber, "gamepad" + _playerNumber, "keyboard");
            // Without this tick registration the cooldown never counts down and the sticks are
            // never read.
            ProcessList.Instance.AddTickCallback(base.Owner, this);
            
            return true;
        }


        /// <summary>
        /// Sets up the input mappings for players
        /// </summary>
        /// <param name="player">The player object</param>
        /// <param name="playerIndex">The player number</param>
        /// <param name="gamePad">The gamepad device</param>
        /// <param name="keyboard">The keyboard device</param>
        public void _SetupInputMap(TorqueObject player, int playerIndex, string gamePad, string keyboard)
        {
            InputManager im = InputManager.Instance;
            GarageGames.Torque.Sim.ProcessList.Instance.clearMoveManagers();

            PlayerManager.Instance.GetPlayer(playerIndex).ControlObject = player;

            InputMap inputMap = PlayerManager.Instance.GetPlayer(playerIndex).InputMap;

            // FindDevice gives a negative index when no such gamepad exists. Then nothing is
            // bound, but the map is still cloned and pushed below.
            int gamepadDevice = im.FindDevice("gamepad" + LordatoGlobals.PlayerId);


            if (gamepadDevice >= 0)
            {
                // The first stick is bound to index 0, which ProcessTick reads as Sticks[0]; the
                // second stick goes to index 1, which ProcessTick doesn't read.
                inputMap.BindMove(gamepadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                inputMap.BindMove(gamepadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);

                inputMap.BindMove(gamepadDevice, (int)XGamePadDevice.GamePadObjects.RightThumbX, MoveMapTypes.StickAnalogHorizontal, 1);
                inputMap.BindMove(gamepadDevice, (int)XGamePadDevice.GamePadObjects.RightThumbY, MoveMapTypes.StickAnalogVertical, 1);


                // Each button gets a make delegate for the press and a break delegate for the
                // release; the game action happens on release.
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.Back, new InputMap.MakeDelegate(selectPressed), new InputMap.BreakDelegate(selectReleased));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.A, new InputMap.MakeDelegate(pressA), new InputMap.BreakDelegate(releaseA));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.B, new InputMap.MakeDelegate(pressB), new InputMap.BreakDelegate(releaseB));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.X, new InputMap.MakeDelegate(pressX), new InputMap.BreakDelegate(releaseX));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.Y, new InputMap.MakeDelegate(pressY), new InputMap.BreakDelegate(releaseY));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.LeftShoulder, new InputMap.MakeDelegate(lbPress), new InputMap.BreakDelegate(lbRelease));
                inputMap.BindCommand(gamepadDevice, (int)XGamePadDevice.GamePadObjects.Start, new InputMap.MakeDelegate(pressStart), new InputMap.BreakDelegate(releaseStart));

            }

            // Push our input map onto the input manager
            im.PushInputMap(inputMap.CloneInputMap());
        }

        public void lbPress()
        {
            if (cooldown > 0)
            {
                return;
            }
            _lbPressed = true;
        }

        /// <summary>
        /// Flips showDialog and sends the matching event. Because showDialog starts true,
        /// successive LB releases send LBOffScreen, LBOnScreen, LBOffScreen, and so on.
        /// </summary>
        public void lbRelease()
        {
            if (cooldown > 0)
            {
                return;
            }
            if (_lbPressed == false)
            {
                return;
            }
            if (showDialog == false)
            {
                showDialog = true;
                EventRouter.Instance.update("LBOnScreen");
                
            }
            else
            {
                showDialog = false;
                EventRouter.Instance.update("LBOffScreen");

            }
            releaseAll();
            cooldown = regCooldown;
        }

        public void pressA()
        {
            if (cooldown > 0)
                return;
            _aPressed = true;
        }

        public void releaseA()
        {
            if(ControlledItem==null)
                return;
            if (cooldown > 0)
            {
                return;
            }
            // Acts only if the A press was recorded after the cooldown ended; releaseAll runs
            // either way and discards any other half-finished press.
            if (_aPressed)
            {
                ControlledItem.selectA();
                cooldown = regCooldown;
            }
            releaseAll();
        }

        public void pressX()
        {
            if (cooldown > 0)
                return;
            _xPressed = true;
        }

        public void releaseX()
        {
            if (cooldown > 0)
            {
                return;
            }
            if (_xPressed)
            {
                // X uses the main ability, but only during an unpaused game with a
                // RequirementComponent present.
                if (LordatoGlobals.PlayingGame == true && RequirementComponent.Instance != null && ProcessList.Instance.IsPaused == false)
                {

                    // While an ability is already active, a second use is refused with a sound and
                    // a fresh cooldown.
                    if(ActiveAbility.IsActive==true)
                    {
                        releaseAll();
                        cooldown = regCooldown;
                        SoundManager.Instance.PlaySound("effects", "negativeBloop");
                        return;
                    }

                    // If useAbility returns false, the main avatar's own voice line plays; a name
                    // not in the switch plays nothing.
                    if (RequirementComponent.Instance.useAbility() == false)
                    {
                        switch (MainAvatar.Instance.MainAvatarName)
                        {
                            case CharacterNames.Gertrude:
                                SoundManager.Instance.PlaySound("pelveren", "Pelveren 10");
                                break;
                            case CharacterNames.Cassandra:
                                SoundManager.Instance.PlaySound("cass", "Cass 12_1");
                                break;
                            case CharacterNames.John:
                                SoundManager.Instance.PlaySound("john", "John 12");
                                break;
                            case CharacterNames.Scientist:
                                SoundManager.Instance.PlaySound("scientist", "Scientist 11");
                                break;
                            case CharacterNames.CaptiveZero:
                                SoundManager.Instance.PlaySound("zero", "Captive Zero 12");
                                break;
                            case CharacterNames.Steve:
                                SoundManager.Instance.PlaySound("steve", "Steve 12");
                                break;
                        }
                    }
                }
                // The cooldown restarts after any recorded X release, even when the play
                // conditions failed and nothing was attempted.
                cooldown = regCooldown;
            }
            releaseAll();
        }

        public void pressB()
        {
            if (cooldown > 0)
                return;
            _bPressed = true;
        }

        public void releaseB()
        {
            if (cooldown > 0)
            {
                return;
            }
            if (_bPressed)
            {
                // During play, B swaps characters through CharSwapperB unless an ActiveAbility is
                // possessed. Outside play, or while an ability is possessed, it forwards selectB
                // instead.
                if (LordatoGlobals.PlayingGame == true && ControlledItem is ActiveAbility == false)
                {
                    // With no B swapper this returns early, so the flags and cooldown stay as they
                    // were.
                    if (CharacterSwapper.CharSwapperB == null)
                    {
                        return;
                    }
                    CharacterSwapper.CharSwapperB.swap();
                }
                else
                {
                    if (ControlledItem == null)
                        return;
                    ControlledItem.selectB();
                }
                cooldown = regCooldown;
            }
            releaseAll();
        }

        public void pressY()
        {
            if (cooldown > 0)
                return;
            _yPressed = true;
        }

        public void releaseY()
        {

            if (cooldown > 0)
            {
                return;
            }
            if (_yPressed)
            {
                // Y forwards selectB to a possessed ActiveAbility and then, during play, also
                // swaps through CharSwapperY, so one release can do both.
                if (ControlledItem is ActiveAbility)
                {
                     ControlledItem.selectB();
                     
                }
                if (LordatoGlobals.PlayingGame == true)
                {
                    if (CharacterSwapper.CharSwapperY != null)
                    {
                        CharacterSwapper.CharSwapperY.swap();
                    }
                }
                cooldown = regCooldown;
               
            }
            releaseAll();
        }

        public void pressStart()
        {
            if (cooldown > 0)
                return;
            _startPressed = true;
        }

        public void releaseStart()
        {
            if(ControlledItem==null)
                return;
            if (cooldown > 0)
            {
                return;
            }
            if (_startPressed)
            {
                // Start is passed straight to the possessed item.
                ControlledItem.selectStart();
                cooldown = regCooldown;
            }
            releaseAll();
        }

        public void selectPressed()
        {
            if (cooldown > 0)
                return;
            _selectPressed = true;
        }

        public void selectReleased()
        {
            if (cooldown > 0)
            {
                return;
            }
            if (_selectPressed)
            {
                // During an unpaused game, Select replaces the possessed item with the
                // QuitOrContinue component, found through the object named "QuitOrContinue". Later
                // stick and button input then drives that prompt. Otherwise Select is forwarded to
                // the current item.
                if (LordatoGlobals.PlayingGame == true && ProcessList.Instance.IsPaused == false)
                {
                    T2DSceneObject quitContinueObj = TorqueObjectDatabase.Instance.FindObject("QuitOrContinue") as T2DSceneObject;
                    ControlledItem = quitContinueObj.Components.FindComponent<Lordato.QuitOrContinue>();
                    ControlledItem.onPosses();
                    SoundGroup mGp = SoundManager.Instance.GetSoundGroup("music");
                }
                else
                {
                    if (ControlledItem == null)
                        return;
                    ControlledItem.selectSelect();
                }
                cooldown = regCooldown;
            }
            releaseAll();
        }
        #endregion
        /// <summary>
        /// Called after every handled release so that a press recorded on one button can't fire on
        /// a later release.
        /// </summary>
        private void releaseAll()
        {
            _selectPressed = false;
            _aPressed = false;
            _bPressed = false;
            _startPressed = false;
            _yPressed = false;
            _xPressed = false;
            _lbPressed = false;
        }
    }
}
