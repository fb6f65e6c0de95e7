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
using Lordato.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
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
        public static GamePadState Pad;

        public static void Start()
        {
            TheGame.StartClean();
            MenuController.Instance.kill();
            InputManager.Instance.Clear();
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++) SignedInGamer.SignOut(p);
            Guide.ShowSignIn(1, false);
            Guide.ShowSignIn(1, false);
            LordatoGlobals.PlayerId = 0;
            LordatoGlobals.SignInNotValid = false;
            NetworkingGlobals.networkSession = null;
            NetworkingGlobals.availableSessions = null;
            TalbeRix.Globals.Globals.currentScene = "";
            Pad = new GamePadState();
            XGamePadDevice.StateSource = i => i == 0 ? Pad : new GamePadState();
        }

        public static void EndSessions(params NetworkSession[] sessions)
        {
            foreach (NetworkSession s in sessions) if (s != null) s.Dispose();
        }

        public static void End(params NetworkSession[] sessions)
        {
            NetworkingGlobals.networkSession = null;
            JoinWorker();
            EndSessions(sessions);
            XGamePadDevice.StateSource = null;
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++) SignedInGamer.SignOut(p);
            LordatoGlobals.SignInNotValid = false;
            ProcessList.Instance.IsPaused = false;
        }

        /// <summary>Waits (at most 10 s) for the match worker, once its session is gone.</summary>
        public static void JoinWorker()
        {
            Thread worker = typeof(NetworkGame).GetField("_workerThread", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(NetworkGame.Instance) as Thread;
            if (worker != null) Assert.True(worker.Join(10000), "the match worker did not end");
        }

        public static void Tick(int ticks = 1)
        {
            for (int i = 0; i < ticks; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
        }

        public static void Press(Buttons button)
        {
            Pad = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            Tick();
            Pad = new GamePadState();
            Tick();
        }

        /// <summary>Ticks (and runs the step, if any) until done; fails after the given seconds.</summary>
        public static void Until(Func<bool> done, float seconds, Action step = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                if (step != null) step();
                Tick();
                Thread.Sleep(5);
            }
        }

        /// <summary>A scene object as a scene file would hold it: an animated sprite with its components, registered.</summary>
        public static T2DAnimatedSprite Sprite(string name, params TorqueComponent[] components)
        {
            T2DAnimatedSprite sprite = new T2DAnimatedSprite { Name = name, Size = new Vector2(12, 12) };
            foreach (TorqueComponent c in components) sprite.Components.AddComponent(c);
            TorqueObjectDatabase.Instance.Register(sprite);
            return sprite;
        }

        /// <summary>The gamertags the lobby display shows (local, then the other machine's).</summary>
        public static string[] LobbyTags()
        {
            GUIControl lobby = GUICanvas.Instance.GetChildren().FindLast(c => c.Name == "LobbyDisplayGUI");
            return lobby.GetChildren().OfType<GUIText>().Skip(1).Select(t => t.Text).ToArray();
        }
    }

    public class VersusJobTests
    {
    }
}
