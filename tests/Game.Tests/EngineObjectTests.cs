/*
 * Checks engine helpers by ticking ProcessList by hand: LevelLoader's delayed callback,
 * LifetimeComponent's countdown under pause, PauseManager's reaction to the campaign loading
 * events, and PieceNetworking reading piece packets on a second thread while the list ticks.
 * StartClean empties only the object database and the process list, so each test restores any
 * other global it sets.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using Lordato.Globals;
using Lordato.Managers.Pieces;
using Lordato.PauseGUI;
using Microsoft.Xna.Framework;
using StarterGame2D;
using TalbeRix;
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
            // The callback runs on the fourth tick with "level7", and by then the loading screen's
            // GUI is off the canvas; five more ticks show it does not run again.
            LevelLoader.Instance.loadLevel(p => calls.Add(p), "level7");

            for (int i = 0; i < 3; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Empty(calls);
            ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Equal(new[] { "level7" }, calls);
            Assert.DoesNotContain(LoadingScreen.Instance.GUI, GUICanvas.Instance.GetChildren());
            for (int i = 0; i < 5; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Single(calls);

            // A delegate that queues the next load: that load keeps its own argument.
            LevelLoader.Instance.loadLevel(p => { calls.Add(p); LevelLoader.Instance.loadLevel(n => calls.Add("level" + n), 3); }, "level8");
            for (int i = 0; i < 8; i++) ProcessList.Instance.Tick(ProcessList.TickSeconds);
            Assert.Equal(new[] { "level7", "level8", "level3" }, calls);
        }

        [Fact]
        public void LifetimeComponentDeletesItsOwnerWhenTimeIsUpAndWaitsWhilePaused()
        {
            StartClean();
            T2DSceneObject spark = new T2DSceneObject();
            spark.Components.AddComponent(new LifetimeComponent { LifeTime = 0.1f });
            Assert.True(TorqueObjectDatabase.Instance.Register(spark));
            // The name is set after registration, and FindObject still finds the object by it.
            spark.Name = "Spark";

            ProcessList.Instance.IsPaused = true;
            for (int i = 0; i < 30; i++) ProcessList.Instance.Tick(0.02f);
            Assert.Same(spark, TorqueObjectDatabase.Instance.FindObject("Spark"));

            ProcessList.Instance.IsPaused = false;
            // Five ticks of 0.02 s make 0.1 s, the LifeTime, and the spark is still registered;
            // the sixth tick removes it, while the 30 paused ticks before counted for nothing.
            for (int i = 0; i < 5; i++) ProcessList.Instance.Tick(0.02f);
            Assert.True(spark.IsRegistered);
            ProcessList.Instance.Tick(0.02f);
            Assert.False(spark.IsRegistered);
            Assert.Null(TorqueObjectDatabase.Instance.FindObject("Spark"));
        }

        [Fact]
        public void PauseManagerPausesTheListFromLoadingToLoadedCampaign()
        {
            StartClean();
            CampaignGlobals.inCampaign = true;
            PauseManager.Instance.init();
            T2DSceneObject spark = new T2DSceneObject();
            spark.Components.AddComponent(new LifetimeComponent { LifeTime = 0.1f });
            T2DSceneObject logo = new T2DSceneObject();
            logo.Components.AddComponent(new BecomeVisibleComponent { BecomeVisibleAt = 0.1f });
            TorqueObjectDatabase.Instance.Register(spark);
            TorqueObjectDatabase.Instance.Register(logo);

            EventRouter.Instance.update("LoadingGameCampaign");
            Assert.True(ProcessList.Instance.IsPaused);
            // Ten ticks of 0.02 s are 0.2 s, twice the spark's LifeTime, yet while the list is
            // paused the spark stays.
            for (int i = 0; i < 10; i++) ProcessList.Instance.Tick(0.02f);
            Assert.True(spark.IsRegistered);
            Assert.True(logo.Visible);

            EventRouter.Instance.update("LoadedGameCampaign");
            Assert.False(ProcessList.Instance.IsPaused);
            for (int i = 0; i < 10; i++) ProcessList.Instance.Tick(0.02f);
            Assert.False(spark.IsRegistered);
            // Reset by hand, as StartClean leaves this flag alone.
            CampaignGlobals.inCampaign = false;
        }

        static void ReadTheirPieces(int count)
        {
            // The reader's base stream is reused as a MemoryStream: truncated, filled with a count
            // and that many records, then rewound so read starts at the count.
            MemoryStream packet = (MemoryStream)NetworkingGlobals.packetReader.BaseStream;
            packet.SetLength(0);
            BinaryWriter w = new BinaryWriter(packet);
            w.Write(count);
            for (int i = 0; i < count; i++)
            {
                w.Write("piece" + i); w.Write("NetYPieceTemplate");
                // Record i places its piece at X 10·i; the last three values come back in the
                // asserts as Size (8, 8) and CurrentFrame 2.
                w.Write(10f * i); w.Write(0f); w.Write(45f); w.Write(8f); w.Write(8f); w.Write(2u);
            }
            packet.Position = 0;
            PieceNetworking.Instance.read();
        }

        [Fact]
        public void VersusWorkerThreadClonesAndDeletesPiecesWhileTheListTicks()
        {
            StartClean();
            T2DAnimatedSprite template = new T2DAnimatedSprite { Name = "NetYPieceTemplate", IsTemplate = true };
            template.Components.AddComponent(new NetworkedPiece());
            TorqueObjectDatabase.Instance.Register(template);

            // The 300 rounds alternate 20 and 2 pieces; round 299 is odd, so the last packet holds
            // 2.
            Thread worker = new Thread(() => { for (int round = 0; round < 300; round++) ReadTheirPieces(round % 2 == 0 ? 20 : 2); });
            worker.Start();
            while (worker.IsAlive) ProcessList.Instance.Tick(0.02f);
            // One tick after the worker has finished, so the list has ticked at least once after
            // the last read before the pieces are counted.
            ProcessList.Instance.Tick(0.02f);

            List<T2DSceneObject> pieces = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>()
                .FindAll(o => !o.IsTemplate && o.Components.FindComponent<NetworkedPiece>() != null);
            Assert.Equal(2, pieces.Count);
            Assert.All(pieces, p => Assert.Equal(2u, (p as T2DAnimatedSprite).CurrentFrame));
            Assert.Equal(new Vector2(8, 8), pieces[0].Size);
        }
    }
}
