/*
 * Runs a two-peer multiplayer session on a background thread, stepping a state machine through
 * loading, character picking, level picking, play and end of game. NetworkGame is a lazily created
 * singleton whose init starts a NetworkWorker on a new thread. For each local gamer, the worker's
 * loop drains incoming packets, steps the state machine, updates the current state and sends a
 * packet. Each packet holds the current state's name followed by that state's payload. On the
 * receiving side the name selects which registered state's read decodes the rest, so each state's
 * read and write must mirror one another field for field. Phases are coordinated through
 * MultiGlobals flags and lock values that each peer sends as its own and reads as the other's.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using System.Threading;
using Microsoft.Xna.Framework;
using Lordato.Globals;
using TalbeRix.Utils;
using StarterGame2D;
using Lordato.Managers.StatNetworking;
using Lordato.Managers.ScoreManager;
using GarageGames.Torque.GUI;
using Lordato.Utils;
using GarageGames.Torque.GameUtil;
using Lordato.Managers.Avatars;
using Lordato.Managers.LevelIndicators;
using TalbeRix.Managers.FireballManager;
using Lordato.Managers.Pieces;
using Lordato.Managers.TauntNetworking;
using Lordato.Managers.Cameras;
using Lordato.Managers.GlobalValues;
using SaveTheCore;

namespace TalbeRix.Networking
{
    /// <summary>
    /// Holds the one worker and its thread; a second init is refused until the worker loop has
    /// ended and cleared _netWorker.
    /// </summary>
    public class NetworkGame : TorqueObject
    {
        #region fields

        private int inc = 0;

        /// <summary>
        /// Non-null while a session loop exists; the worker sets it back to null when its loop
        /// ends, which is what allows init to be called again.
        /// </summary>
        private NetworkWorker _netWorker;

        private Thread _workerThread;

        private static NetworkGame _instance;

        private bool _active = false;

        private string _toLoadScene = "";

        #endregion

        #region methodss

        /// <summary>
        /// Starts a session loop on a new thread, throwing instead if a worker from an earlier call
        /// still exists.
        /// </summary>
        public void init()
        {
            if (_netWorker != null)
            {
                throw(new Exception("Trying to create a second networking game, without disposing the first"));
            }
            
            _netWorker = new NetworkWorker();
            
        
            Active = true;
            // startGame blocks until the session ends, so it runs on its own thread rather than on
            // the caller's.
            _workerThread = new Thread(new ThreadStart(_netWorker.startGame));
            _workerThread.Start();
        }

        #endregion

        #region properties

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Created on first access and kept afterwards; the worker reaches back through it to clear
        /// _netWorker when it finishes.
        /// </summary>
        public static NetworkGame Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NetworkGame();
                }

                return _instance;
            }
        }

        #endregion

        
        /// <summary>
        /// The object handed to the FSM singleton: it stores the current and previous state,
        /// registers one state per session phase and runs the send/receive loop.
        /// </summary>
        public class NetworkWorker : IFSMObject
        {
            #region fields
            /// <summary>
            /// These names are both FSM registry keys and the first field of every packet, so both
            /// peers must register identical strings; a name unknown to the receiver makes it skip
            /// that packet.
            /// </summary>
            private const string Loading_Overlay_State = "LoadingOverlayState";
            private const string Start_Picking_Char_Wait_State = "StartPickingCharWaitState";
            private const string Picking_Char_State = "PickingCharState";
            private const string Confirming_Char_State = "ConfirmingCharState";
            private const string Picking_Level_State = "PickingLevelState";
            private const string Confirming_Level_State = "ConfirmingLevelState";
            private const string Loading_Level_State = "LoadingLevelState";
            private const string Start_Playing_Game_Wait_State = "StartPlayingGameWaitState";
            private const string Playing_Game_State = "PlayingGameState";
            private const string Waiting_For_EO_Game_State = "WaitingForEndOfGameState";
            private const string End_Of_Game_State = "EndOfGameState";

            /// <summary>
            /// Counts received packets with no remote sender since the last remote packet whose
            /// state was read; startGame disposes the session once it exceeds 200.
            /// </summary>
            private int lastPacket = 0;
            private static bool recievedPacket = false;

            private uint numPacketsMissed = 0;

            #endregion

            #region properies

            public FSMState CurrentState
            {
                get { return _currentState; }
                set { _currentState = value; }
            }

            public FSMState PreviousState
            {
                get { return _previousState; }
                set { _previousState = value; }
            }

            private FSMState _currentState;
            private FSMState _previousState;

            #endregion

            #region methods

            /// <summary>
            /// Body of the worker thread: registers the states, starts in the loading overlay
            /// state, then loops until the session is gone or the game is over.
            /// </summary>
            public void startGame()
            {
                // Register all the states
                FSM.Instance.RegisterState<LoadingLevelState>(this, Loading_Level_State);
                FSM.Instance.RegisterState<LoadingOverlayState>(this, Loading_Overlay_State);
                FSM.Instance.RegisterState<StartPickingCharWaitState>(this, Start_Picking_Char_Wait_State);
                FSM.Instance.RegisterState<PickingCharState>(this, Picking_Char_State);
                FSM.Instance.RegisterState<ConfirmingCharState>(this, Confirming_Char_State);
                FSM.Instance.RegisterState<PickingLevelState>(this, Picking_Level_State);
                FSM.Instance.RegisterState<ConfirmingLevelState>(this, Confirming_Level_State);
                FSM.Instance.RegisterState<StartPlayingGameWaitState>(this, Start_Playing_Game_Wait_State);
                FSM.Instance.RegisterState<PlayingGameState>(this, Playing_Game_State);
                FSM.Instance.RegisterState<WaitingForEndOfGameState>(this, Waiting_For_EO_Game_State);
                FSM.Instance.RegisterState<EndOfGameState>(this, End_Of_Game_State);

                // Loading_Level_State is registered first, but the machine starts here, waiting
                // for the local loading overlay.
                CurrentState = FSM.Instance.GetState(this, Loading_Overlay_State);


                while (NetworkingGlobals.networkSession != null)
                {
                    // Leaving on gameOver skips the dispose below, so the session itself is not
                    // disposed on this path.
                    if (StarterGame2D.Game.gameOver)
                    {
                        break;
                    }

                    // One full step per local gamer: read what arrived, step the FSM, run Update
                    // on whichever state is now current, then send its name and payload. Receiving
                    // first means the step sees the other peer's latest flags, and a newly entered
                    // state's Update runs in the same pass.
                    foreach (LocalNetworkGamer gamer in NetworkingGlobals.networkSession.LocalGamers)
                    {
                        recieveData(gamer);
                        FSM.Instance.Execute(this);
                        (CurrentState as NetReadWriteState).Update();
                        // The name goes first because the receiver uses it to choose which read
                        // decodes the rest of the packet.
                        NetworkingGlobals.packetWriter.Write(CurrentState.StateName);
                        (CurrentState as NetReadWriteState).write();

                        // Reliable in-order delivery keeps each peer's packets in sequence, so a
                        // receiver does not decode an older phase after a newer one.
                        gamer.SendData(NetworkingGlobals.packetWriter, SendDataOptions.ReliableInOrder);
                    }

                    // Lets the session process its traffic and events once per pass, after every
                    // local gamer has sent.
                    NetworkingGlobals.networkSession.Update();

                    // A 50 ms pause caps the loop at about 20 passes a second; the per-pass lock
                    // decrements in the states below are timed by this value.
                    Thread.Sleep(50);

                    // More than 200 packets without a usable remote one end the session; nulling
                    // the global stops the loop at its next condition check.
                    if (lastPacket > 200)
                    {
                        NetworkingGlobals.networkSession.Dispose();
                        NetworkingGlobals.networkSession = null; 
                    }
                }

                // Frees the slot so init can start a new session, then returns to the multiplayer
                // screen however the loop ended.
                NetworkGame.Instance._netWorker = null;
                StartUtils.startMultiScreen(true);
                
            }

            /// <summary>
            /// Drains every packet queued for this gamer into the shared packetReader. Packets from
            /// a remote gamer are dispatched by their leading state name, while packets with no
            /// sender or a local sender only bump lastPacket. A name with no registered state skips
            /// that packet without touching lastPacket, leaving the rest of its payload unread.
            /// </summary>
            public void recieveData(LocalNetworkGamer gamer)
            {
                if (NetworkingGlobals.networkSession != null)
                {
                    while (gamer.IsDataAvailable)
                    {
                        NetworkGamer sender;

                        gamer.ReceiveData(NetworkingGlobals.packetReader, out sender);
                        if (sender != null && !sender.IsLocal)
                        {
                            // recieving packet
                            recievedPacket = true;
                            // The remote peer's state, not ours, decides which read runs, so
                            // decoding works while the peers are in different phases. For example,
                            // while we are in PickingLevelState, a packet named
                            // "ConfirmingLevelState" is decoded with ConfirmingLevelState.read.
                            NetReadWriteState state = FSM.Instance.GetState(this, NetworkingGlobals.packetReader.ReadString()) as
                                NetReadWriteState;

                            if (state == null)
                            {
                                continue;
                            }

                            debugGUI.Instance.Recieve = state.StateName;

                            // read writes the other peer's values straight into MultiGlobals,
                            // where the next FSM step picks them up.
                            state.read();
                            lastPacket = 0;
                        }
                        else
                        {
                            lastPacket++;
                        }
                    }
                }
            }
            #endregion

            #region NetReadWriteState

            /// <summary>
            /// Contract for every phase: write appends this peer's data after the state name, read
            /// consumes exactly those fields in the same order and types, and Update runs once per
            /// pass after the FSM step. A mismatch inside one state shifts every field after it.
            /// </summary>
            protected abstract class NetReadWriteState : FSMState
            {
                public abstract void Update();
                public abstract void read();
                public abstract void write();
            }

            #endregion

            #region LoadingOverlayState

            /// <summary>
            /// First phase: exchanges overlay flags and stays until our own loading overlay is
            /// down.
            /// </summary>
            protected class LoadingOverlayState : NetReadWriteState
            {
                public override void read()
                {
                    MultiGlobals.theirLoadingOverlay = NetworkingGlobals.packetReader.ReadBoolean();
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingOverlay);
                    
                }
                
                public override void Update(){}

                /// <summary>
                /// Leaves on our flag alone; the other peer's overlay is waited for in the next
                /// state.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (!MultiGlobals.wereLoadingOverlay)
                    {
                        return Start_Picking_Char_Wait_State;
                    }

                    return null;
                }
            }

            #endregion

            #region StartPickingCharWaitState

            /// <summary>
            /// Same payload as LoadingOverlayState, so either peer decodes the other's overlay flag
            /// whichever of these two phases it is in.
            /// </summary>
            protected class StartPickingCharWaitState : NetReadWriteState
            {

                public override void read()
                {
                    MultiGlobals.theirLoadingOverlay = NetworkingGlobals.packetReader.ReadBoolean();
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingOverlay);

                }
                
                public override void Update(){}

                /// <summary>
                /// Moves on once the other peer's overlay is down; ours was already down when
                /// LoadingOverlayState left.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (!MultiGlobals.theirLoadingOverlay)
                    {
                        return Picking_Char_State;
                    }

                    return null;
                }

                /// <summary>
                /// Clears both character confirmations before picking starts, so a true left from
                /// an earlier round cannot skip the picking phase.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {


                    MultiGlobals.WeConfirmedCharPicked = false;
                    MultiGlobals.TheyConfirmedCharPicked = false;

                    base.Enter(obj);
                }
            }

            #endregion

            #region PickingCharState

            protected class PickingCharState : NetReadWriteState
            {

                /// <summary>
                /// Runs on every entry, including a return from ConfirmingCharState after we
                /// withdraw our confirmation, so the avatar selector takes control again each time.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    #region EnterPickingCharState
                    EventRouter.Instance.update("StartChooseAvatar");

                    AvatarSelector.Instance.onPosses();

                    #endregion

                    base.Enter(obj);
                }

                public override void read()
                {
                    
                    // Avatar data comes first, as in write, followed by the other peer's
                    // confirmation flag and lock value.
                    AvatarNetworking.Instance.read();
                    MultiGlobals.TheyConfirmedCharPicked = NetworkingGlobals.packetReader.ReadBoolean();
                    MultiGlobals.TheyCofirmCharLock = NetworkingGlobals.packetReader.ReadSingle();
                }

                public override void write()
                {
                    AvatarNetworking.Instance.write();
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeConfirmedCharPicked);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeCofirmCharLock);
                }

                /// <summary>
                /// While picking, our lock drops by 0.05 per pass with no lower bound; a value left
                /// at 1.0 by ConfirmingCharState falls below the 0.8 the other peer checks in about
                /// four passes.
                /// </summary>
                public override void Update()
                {
                    MultiGlobals.WeCofirmCharLock = MultiGlobals.WeCofirmCharLock - 0.05f;
                }

                /// <summary>
                /// Moves on once our confirmation flag is set; no state in this class sets it to
                /// true while we are here.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (MultiGlobals.WeConfirmedCharPicked )
                    {
                        return Confirming_Char_State;
                    }

                    return null;
                }
            }

            #endregion

            #region ConfirmingCharState

            /// <summary>
            /// Character handshake: each peer's lock value shows how recently it saw both
            /// confirmations, and each peer advances only on the other's lock.
            /// </summary>
            protected class ConfirmingCharState : NetReadWriteState
            {

                public override void read()
                {
                    MultiGlobals.TheyConfirmedCharPicked = NetworkingGlobals.packetReader.ReadBoolean();
                    MultiGlobals.TheyCofirmCharLock = NetworkingGlobals.packetReader.ReadSingle();

                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeConfirmedCharPicked);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeCofirmCharLock);

                }

                /// <summary>
                /// The lock is pinned at 1.0 while we see both peers confirmed and otherwise loses
                /// 0.025 per pass, so it stays above 0.8 for only about eight passes after we last
                /// saw both.
                /// </summary>
                public override void Update()
                {

                    if (MultiGlobals.WeConfirmedCharPicked && MultiGlobals.TheyConfirmedCharPicked)
                    {
                        MultiGlobals.WeCofirmCharLock = 1.0f;
                    }
                    else
                    {
                        MultiGlobals.WeCofirmCharLock = MultiGlobals.WeCofirmCharLock - 0.025f;
                    }
                }

                /// <summary>
                /// We go back to picking if our own confirmation is withdrawn. We advance only when
                /// both are confirmed and the other peer's lock exceeds 0.8, so one peer does not
                /// move on before the other has seen its confirmation.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (!MultiGlobals.WeConfirmedCharPicked)
                    {
                        return Picking_Char_State;
                    }
                    else if (MultiGlobals.WeConfirmedCharPicked && 
                        MultiGlobals.TheyConfirmedCharPicked &&
                        MultiGlobals.TheyCofirmCharLock > 0.8f)
                    {

                        return Picking_Level_State;
                    }

                    return null;
                }

                /// <summary>
                /// Fires the final-pick event only when leaving with both confirmed, not when going
                /// back to PickingCharState.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    if (MultiGlobals.WeConfirmedCharPicked && MultiGlobals.TheyConfirmedCharPicked)
                    {
                        #region ExitingcharacterPickingState
                        EventRouter.Instance.update("FinallyPickedCharacters");
                        #endregion
                    }


                    base.Exit(obj);
                }
            }

            #endregion

            #region PickingLevelState

            protected class PickingLevelState : NetReadWriteState
            {

                /// <summary>
                /// Clears both level confirmations so each level round starts unconfirmed.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {

                    MultiGlobals.TheyConfirmedLevelPicked = false;
                    MultiGlobals.WeConfirmedLevelPicked = false;
                    EventRouter.Instance.update("StartPickLevel");


                    base.Enter(obj);
                }

                /// <summary>
                /// Besides level data, this still carries the character flag and lock, so a peer
                /// still in ConfirmingCharState keeps receiving them after we move on.
                /// </summary>
                public override void read()
                {
                    GlobalValueNetworking.read();
                    LevelIndicationNetworking.Instance.read();

                    MultiGlobals.TheyConfirmedCharPicked = NetworkingGlobals.packetReader.ReadBoolean();
                    MultiGlobals.TheyCofirmCharLock = NetworkingGlobals.packetReader.ReadSingle();
                    StatNetworking.Instance.read();
                    
                }

                public override void write()
                {
                    GlobalValueNetworking.write();
                    LevelIndicationNetworking.Instance.write();

                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeConfirmedCharPicked);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeCofirmCharLock);
                    StatNetworking.Instance.write();
                }

                /// <summary>
                /// Pins our character confirmation at true and its lock at 1.0 every pass, so a
                /// peer still in ConfirmingCharState reads a lock above 0.8 and can follow us here.
                /// </summary>
                public override void Update()
                {
                    MultiGlobals.WeConfirmedCharPicked = true;
                    MultiGlobals.WeCofirmCharLock = 1.0f;
                }

                public override string Execute(IFSMObject obj)
                {
                    if (MultiGlobals.WeConfirmedLevelPicked)
                    {
                        return Confirming_Level_State;
                    }

                    return null;
                }

            }

            #endregion

            #region ConfirmingLevelState

            /// <summary>
            /// Level handshake, like ConfirmingCharState, but it also carries our loading flag so
            /// the other peer sees when we start loading.
            /// </summary>
            protected class ConfirmingLevelState : NetReadWriteState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                }

                public override void read()
                {
                    LevelIndicationNetworking.Instance.read();
                    MultiGlobals.TheyConfirmedLevelPicked = NetworkingGlobals.packetReader.ReadBoolean();
                    MultiGlobals.TheyCofirmLevelLock = NetworkingGlobals.packetReader.ReadSingle();

                    // The other peer's loading flag is the last field in both read and write.
                    MultiUtils.setTheirLoadingLevel(NetworkingGlobals.packetReader.ReadBoolean());
                }

                public override void write()
                {
                    LevelIndicationNetworking.Instance.write();
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeConfirmedLevelPicked);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeCofirmLevelLock);

                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingLevel);
                }

                /// <summary>
                /// Unlike the character handshake, the lock is pinned at 1.0 as soon as the other
                /// peer confirms, whatever our own flag; our confirmation is then forced true on
                /// every pass.
                /// </summary>
                public override void Update()
                {

                    if (MultiGlobals.TheyConfirmedLevelPicked)
                    {
                        MultiGlobals.WeCofirmLevelLock = 1.0f;
                    }
                    else
                    {
                        MultiGlobals.WeCofirmLevelLock = MultiGlobals.WeCofirmLevelLock - 0.025f;
                    }

                    MultiGlobals.WeConfirmedLevelPicked = true;
                }

                /// <summary>
                /// Advances when the other peer confirms and its lock exceeds 0.8, meaning it
                /// recently saw our confirmation. The FSM step runs before Update, and Update sets
                /// our flag every pass, so the return to PickingLevelState fires only if our flag
                /// was cleared after the previous Update.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if ( MultiGlobals.TheyConfirmedLevelPicked
                        && MultiGlobals.TheyCofirmLevelLock > 0.8f)
                    {
                        return Loading_Level_State;
                    }
                    else if (!MultiGlobals.WeConfirmedLevelPicked)
                    {
                        return Picking_Level_State;
                    }

                    return null;
                }

                /// <summary>
                /// Starts loading the first multiplayer level only if both flags are set at exit; a
                /// return to picking loads nothing.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    if (MultiGlobals.WeConfirmedLevelPicked && MultiGlobals.TheyConfirmedLevelPicked)
                    {
                        MultiUtils.loadFirstMultiLevel();

                    }

                    base.Exit(obj);
                }
            }

            #endregion

            #region LoadingLevelState

            /// <summary>
            /// Entered after the level handshake, and again from PlayingGameState whenever
            /// wereLoadingLevel becomes true.
            /// </summary>
            protected class LoadingLevelState : NetReadWriteState
            {

                /// <summary>
                /// Pauses the process list and marks us as loading; that flag is sent to the other
                /// peer.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    ProcessList.Instance.IsPaused = true;

                    MultiGlobals.wereLoadingLevel = true;
                    debugGUI.Instance.log(Loading_Level_State,"Entering Loading Level State");
                    base.Enter(obj);
                }

                /// <summary>
                /// Same fields as ConfirmingLevelState without the level indicator data at the
                /// front.
                /// </summary>
                public override void read()
                {
                    MultiGlobals.TheyConfirmedLevelPicked = NetworkingGlobals.packetReader.ReadBoolean();
                    MultiGlobals.TheyCofirmLevelLock = NetworkingGlobals.packetReader.ReadSingle();

                    MultiUtils.setTheirLoadingLevel(NetworkingGlobals.packetReader.ReadBoolean());
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeConfirmedLevelPicked);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeCofirmLevelLock);

                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingLevel);
                }

                /// <summary>
                /// Keeps sending a full level confirmation, so a peer still in ConfirmingLevelState
                /// can pass its 0.8 lock check and follow.
                /// </summary>
                public override void Update()
                {
                    MultiGlobals.WeCofirmLevelLock = 1.0f;
                    MultiGlobals.WeConfirmedLevelPicked = true;
                }

                /// <summary>
                /// Waits for wereLoadingLevel to be cleared; no state in this class clears it.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (!MultiGlobals.wereLoadingLevel) 
                    {
                        return Start_Playing_Game_Wait_State;
                    }

                    return null;
                }
            }

            #endregion

            #region StartPlayingGameWaitState

            protected class StartPlayingGameWaitState : NetReadWriteState
            {

                /// <summary>
                /// Keeps the process list paused while waiting for the other peer to finish
                /// loading.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    ProcessList.Instance.IsPaused = true;

                    EventRouter.Instance.update("StartGameWait");
                    debugGUI.Instance.log(Start_Playing_Game_Wait_State, "Entering StartPlayingGameWaitState");

                    base.Enter(obj);
                }

                public override void read()
                {
                    MultiUtils.setTheirLoadingLevel(NetworkingGlobals.packetReader.ReadBoolean());
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingLevel);
                }

                public override void Update()
                {
                }

                /// <summary>
                /// We reach this state only after our own loading flag was cleared, so once theirs
                /// is down too, both peers have loaded.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (!MultiGlobals.theirLoadingLevel)
                    {
                        return Playing_Game_State;
                    }

                    return null;
                }

                /// <summary>
                /// The process list is unpaused only here, on the way into play.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    debugGUI.Instance.log(Start_Playing_Game_Wait_State,"Exiting StartPlayingGameWaitState");
                    ProcessList.Instance.IsPaused = false;
                    base.Exit(obj);
                }
            }

            #endregion

            #region PlayingGameState

            protected class PlayingGameState : NetReadWriteState
            {

                public override void Enter(IFSMObject obj)
                {
                    EventRouter.Instance.update("GameStarted");
                    debugGUI.Instance.log(Playing_Game_State, "Entering PlayingGameState");

                    base.Enter(obj);
                }

                /// <summary>
                /// The full in-game payload: pieces, loading flag, level index, finished flag,
                /// camera, fireballs, taunts and score, in the same order write uses. A new field
                /// must go at the same position in both methods.
                /// </summary>
                public override void read()
                {
                    PieceNetworking.Instance.read();

                    MultiUtils.setTheirLoadingLevel(NetworkingGlobals.packetReader.ReadBoolean());
                    MultiGlobals.TheirMultiIndex = NetworkingGlobals.packetReader.ReadInt32();
                    MultiGlobals.TheyFinishedPlaying = NetworkingGlobals.packetReader.ReadBoolean();

                    CameraNetworking.Instance.read();

                    #region fireballs
                    FireballNetworking.Instance.recieveFireballs();

                    #endregion

                    TauntNetworking.Instance.read();
                    ScoreNetworking.Instance.read();
                }

                public override void write()
                {
                    PieceNetworking.Instance.write();
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.wereLoadingLevel);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.MultiIndex);
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeFinishedPlaying);
                    CameraNetworking.Instance.write();

                    #region fireballs
                    FireballNetworking.Instance.sendingFireballs();

                    #endregion

                    TauntNetworking.Instance.write();
                    ScoreNetworking.Instance.write();
                }

                public override void Update()
                {
                }

                /// <summary>
                /// A new load takes priority over finishing: if both flags are set, the peer goes
                /// to LoadingLevelState and keeps its finished flag for later.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (MultiGlobals.wereLoadingLevel)
                    {
                        return Loading_Level_State;
                    }

                    if (MultiGlobals.WeFinishedPlaying)
                    {
                        return Waiting_For_EO_Game_State;
                    }

                    return null;
                }

                /// <summary>
                /// Pauses the process list whichever way play ends, whether for a new load or for
                /// the end of the game.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    debugGUI.Instance.log(Playing_Game_State, "Exiting PlayingGameState");
                    ProcessList.Instance.IsPaused = true;
                    base.Exit(obj);
                }
            }

            #endregion

            #region WaitingForEndOfGameState

            protected class WaitingForEndOfGameState : NetReadWriteState
            {

                /// <summary>
                /// Shows the end-of-game message by cloning a template chosen by aspect ratio and
                /// registering the clone; each entry adds a new clone.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    T2DSceneObject endGameMessage;

                    if (ResolutionUtils.is16x9()) 
                        endGameMessage = (TorqueObjectDatabase.Instance.FindObject("EndGameMessageDialog") as T2DSceneObject).Clone() as T2DSceneObject;
                    else 
                        endGameMessage = (TorqueObjectDatabase.Instance.FindObject("EndGameMessageDialog43") as T2DSceneObject).Clone() as T2DSceneObject;

                    TorqueObjectDatabase.Instance.Register(endGameMessage);
                    
                    base.Enter(obj);
                }

                public override void read()
                {
                    MultiGlobals.TheyFinishedPlaying = NetworkingGlobals.packetReader.ReadBoolean();

                    StatNetworking.Instance.read();
                    ScoreNetworking.Instance.read();
                    TauntNetworking.Instance.read();
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeFinishedPlaying);
                    StatNetworking.Instance.write();
                    ScoreNetworking.Instance.write();
                    TauntNetworking.Instance.write();
                }

                public override void Update()
                {
                }

                /// <summary>
                /// Our finished flag brought us here; we wait only for the other peer's.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    if (MultiGlobals.TheyFinishedPlaying)
                    {
                        return End_Of_Game_State;
                    }

                    return null;
                }
            }

            #endregion

            #region EndOfGameState

            /// <summary>
            /// Final phase: stats are computed once on entry and Execute never leaves, so the
            /// finished flag and stats keep being exchanged until the loop ends.
            /// </summary>
            protected class EndOfGameState : NetReadWriteState
            {

                public override void Enter(IFSMObject obj)
                {
                    StatNetworking.Instance.calculateStats();
                    base.Enter(obj);
                }

                public override void read()
                {
                    MultiGlobals.TheyFinishedPlaying = NetworkingGlobals.packetReader.ReadBoolean();

                    StatNetworking.Instance.read();
                }

                public override void write()
                {
                    NetworkingGlobals.packetWriter.Write(MultiGlobals.WeFinishedPlaying);

                    StatNetworking.Instance.write();
                }

                public override void Update()
                {
                }

                public override string Execute(IFSMObject obj)
                {
                    return null;
                }
            }

            #endregion
        }

    }
}
