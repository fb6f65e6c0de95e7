/*
 * Drives a full System Link versus match between this process, as the guest, and a Peer. The Peer
 * holds a second session in the same process and plays the host by reading and writing packets in
 * NetworkGame's state layout. Versus prepares and restores the shared globals, waits with bounded
 * tick loops and joins the match worker. VersusJobTests builds the objects the overlay and level
 * scenes would hold and steps the game with pad 0 taps while pumping the peer, swapping the peer's
 * Send for each state it should report. A second test checks where the opponent-score text appears
 * and that it goes away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.FarseerEngine;
using Lordato;
using Lordato.Globals;
using Lordato.GUI;
using Lordato.Managers.TauntNetworking;
using Lordato.Menu;
using Lordato.MultiStuff;
using Lordato.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SaveTheCore;
using StarterGame2D;
using TalbeRix;
using TalbeRix.Menu;
using TalbeRix.Networking;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the versus tests share: a clean start with two profiles signed in (this machine's and the
    /// other machine's), pad 0 fed by the test, scene objects, bounded waits and the end of the match worker.</summary>
    static class Versus
    {
        /// <summary>
        /// Clears the pad, input and players, then signs out all four slots before two sign-ins, so
        /// exactly the two profiles of the match are signed in.
        /// </summary>
        public static void Start()
        {
            TheGame.StartWithPad();
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++) SignedInGamer.SignOut(p);
            Guide.ShowSignIn(1, false);
            Guide.ShowSignIn(1, false);
            LordatoGlobals.SignInNotValid = false;
            // No session, no found sessions and no current scene, so the search starts from
            // nothing.
            NetworkingGlobals.networkSession = null;
            NetworkingGlobals.availableSessions = null;
            TalbeRix.Globals.Globals.currentScene = "";
        }

        public static void EndSessions(params NetworkSession[] sessions)
        {
            foreach (NetworkSession s in sessions) if (s != null) s.Dispose();
        }

        /// <summary>
        /// Clearing the session global comes first, because JoinWorker waits for the worker once
        /// its session is gone; sessions are disposed only after that. Unpausing matters because
        /// the match pauses the process list.
        /// </summary>
        public static void End(params NetworkSession[] sessions)
        {
            NetworkingGlobals.networkSession = null;
            JoinWorker();
            EndSessions(sessions);
            TheGame.EndWithPad();
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++) SignedInGamer.SignOut(p);
            LordatoGlobals.SignInNotValid = false;
            LordatoGlobals.PlayingGame = false;
            ProcessList.Instance.IsPaused = false;
        }

        /// <summary>Waits (at most 10 s) for the match worker, once its session is gone.</summary>
        public static void JoinWorker()
        {
            // Reads NetworkGame's private _workerThread by reflection; when no worker was started
            // it is null and nothing is awaited.
            Thread worker = typeof(NetworkGame).GetField("_workerThread", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(NetworkGame.Instance) as Thread;
            if (worker != null) Assert.True(worker.Join(10000), "the match worker did not end");
        }

        /// <summary>Ticks (and runs the step, if any) until done; fails after the given seconds.</summary>
        public static void Until(Func<bool> done, float seconds, Action step = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                // The limit is three times the given seconds of wall time, not ticks: Until(...,
                // 4) fails after 12 s.
                Assert.True(clock.Elapsed.TotalSeconds < 3 * seconds, "timed out");   // room for a loaded machine
                if (step != null) step();
                TheGame.Ticks();
                // The 1 ms sleep lets the match worker and the network run between ticks.
                Thread.Sleep(1);
            }
        }

        /// <summary>A scene object as a scene file would hold it: an animated sprite with its components, registered.</summary>
        public static T2DAnimatedSprite Sprite(string name, params TorqueComponent[] components)
        {
            // Every such sprite gets a fixed 12x12 size.
            T2DAnimatedSprite sprite = new T2DAnimatedSprite { Name = name, Size = new Vector2(12, 12) };
            foreach (TorqueComponent c in components) sprite.Components.AddComponent(c);
            TorqueObjectDatabase.Instance.Register(sprite);
            return sprite;
        }

        /// <summary>The gamertags the lobby display shows (local, then the other machine's).</summary>
        public static string[] LobbyTags()
        {
            // Takes the most recently added lobby display and skips its first text, leaving the
            // gamertag texts in order.
            GUIControl lobby = GUICanvas.Instance.GetChildren().FindLast(c => c.Name == "LobbyDisplayGUI");
            return lobby.GetChildren().OfType<GUIText>().Skip(1).Select(t => t.Text).ToArray();
        }
    }

    /// <summary>The other machine of a match, here the host: a session of its own in the same System Link. It reads
    /// this machine's packets and writes its own in the layout of NetworkGame's states (state name, then payload),
    /// since the game keeps one current session, one match worker and one set of match globals per process.</summary>
    class Peer
    {
        /// <summary>
        /// In the XNA API the arguments are at most 1 local gamer, 8 gamers in all and 2 private
        /// slots, in a SystemLink session.
        /// </summary>
        public readonly NetworkSession Session = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8, 2, null);
        readonly PacketReader r = new PacketReader();
        readonly PacketWriter w = new PacketWriter();
        /// <summary>
        /// When null, Pump only reads.
        /// </summary>
        public Action<PacketWriter> Send;
        public string State = "";
        public bool Confirmed, Finished;
        public uint[] Avatars;
        public int[] Levels, Stats;   // each packet is read only as far as the test looks
        public int Score;
        public Vector2? Camera;
        public readonly List<string> Pieces = new List<string>(), Fireballs = new List<string>(), Taunts = new List<string>();
        // what the host's PlayingGameState writes; the taunts and explosions go out once
        public bool Loading = true;
        public Vector2? Piece, Explosion;
        public string Taunt;

        /// <summary>
        /// Each call drains every waiting packet, reading only those from non-local gamers, then
        /// sends one packet built by Send, reliable and in order. Versus.Until calls it once per
        /// tick.
        /// </summary>
        public void Pump()
        {
            LocalNetworkGamer me = Session.LocalGamers[0];
            NetworkGamer from;
            while (me.IsDataAvailable)
            {
                me.ReceiveData(r, out from);
                if (!from.IsLocal) Read();
            }
            if (Send == null) return;
            Send(w);
            me.SendData(w, SendDataOptions.ReliableInOrder);
        }

        void Read()
        {
            // The first string is the state name. States not listed below only update State, and
            // the rest of that packet is left unread.
            State = r.ReadString();
            switch (State)
            {
                case "PickingCharState":
                    // Three avatar ids, then the confirm flag.
                    Avatars = new[] { r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32() };
                    Confirmed = r.ReadBoolean(); break;
                case "ConfirmingCharState": Confirmed = r.ReadBoolean(); break;
                case "ConfirmingLevelState": Levels = new[] { r.ReadInt32(), r.ReadInt32() }; break;
                case "PlayingGameState":
                    // Pieces is cleared for every playing packet and so holds only the latest one;
                    // Fireballs and Taunts keep growing.
                    Pieces.Clear();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        // Of each piece only the template name and position are kept, joined into
                        // one string; the test builds the same string to compare.
                        r.ReadString(); string template = r.ReadString(); Vector2 at = r.ReadVector2();
                        r.ReadSingle(); r.ReadVector2(); r.ReadUInt32();
                        Pieces.Add(template + at);
                    }
                    // A flag and an int are skipped before the finished flag.
                    r.ReadBoolean(); r.ReadInt32(); Finished = r.ReadBoolean();
                    // The camera is written only when its flag is true.
                    if (r.ReadBoolean()) Camera = r.ReadVector2();
                    for (int n = r.ReadInt32(); n > 0; n--) { Fireballs.Add(r.ReadString()); r.ReadVector2(); r.ReadVector2(); }
                    for (int n = r.ReadInt32(); n > 0; n--) Taunts.Add(r.ReadString());
                    Score = r.ReadInt32(); break;
                case "WaitingForEndOfGameState":
                case "EndOfGameState":
                    // Both end states begin with the finished flag and four stats; only the
                    // waiting state goes on to a score and taunts.
                    Finished = r.ReadBoolean(); Stats = new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32() };
                    if (State == "EndOfGameState") break;
                    Score = r.ReadInt32();
                    for (int n = r.ReadInt32(); n > 0; n--) Taunts.Add(r.ReadString());
                    break;
            }
        }

        /// <summary>
        /// Writes the host's playing state: piece count (0 or 1) and that piece, Loading, an int 0,
        /// finished false, the camera at (800,-20), an optional explosion, an optional taunt and
        /// score 2500. Piece goes on being sent until the test sets it to null.
        /// </summary>
        public void Playing(PacketWriter w)
        {
            w.Write("PlayingGameState");
            w.Write(Piece.HasValue ? 1 : 0);
            if (Piece.HasValue)
            {
                // These fields follow the same order Read uses for a piece, so both directions
                // agree on the layout.
                w.Write("host1"); w.Write("NetYPieceTemplate"); w.Write(Piece.Value); w.Write(30f); w.Write(new Vector2(9, 9)); w.Write(2u);
            }
            w.Write(Loading); w.Write(0); w.Write(false);
            w.Write(true); w.Write(new Vector2(800, -20));
            w.Write(Explosion.HasValue ? 1 : 0);
            if (Explosion.HasValue) { w.Write("BigExplosionTemplate"); w.Write(Explosion.Value); w.Write(Vector2.Zero); }
            w.Write(Taunt != null ? 1 : 0);
            if (Taunt != null) w.Write(Taunt);
            w.Write(2500);
            Explosion = null; Taunt = null;
        }
    }

    public class VersusJobTests
    {
        /// <summary>
        /// A 20x20 sprite centred at (0,y), so its top edge is at y-10.
        /// </summary>
        static T2DSceneObject Box(string name, float y, params TorqueComponent[] components)
        {
            T2DAnimatedSprite box = new T2DAnimatedSprite { Name = name, Position = new Vector2(0, y), Size = new Vector2(20, 20) };
            foreach (TorqueComponent c in components) box.Components.AddComponent(c);
            TorqueObjectDatabase.Instance.Register(box);
            return box;
        }

        /// <summary>
        /// A template with a non-looping animation of 3 frames over 0.2 s.
        /// </summary>
        static T2DAnimatedSprite Template(string name, params TorqueComponent[] components)
        {
            T2DAnimatedSprite t = new T2DAnimatedSprite { Name = name, IsTemplate = true,
                AnimationData = new T2DAnimationData { FrameCount = 3, AnimationDuration = 0.2f, AnimationCycle = false } };
            foreach (TorqueComponent c in components) t.Components.AddComponent(c);
            TorqueObjectDatabase.Instance.Register(t);
            return t;
        }

        /// <summary>What the scene MultiOverlay.txscene would hold: the controller, avatar and ally pickers with the
        /// opponent's picks, the level strip with the four level indicators, the in-level level icons, score, timer and
        /// the opponent's score, the physics manager, the explosion, piece and end-message templates.</summary>
        static List<T2DAnimatedSprite> Overlay()
        {
            T2DSceneObject controller = new T2DSceneObject();
            controller.Components.AddComponent(new BasicController());
            TorqueObjectDatabase.Instance.Register(controller);
            T2DSceneObject manager = new T2DSceneObject { Name = "FSManager" };
            manager.Components.AddComponent(new FSPhysicsManagerComponent());
            TorqueObjectDatabase.Instance.Register(manager);
            Versus.Sprite("MainAvatar", new MainAvatar());
            Versus.Sprite("SwapB", new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.B });
            Versus.Sprite("SwapY", new CharacterSwapper { SwapButton = XGamePadDevice.GamePadObjects.Y });
            foreach (string name in new[] { "theirAvatar", "TheirFirstAlly", "theirSecondAlly", "A169GUI", "B169GUI", "X169GUI", "Y169GUI" })
                Versus.Sprite(name);
            Versus.Sprite("AvatarSelector", new AvatarSelector { AvatarSelectorObj = Versus.Sprite("a1"),
                AvatarSelectorMessage = Versus.Sprite("a2"), ConfirmMessage = Versus.Sprite("a3") });
            Versus.Sprite("AllySelector", new AllySelector { FirstAllySelector = Versus.Sprite("b1"), SecondAllySelector = Versus.Sprite("b2"),
                FirstAllySelectorMessage = Versus.Sprite("b3"), SecondAllySelectorMessage = Versus.Sprite("b4"), ConfirmMessage = Versus.Sprite("b5") });
            FilmStripComponent strip = new FilmStripComponent { FilmStripEnum = FilmStripComponent.FilmStripType.MultiLevelSelector,
                LevelSelectConfirmSign = Versus.Sprite("c1"), SelectionIndicator = Versus.Sprite("c2") };
            // The LevelImage properties are found by reflection, and the first seven get sprites
            // whose currentLevel runs 1..7.
            PropertyInfo[] images = typeof(FilmStripComponent).GetProperties().Where(p => p.Name.StartsWith("LevelImage")).ToArray();
            for (int i = 0; i < 7; i++)
                images[i].SetValue(strip, Versus.Sprite("level" + i, new levSelPrevImageComponent { currentLevel = i + 1 }));
            T2DScroller scroller = new T2DScroller { Size = new Vector2(100, 20) };
            scroller.Components.AddComponent(strip);
            TorqueObjectDatabase.Instance.Register(scroller);
            // Makes ourLevelIndicator1/2 and theirLevelIndicator1/2, each with the enum value
            // parsed from a name such as "OurLevel1" or "TheirLevel2".
            foreach (string side in new[] { "our", "their" })
                for (int i = 1; i <= 2; i++)
                    Versus.Sprite(side + "LevelIndicator" + i, new MultiLevelIdentifierComponent {
                        Identifier = (MultiLevelIdentifierComponent.LevelIdentifier)Enum.Parse(typeof(MultiLevelIdentifierComponent.LevelIdentifier), (side == "our" ? "Our" : "Their") + "Level" + i) });
            Versus.Sprite("Score", new ScoreComponent());
            Versus.Sprite("Timer", new TimerMultiplierComponent());
            Versus.Sprite("TheirScore", new TheirStatComponent { StatType = TheirStatComponent.TheirStatType.Score });
            Template("BigExplosionTemplate");
            Template("WinExplosion");
            Template("NetYPieceTemplate", new NetworkedPiece());
            Template("EndGameMessageDialog", new MultiFinishGameMessage());
            // Four icons with identifiers 0..3, returned so round 0 can check their frames.
            return Enumerable.Range(0, 4).Select(i => Versus.Sprite("icon" + i,
                new InGameLevelIdentifier { Identifier = (InGameLevelIdentifier.LevelIdentifier)i })).ToList();
        }

        /// <summary>What a MultiLvl scene would hold: the level's rules, the core (on ground, or with nothing under it)
        /// and one of our pieces that the other machine mirrors.</summary>
        static List<T2DSceneObject> Level(bool ground)
        {
            List<T2DSceneObject> level = new List<T2DSceneObject> { Versus.Sprite("Rules", new MultiRequirmentComponent {
                GameTypeEnum = RequirementComponent.GameType.MultiPlayerNet,
                AvatarSelectionEnum = RequirementComponent.AvatarSelectionType.AvatarAlreadySelected }) };
            // Level is called with round > 0, so only round 0 has no ground under the core.
            if (ground) level.Add(Box("Ground", 100, new FSGeomComponent()));
            // The core's CorePieceComponent looks up BigExplosionTemplate, which Overlay
            // registers, so Overlay must run before Level.
            level.Add(Box("Core", 40, new FSBodyComponent(), new FSGeomComponent { OnCollision = CorePieceComponent.OnCollisionDelegateWinZone },
                new CorePieceComponent { BigExplosionTemplate = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("BigExplosionTemplate") }));
            level.Add(Versus.Sprite("OurPiece", new NetworkSavvyPiece { TemplateNameEnum = NetworkSavvyPiece.NetworkPieceTemplateNames.NetYPieceTemplate }));
            // Our piece sits at (-50,-60); round 0 expects the host to see it at (650,-60), 700
            // further along x.
            level[level.Count - 1].Position = new Vector2(-50, -60);
            return level;
        }

        /// <summary>Versus match (job 15), this machine the guest: it searches before the host exists and joins it
        /// later; character pick with a back-out from the confirm, level pick, four rounds (the first, on level 42,
        /// lost) with pieces, camera, explosions, taunts and score mirrored both ways, the end message with both
        /// sides' stats, and Back to the multiplayer menu. The match flags are as a first match of the run left them.</summary>
        [Fact]
        public void VersusMatchIsPlayedWithTheOtherMachineToTheEndMessage()
        {
            Versus.Start();
            MultiGlobals.WeFinishedPlaying = MultiGlobals.TheyFinishedPlaying = true;   // as a finished match left them
            MultiGlobals.wereLoadingLevel = MultiGlobals.theirLoadingLevel = false;
            LordatoGlobals.CampaignStuff = false;   // the level strip offers the 4 trial challenge levels
            ControllablePiece.firstLocatoin = null;
            // Cleared here; round 0 then needs the taunt named SteveWin to have audio again after
            // the host sends it.
            TauntNetworking.Instance.getTaunt(Characters.CharacterNames.Steve, TauntNetworking.Taunts.Win).audio = null;
            // The gamertags are taken before the match for the end-panel headline.
            string[] tags = Gamer.SignedInGamers.Select(g => g.Gamertag).ToArray();
            Peer host = null;
            try
            {
                T2DAnimatedSprite ready = Versus.Sprite("ReadyButton", new ReadyBtnControl());
                T2DAnimatedSprite find = Versus.Sprite("FindButton", new FindMatchControl { ReadyButton = ready });
                ready.Components.FindComponent<ReadyBtnControl>().WaitButton = find;
                // With no host yet, 20 ticks of searching leave the session null.
                TheGame.Ticks(20);
                Assert.Null(NetworkingGlobals.networkSession);
                host = new Peer();
                // The new host's packets report the loading overlay state until the test swaps
                // Send.
                host.Send = w => { w.Write("LoadingOverlayState"); w.Write(true); };
                TheGame.Ticks();
                // One tick after the host appears, this machine has joined it as the guest.
                Assert.False(NetworkingGlobals.networkSession.IsHost);
                Assert.True(ready.Visible);
                TheGame.Ticks(20);
                // Tapping A readies the guest, so once the host marks itself ready everyone is
                // ready and the host can start.
                Pad.Tap(Buttons.A, 1);
                host.Session.LocalGamers[0].IsReady = true;
                Assert.True(host.Session.IsEveryoneReady);
                host.Session.StartGame();
                host.Pump();
                TheGame.Ticks();
                // The start and one host packet take the guest out of the loading overlay and
                // pause the process list.
                Assert.True(MultiGlobals.wereLoadingOverlay == false && ProcessList.Instance.IsPaused);

                List<T2DAnimatedSprite> icons = Overlay();
                TheGame.Ticks();   // the avatar picker takes the controller
                host.Send = w => { w.Write("StartPickingCharWaitState"); w.Write(false); };
                // Waits, pumping the host each tick, until the guest reports it is picking
                // characters.
                Versus.Until(() => host.State == "PickingCharState", 5, host.Pump);
                // The host reports avatars 4, 5 and 0, not yet confirmed.
                host.Send = w => { w.Write("PickingCharState"); w.Write(4u); w.Write(5u); w.Write(0u); w.Write(false); w.Write(0f); };
                TheGame.Ticks(30);   // the controller's first cooldown
                PressA(4);         // avatar, confirm it, first and second ally: the host sees them
                uint[] picks = new[] { "MainAvatar", "SwapY", "SwapB" }.Select(n => ((T2DAnimatedSprite)TorqueObjectDatabase.Instance.FindObject(n)).CurrentFrame).ToArray();
                Assert.Equal(new uint[] { 1, 2, 3 }, picks);   // Cassandra, John, Steve
                // Waits until the host has read the same three frames from the guest.
                Versus.Until(() => host.Avatars.SequenceEqual(picks), 4, host.Pump);
                // The host's first pick, 4, shows on theirAvatar.
                Assert.Equal(4u, ((T2DAnimatedSprite)TorqueObjectDatabase.Instance.FindObject("theirAvatar")).CurrentFrame);
                PressA(1);
                Versus.Until(() => host.State == "ConfirmingCharState" && host.Confirmed, 4, host.Pump);
                Versus.Until(() => MultiGlobals.WeCofirmCharLock <= 0, 4, host.Pump);   // the host takes its time
                // B backs out of the confirm; the host must then see the guest picking again,
                // unconfirmed.
                Pad.Tap(Buttons.B, 1);
                Versus.Until(() => host.State == "PickingCharState" && !host.Confirmed, 4, host.Pump);
                PressA(5);         // the pick starts again at the avatar (one to the left: Gertrude)
                Assert.Equal(Characters.CharacterNames.Gertrude, MainAvatar.Instance.MainAvatarName);
                // From here the host reports its characters confirmed.
                host.Send = w => { w.Write("ConfirmingCharState"); w.Write(true); w.Write(1f); };

                Versus.Until(() => host.State == "PickingLevelState", 4, host.Pump);
                host.Send = w =>
                {
                    // The host's level-pick packet; its 42 and 7 later show on
                    // theirLevelIndicator1 and on the first two in-level icons.
                    w.Write("PickingLevelState"); w.Write(0); w.Write(42); w.Write(7); w.Write(true); w.Write(1f);
                    w.Write(2); w.Write(5); w.Write(0); w.Write(777);
                };
                PressA(1);
                TheGame.Ticks(15);
                Pad.Stick(new Vector2(-1, 0), 1, 70);   // the strip moves one level on
                PressA(2);
                Versus.Until(() => host.State == "ConfirmingLevelState", 4, host.Pump);
                // The guest's two level picks, 4 and 3, reach the host.
                Assert.Equal(new[] { 4, 3 }, host.Levels);
                Assert.Equal(42u, ((T2DAnimatedSprite)TorqueObjectDatabase.Instance.FindObject("theirLevelIndicator1")).CurrentFrame);
                host.Send = w => { w.Write("ConfirmingLevelState"); w.Write(42); w.Write(7); w.Write(true); w.Write(1f); w.Write(true); };

                // The first playing packet carries the taunt, the piece at (730,5) and the
                // explosion at (10,20); Playing clears the explosion and taunt after sending them.
                host.Taunt = "SteveWin";
                host.Piece = new Vector2(730, 5);
                host.Explosion = new Vector2(10, 20);
                List<T2DSceneObject> level = null;
                for (int round = 0; round < 4; round++)
                {
                    // Each round starts once the guest reports its wait state with MultiIndex
                    // equal to the round number.
                    Versus.Until(() => host.State == "StartPlayingGameWaitState" && MultiGlobals.MultiIndex == round, 4, host.Pump);
                    host.Send = host.Playing;
                    if (level != null) foreach (T2DSceneObject o in level) o.MarkForDelete = true;   // the last level's unload
                    level = Level(round > 0);
                    // The host stops reporting loading, and the guest must then play and report
                    // exactly one piece, its own.
                    host.Loading = false;
                    Versus.Until(() => host.State == "PlayingGameState" && host.Pieces.Count == 1, 4, host.Pump);
                    if (round == 0)
                    {
                        // The icons show the host's 42 and 7, then the guest's 4 and 3.
                        Assert.Equal(new uint[] { 42, 7, 4, 3 }, icons.Select(i => i.CurrentFrame));
                        Assert.Equal("NetYPieceTemplate" + new Vector2(650, -60), host.Pieces[0]);
                        Assert.Contains("PelverenMissionStart", host.Taunts);
                        Assert.NotNull(TauntNetworking.Taunt.nameAndTauntToTaunt["SteveWin"].audio);
                        T2DSceneObject theirs = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                            .Find(o => !o.IsTemplate && o.Components.FindComponent<NetworkedPiece>() != null);
                        Assert.Equal(new Vector2(730, 5), theirs.Position);
                        // The host's explosion at (10,20) appears at (710,20), the same 700 shift
                        // along x as the pieces and camera.
                        Assert.Contains(TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>(), o => o.Position == new Vector2(710, 20));
                        Assert.Equal(new Vector2(800, -20), ((T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("theirCam")).Position);
                        // The host receives the guest's camera shifted 700 along x.
                        Assert.Equal(((T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("ourCam")).Position + new Vector2(700, 0), host.Camera);
                        Assert.Equal(2500, TheirStatComponent.Score.NumPoints);
                        // Packets now carry no piece, and the guest must unregister its mirror of
                        // the host's piece.
                        host.Piece = null;
                        Versus.Until(() => !theirs.IsRegistered, 4, host.Pump);
                    }
                    // Reporting loading again ends the round; the next one starts when MultiIndex
                    // moves on, within 30 s of wall time.
                    host.Loading = true;
                    Versus.Until(() => MultiGlobals.MultiIndex == round + 1, 10, host.Pump);
                }

                // MultiLevels is zero-based, so index 41 is level 42: one loss and no wins there.
                StoredStats.Level lost = LordatoGlobals.Stats.MultiLevels[41];
                Assert.Equal(new[] { 1, 0 }, new[] { lost.Losses, lost.Wins });
                Assert.True(lost.FastestTime > 0f);   // the time record moved from its start value
                // Indices 6, 3 and 2 are levels 7, 4 and 3, each with one win from the later
                // rounds.
                Assert.Equal(new[] { 1, 1, 1 }, new[] { 6, 3, 2 }.Select(i => LordatoGlobals.Stats.MultiLevels[i].Wins));
                Assert.Contains("BigExplosionTemplate", host.Fireballs);
                Assert.Contains(host.Taunts, t => t == "PelverenPanic" || t == "PelverenDisoriented");
                int wins = LordatoGlobals.Stats.MultiWins;
                Versus.Until(() => PanelSays("Please Wait."), 5, host.Pump);
                Versus.Until(() => host.State == "WaitingForEndOfGameState", 4, host.Pump);
                Assert.Equal(3000, host.Score);   // the last round's points and taunt reach the host too
                Assert.Contains(host.Taunts, t => t == "PelverenBigWin" || t == "PelverenWin");
                // The host's end packet: finished true, then four ints.
                host.Send = w => { w.Write("EndOfGameState"); w.Write(true); w.Write(2); w.Write(5); w.Write(0); w.Write(777); };
                Versus.Until(() => PanelSays("You Won!"), 5, host.Pump);
                // The panel shows the 5 and 777 from the host's end packet under the first
                // signed-in gamertag.
                Assert.True(PanelSays(tags[0] + "'s Multi-Player Stats.") && PanelSays("Wins: 5") && PanelSays("Average score: 777"));
                // The local win count went up by exactly one.
                Assert.Equal(wins + 1, LordatoGlobals.Stats.MultiWins);
                // The host must receive the guest's end state with its second stat equal to the
                // new win count.
                Versus.Until(() => host.State == "EndOfGameState" && host.Finished && host.Stats[1] == wins + 1, 4, host.Pump);

                NetworkSession ours = NetworkingGlobals.networkSession;
                // Back leaves the session at once: the session global is already null after this
                // one tap.
                Pad.Tap(Buttons.Back, 1);
                Assert.Null(NetworkingGlobals.networkSession);
                // After the worker ends, any packets that arrived before leaving are drained, so
                // the check below sees only new ones.
                Versus.JoinWorker();
                while (ours.LocalGamers[0].IsDataAvailable) ours.LocalGamers[0].ReceiveData(new PacketReader(), out NetworkGamer sender);
                // The host sends once more, and nothing may reach the departed guest.
                host.Pump();
                Assert.False(ours.LocalGamers[0].IsDataAvailable);   // this machine left the session: the host's packets no longer reach it
                Assert.True(MultiGlobals.sessionTerminated);
                Assert.Equal(@"data\levels\multiMenu.txscene", TalbeRix.Globals.Globals.currentScene);
            }
            finally { Versus.End(host == null ? null : host.Session); }
        }

        /// <summary>The opponent's score text shows a value given before registration over its object at once, and
        /// leaves the campaign view and the score slot when its object unregisters.</summary>
        [Fact]
        public void TheirScoreShowsOverItsObjectFromTheStartAndGoesWithIt()
        {
            TheGame.StartClean();
            List<GUIControl> before = CampaignView.Instance.GetChildren();
            // NumPoints is set before registration, so the text must show 700 from the first
            // moment.
            T2DSceneObject box = Box("TheirScore", 30, new TheirStatComponent { StatType = TheirStatComponent.TheirStatType.Score, NumPoints = 700 });
            // Registration must add exactly one new GUIText to the campaign view.
            GUIText text = Assert.Single(CampaignView.Instance.GetChildren().Except(before).OfType<GUIText>());
            Assert.Equal("700", text.Text);
            // The box at (0,30), size 20x20, has its top-left corner at (-10,20); the text sits at
            // that corner's screen point with the box's screen size.
            Assert.Equal(CampaignView.Instance.toScreenCoordinates(new Vector2(-10, 20)), text.Position);
            Assert.Equal(CampaignView.Instance.toScreenSize(box.Size), text.Size);

            // Unregistering removes the text and empties the static Score slot.
            TorqueObjectDatabase.Instance.Unregister(box);
            Assert.DoesNotContain(text, CampaignView.Instance.GetChildren());
            Assert.Null(TheirStatComponent.Score);
        }

        /// <summary>
        /// Each press waits 15 ticks, holds A for one tick and releases it for one, so a press
        /// costs 17 ticks.
        /// </summary>
        static void PressA(int times)
        {
            for (int i = 0; i < times; i++)
            {
                TheGame.Ticks(15);
                Pad.Tap(Buttons.A, 1);
            }
        }

        /// <summary>
        /// True when any scene object carries an InSceneTextElement whose text is exactly the given
        /// string.
        /// </summary>
        static bool PanelSays(string text)
        {
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .Exists(o => o.Components.FindComponent<InSceneTextElement>() != null && o.Components.FindComponent<InSceneTextElement>().Text == text);
        }
    }
}
