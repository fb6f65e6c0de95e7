// Stand-in for the Torque X engine: the game base class (graphics device, engine, scene loaders; each Update runs
// the process list by fixed ticks scaled by GameTimeScale; Draw only clears).
// Minimal in this pass: the fuller loop (input polling, audio update) is part 3's work.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.XNA
{
    public partial class TorqueGame : Game
    {
        protected GraphicsDeviceManager _graphicsManager;

        public TorqueGame()
        {
            _graphicsManager = new GraphicsDeviceManager(this);
            Engine = TorqueEngineComponent.Instance;
            SceneLoader = new SceneLoader();
            AsyncSceneLoader = new AsyncSceneLoader { TorqueGameSceneLoader = SceneLoader };
        }

        public TorqueEngineComponent Engine { get; private set; }
        public SceneLoader SceneLoader { get; private set; }
        public AsyncSceneLoader AsyncSceneLoader { get; private set; }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            ProcessList.Instance.AdvanceTime((float)gameTime.ElapsedGameTime.TotalSeconds * Engine.GameTimeScale);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }

    /// <summary>Loads and unloads scene files. The engine's scene files are not written, so a missing file loads no
    /// objects and is no error.</summary>
    public partial class SceneLoader
    {
        readonly List<string> _loaded = new List<string>();

        public IList<string> LoadedScenes { get { return _loaded.AsReadOnly(); } }

        public bool Load(string path) { if (path != null && !_loaded.Contains(path)) _loaded.Add(path); return true; }
        public void Unload(string path) { _loaded.Remove(path); }
        public void UnloadAllScenes() { _loaded.Clear(); }
    }

    /// <summary>Loads a scene and calls back on a later tick, never inside LoadScene.</summary>
    public partial class AsyncSceneLoader
    {
        class Result : IAsyncResult
        {
            public object AsyncState { get; set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; set; }
        }

        public void LoadScene(string path, List<Assembly> assemblies, AsyncCallback callback, object state)
        {
            Result result = new Result { AsyncState = state };
            Action<float> once = null;
            once = dt =>
            {
                ProcessList.EngineTick -= once;
                if (TorqueGameSceneLoader != null) TorqueGameSceneLoader.Load(path);
                result.IsCompleted = true;
                if (callback != null) callback(result);
            };
            ProcessList.EngineTick += once;
        }

        internal SceneLoader TorqueGameSceneLoader;
    }
}
