// Stand-in for the Torque X engine: the game base class. It makes the graphics device (a 1280x720 back buffer),
// holds the engine and the scene loaders; each Update updates the audio engine and runs the process list by fixed
// ticks with the frame's time scaled by GameTimeScale (the process list also polls the gamepads and ticks the GUI);
// Draw only clears. The engine's scene files are not written: loading one loads no objects (or what a test gives, SceneContent.cs).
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
        /// <summary>The game that was made last; its graphics device makes the placeholder fonts and sizes the canvas.</summary>
        internal static TorqueGame Current;

        public TorqueGame()
        {
            Current = this;
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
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
            Engine.UpdateAudio();
            ProcessList.Instance.AdvanceTime((float)gameTime.ElapsedGameTime.TotalSeconds * Engine.GameTimeScale);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }

    /// <summary>Loads and unloads scene files. The engine's scene files are not written, so a scene loads no objects
    /// (a missing file is no error); the loader keeps the names of the loaded scenes.</summary>
    public partial class SceneLoader
    {
        readonly List<string> _loaded = new List<string>();

        public IList<string> LoadedScenes { get { lock (_loaded) return _loaded.ToArray(); } }

        public void Load(string path)
        {
            lock (_loaded) { if (path == null || _loaded.Contains(path)) return; _loaded.Add(path); }
            _LoadContent(path);
        }
        public void Unload(string path) { lock (_loaded) _loaded.Remove(path); _UnloadContent(path); }
        public void UnloadAllScenes() { lock (_loaded) _loaded.Clear(); _UnloadContent(null); }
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

        internal SceneLoader TorqueGameSceneLoader;

        public void LoadScene(string path, List<Assembly> assemblies, AsyncCallback callback, object state)
        {
            Result result = new Result { AsyncState = state };
            Action<float> once = null;
            once = dt =>
            {
                ProcessList.EngineTick -= once;
                TorqueGameSceneLoader.Load(path);
                result.IsCompleted = true;
                if (callback != null) callback(result);
            };
            ProcessList.EngineTick += once;
        }
    }
}
