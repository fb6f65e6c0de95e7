using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using Lordato.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalbeRix.Menu;
using Xunit;
using Xunit.Abstractions;

// The start test sees the game as Main starts it, so its collection runs first.
[assembly: TestCollectionOrderer("Game.Tests.StartJobFirst", "Game.Tests")]

namespace Game.Tests
{
    /// <summary>
    /// The test process's one StarterGame2D.Game, made as Main makes it (the constructor, then
    /// Initialize and BeginRun through one frame), and a clean engine for each test.
    /// </summary>
    static class TheGame
    {
        static StarterGame2D.Game _game;

        public static StarterGame2D.Game Instance
        {
            get
            {
                if (_game == null)
                {
                    _game = new StarterGame2D.Game();
                    typeof(StarterGame2D.Game).GetField("_myGame", BindingFlags.NonPublic | BindingFlags.Static)
                        .SetValue(null, _game);
                    _game.RunOneFrame();
                }
                return _game;
            }
        }

        public static void StartClean()
        {
            Instance.ToString();
            TorqueObjectDatabase.Instance.Clear();
            ProcessList.Instance.Clear();
        }

        /// <summary>A clean engine with player 0 on pad 0: no menu controller, no input bindings, no players.</summary>
        public static void StartWithPad()
        {
            StartClean();
            MenuController.Instance.kill();
            InputManager.Instance.Clear();
            PlayerManager.Instance.Clear();
            LordatoGlobals.PlayerId = 0;
            Pad.State = new GamePadState();
            XGamePadDevice.StateSource = i => i == 0 ? Pad.State : new GamePadState();
        }

        public static void EndWithPad()
        {
            XGamePadDevice.StateSource = null;
            LordatoGlobals.PlayerId = -1;
        }

        /// <summary>Unregisters every object the last test left (its listeners and threads go with it).</summary>
        public static void UnregisterAll()
        {
            foreach (TorqueObject o in TorqueObjectDatabase.Instance.FindObjects<TorqueObject>())
                try { TorqueObjectDatabase.Instance.Unregister(o); } catch (Exception) { }
        }

        public static void Ticks(int n = 1)
        {
            for (int i = 0; i < n; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
        }
    }

    /// <summary>Pad 0 as the stand-in's gamepad bindings read it (after TheGame.StartWithPad).</summary>
    static class Pad
    {
        public static GamePadState State;

        public static void Hold(Buttons button) { State = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button); }

        public static void Release() { State = new GamePadState(); }

        /// <summary>The button down for one tick, then released for the given ticks.</summary>
        public static void Tap(Buttons button, int after)
        {
            Hold(button);
            TheGame.Ticks();
            Release();
            TheGame.Ticks(after);
        }

        /// <summary>The left stick pushed for some ticks, then released for the given ticks.</summary>
        public static void Stick(Vector2 left, int ticks, int after)
        {
            State = new GamePadState(left, Vector2.Zero, 0, 0, new Buttons[0]);
            TheGame.Ticks(ticks);
            Release();
            TheGame.Ticks(after);
        }
    }

    public class StartJobFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.EndsWith(".StartJobTests") ? 0 : 1);
        }
    }
}
