using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using TalbeRix.PauseGUI;
using TalbeRix.Utils;
using Xunit;

namespace Game.Tests
{
    public class EngineObjectTests
    {
        static void StartClean()
        {
            TorqueObjectDatabase.Instance.Clear();
            ProcessList.Instance.Clear();
        }

        [Fact]
        public void LevelLoaderFiresItsDelegateOnTheFourthTickWithTheArgumentOnce()
        {
            StartClean();
            LoadingScreen.Instance.init();
            List<string> calls = new List<string>();
            LevelLoader.Instance.loadLevel(p => calls.Add(p), "level7");

            for (int i = 0; i < 3; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Empty(calls);
            ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Equal(new[] { "level7" }, calls);
            Assert.DoesNotContain(LoadingScreen.Instance.GUI, GUICanvas.Instance.GetChildren());
            for (int i = 0; i < 5; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Single(calls);
        }

        [Fact]
        public void LifetimeComponentDeletesItsOwnerWhenTimeIsUpAndWaitsWhilePaused()
        {
            StartClean();
            T2DSceneObject spark = new T2DSceneObject();
            spark.Components.AddComponent(new LifetimeComponent { LifeTime = 0.1f });
            Assert.True(TorqueObjectDatabase.Instance.Register(spark));
            spark.Name = "Spark";

            ProcessList.Instance.IsPaused = true;
            for (int i = 0; i < 30; i++) ProcessList.Instance.Tick(0.02f);
            Assert.Same(spark, TorqueObjectDatabase.Instance.FindObject("Spark"));

            ProcessList.Instance.IsPaused = false;
            for (int i = 0; i < 5; i++) ProcessList.Instance.Tick(0.02f);
            Assert.True(spark.IsRegistered);
            ProcessList.Instance.Tick(0.02f);
            Assert.False(spark.IsRegistered);
            Assert.Null(TorqueObjectDatabase.Instance.FindObject("Spark"));
        }
    }
}
