/*
 * Checks the game's use of the XNA GamerServices and Net types: whether a sign-in stays valid, how
 * trial mode caps the levels, and system-link sessions being hosted, found, joined, readied and
 * left. The Versus helper sets up two signed-in gamers in one process, builds scene sprites with
 * components, and ends sessions in finally blocks. Lobby tests register the objects a scene would
 * hold by hand and drive pad 0 with one-tick taps followed by settle ticks. The last test has a
 * single session's local gamer send a net player frame to itself and read it back.
 */
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using TalbeRix;
using TalbeRix.Managers.Players;
using TalbeRix.Menu;
using TalbeRix.Utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>The GamerServices and Net stand-ins (issue 7) as the game's own code uses them.</summary>
    public class GamerServicesAndNetTests
    {
        [Fact]
        public void SigningOutThePlayersPadMakesTheSignInInvalid()
        {
            // PlayerId 1 ties the sign-in to pad Two: signing out pad One leaves it valid, and
            // signing out pad Two makes it invalid.
            Versus.Start();
            try
            {
                LordatoGlobals.PlayerId = 1;
                SignedInGamer.SignOut(PlayerIndex.One);
                Assert.False(LordatoGlobals.SignInNotValid);
                SignedInGamer.SignOut(PlayerIndex.Two);
                Assert.True(LordatoGlobals.SignInNotValid);
            }
            finally { Versus.End(); }
        }

        [Fact]
        public void TrialModeCapsTheCampaignAndChallengeLevels()
        {
            TheGame.StartClean();
            // Clears currentScene before each start, so each call begins with no current scene,
            // then reads the level count that call set.
            int[] Levels()
            {
                TalbeRix.Globals.Globals.currentScene = "";
                StartUtils.startLevelSelectScreen2();
                int campaign = LordatoGlobals.NumLevels;
                TalbeRix.Globals.Globals.currentScene = "";
                StartUtils.startChallengeLevelSelectScreen2();
                return new[] { campaign, LordatoGlobals.NumLevels };
            }
            try
            {
                // Trial mode gives 1 campaign and 4 challenge levels; the full game gives 12 and
                // 42.
                Assert.Equal(new[] { 1, 4 }, Levels());
                Guide.IsTrialMode = false;
                Assert.Equal(new[] { 12, 42 }, Levels());
            }
            finally { Guide.IsTrialMode = true; }
        }

        /// <summary>Versus lobby (job 14), played twice in one run: multiplayer menu, host, the other machine
        /// finds and joins, both gamertags shown, both ready, both sessions Playing and the match worker running.</summary>
        [Fact]
        public void HostedLobbyIsJoinedReadiedAndStartsTheMatchTwice()
        {
            Versus.Start();
            MultiGlobals.theirLoadingOverlay = true;   // the other machine never leaves its overlay here
            string[] tags = Gamer.SignedInGamers.Select(g => g.Gamertag).ToArray();   // this machine's, the other's
            NetworkSession other = null;
            try
            {
                // Runs the whole lobby twice to show that the first match leaves nothing behind
                // that blocks the second.
                for (int match = 0; match < 2; match++)
                {
                    // Two taps right then A on the multiplayer button reach the host lobby; the 20
                    // ticks between taps give the button time to take the next press.
                    T2DAnimatedSprite button = Versus.Sprite("MultiButton", new MutltiButton());
                    TheGame.Ticks(20);
                    Pad.Tap(Buttons.DPadRight, 1);
                    TheGame.Ticks(20);
                    Pad.Tap(Buttons.DPadRight, 1);
                    TheGame.Ticks(20);
                    Pad.Tap(Buttons.A, 1);
                    Assert.Equal(@"data\levels\hostmatchLobby.txscene", TalbeRix.Globals.Globals.currentScene);

                    // The ready and host buttons refer to each other, so the second link is set
                    // once both exist.
                    T2DAnimatedSprite ready = Versus.Sprite("ReadyButton", new ReadyBtnControl());
                    T2DAnimatedSprite host = Versus.Sprite("HostButton", new HostMatchControl { ReadyButton = ready });
                    ready.Components.FindComponent<ReadyBtnControl>().WaitButton = host;
                    TheGame.Ticks();
                    // Only the host is in the lobby so far; the guest's slot shows an empty
                    // gamertag.
                    Assert.Equal(new[] { tags[0], "" }, Versus.LobbyTags());

                    // The other machine finds exactly this one session and joins it, after which
                    // both gamertags appear and the ready button shows.
                    AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.SystemLink, 1, null);
                    Assert.Single(found);
                    other = NetworkSession.Join(found[0]);
                    TheGame.Ticks();
                    Assert.Equal(tags, Versus.LobbyTags());
                    Assert.True(ready.Visible);

                    TheGame.Ticks(20);
                    Pad.Tap(Buttons.A, 1);
                    // A on the ready button sets its frame to 1. The guest's session stays in
                    // Lobby until its own gamer is ready too.
                    Assert.Equal(1u, ready.CurrentFrame);
                    Assert.Equal(NetworkSessionState.Lobby, other.SessionState);
                    other.LocalGamers[0].IsReady = true;
                    TheGame.Ticks();
                    Assert.Equal(NetworkSessionState.Playing, NetworkingGlobals.networkSession.SessionState);
                    Assert.Equal(NetworkSessionState.Playing, other.SessionState);

                    PacketReader packet = new PacketReader();
                    NetworkGamer sender;
                    // Waits until the guest has data; the first packet comes from the host's gamer
                    // and names one of two states.
                    Versus.Until(() => other.LocalGamers[0].IsDataAvailable, 2);
                    other.LocalGamers[0].ReceiveData(packet, out sender);
                    Assert.Equal(tags[0], sender.Gamertag);
                    Assert.Contains(packet.ReadString(), new[] { "LoadingOverlayState", "StartPickingCharWaitState" });

                    // Kept so the session can still be ended after the worker stops.
                    NetworkSession mine = NetworkingGlobals.networkSession;
                    NetworkingGlobals.networkSession = null;   // as the finish panel's Back does
                    // Once the worker has stopped, the scene is back on the multiplayer menu.
                    Versus.JoinWorker();
                    Assert.Equal(@"data\levels\multiMenu.txscene", TalbeRix.Globals.Globals.currentScene);
                    Versus.EndSessions(mine, other);
                    button.MarkForDelete = ready.MarkForDelete = host.MarkForDelete = true;   // the scene's unload
                    TheGame.Ticks();
                }
            }
            finally { Versus.End(other); }
        }

        /// <summary>B in the lobbies: the host alone leaves its session, which no search finds any more; the guest
        /// (on the ready button once it has joined) leaves the session it joined, which then sends it nothing.</summary>
        [Fact]
        public void BackingOutOfALobbyLeavesItsSession()
        {
            Versus.Start();
            // Loading a path in this map runs its action in place of a scene file; each action
            // registers that lobby's buttons. The map is cleared in finally so the actions don't
            // reach other tests.
            Dictionary<string, System.Action> scenes = StarterGame2D.Game.Instance.SceneLoader.Content;
            scenes[@"data\levels\hostmatchLobby.txscene"] = () =>
            {
                T2DAnimatedSprite ready = Versus.Sprite("ReadyButton", new ReadyBtnControl());
                ready.Components.FindComponent<ReadyBtnControl>().WaitButton = Versus.Sprite("HostButton", new HostMatchControl { ReadyButton = ready });
            };
            scenes[@"data\levels\findmatchLobby.txscene"] = () =>
            {
                T2DAnimatedSprite ready = Versus.Sprite("ReadyButton", new ReadyBtnControl());
                ready.Components.FindComponent<ReadyBtnControl>().WaitButton = Versus.Sprite("FindButton", new FindMatchControl { ReadyButton = ready });
            };
            NetworkSession other = null;
            try
            {
                StartUtils.startHostmatchScreen();
                TheGame.Ticks(20);
                // Hosting creates exactly one session that a search can find; after B, no search
                // finds it.
                Assert.Single(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null));
                Pad.Tap(Buttons.B, 1);
                Assert.Equal(@"data\levels\multiMenu.txscene", TalbeRix.Globals.Globals.currentScene);
                Assert.Empty(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null));

                // A session from the other machine for the find lobby to discover and join.
                other = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8, 2, null);
                StartUtils.startFindmatchScreen();
                TheGame.Ticks(20);
                NetworkSession joined = NetworkingGlobals.networkSession;
                // Two gamers after joining: the other machine's and this one's.
                Assert.Equal(2, joined.AllGamers.Count);
                Pad.Tap(Buttons.B, 1);
                Assert.Null(NetworkingGlobals.networkSession);
                // The host side sends after the guest has left; the guest's gamer must not receive
                // anything.
                PacketWriter packet = new PacketWriter();
                packet.Write("LoadingOverlayState");
                other.LocalGamers[0].SendData(packet, SendDataOptions.ReliableInOrder);
                Assert.False(joined.LocalGamers[0].IsDataAvailable);
            }
            finally
            {
                scenes.Clear();
                Versus.End(other);
            }
        }

        /// <summary>The networked platformer player (no scene uses it yet): the frame one machine writes is the frame
        /// the other reads, and after a level reload the new objects take the updates.</summary>
        [Fact]
        public void NetPlayerFrameIsReadAsWrittenAndFollowsTheReloadedLevel()
        {
            Versus.Start();
            // One session whose single local gamer sends to itself and receives from itself,
            // standing for both machines.
            NetworkSession session = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8, 2, null);
            // Player is the object whose position is written; networkedPlayer is the one moved to
            // the position that is read.
            T2DSceneObject Register(string name, Vector2 at)
            {
                T2DSceneObject o = new T2DSceneObject { Name = name, Position = at };
                TorqueObjectDatabase.Instance.Register(o);
                return o;
            }
            // write fills the shared packet writer, the gamer sends it and receives it into the
            // shared packet reader, and read applies it.
            void SendAndRead()
            {
                NetworkGamer sender;
                NetPlayerManager.Instance.write();
                session.LocalGamers[0].SendData(NetworkingGlobals.packetWriter, SendDataOptions.ReliableInOrder);
                session.LocalGamers[0].ReceiveData(NetworkingGlobals.packetReader, out sender);
                NetPlayerManager.Instance.read();
            }
            T2DSceneObject player = null, theirs = null;
            try
            {
                // Called before each set of objects registers, as a level load would be, so the
                // manager works with the objects that are current.
                NetPlayerManager.Instance.invalidate();
                player = Register("Player", new Vector2(3, 4));
                theirs = Register("networkedPlayer", Vector2.Zero);
                SendAndRead();
                Assert.Equal(new Vector2(3, 4), theirs.Position);

                // Both objects are unregistered as a level reload would do, then replaced by new
                // ones at a new position.
                TorqueObjectDatabase.Instance.Unregister(player);
                TorqueObjectDatabase.Instance.Unregister(theirs);
                NetPlayerManager.Instance.invalidate();
                player = Register("Player", new Vector2(5, 6));
                theirs = Register("networkedPlayer", Vector2.Zero);
                SendAndRead();
                Assert.Equal(new Vector2(5, 6), theirs.Position);
            }
            finally
            {
                TorqueObjectDatabase.Instance.Unregister(player);
                TorqueObjectDatabase.Instance.Unregister(theirs);
                // The session is passed to End so that it is ended along with the rest.
                Versus.End(session);
            }
        }
    }
}
