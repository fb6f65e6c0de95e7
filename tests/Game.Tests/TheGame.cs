using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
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
    }

    public class StartJobFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.EndsWith(".StartJobTests") ? 0 : 1);
        }
    }
}
