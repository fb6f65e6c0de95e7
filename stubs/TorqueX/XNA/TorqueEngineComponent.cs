// Stand-in for the Torque X engine: the engine component (time scale, the XACT audio device, the real-time schedule).
using System;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.XNA
{
    public partial class TorqueEngineComponent
    {
        /// <summary>The XACT global settings file (placeholder art in data/sound/) that SFXDevice opens.</summary>
        public const string SFXSettingsFile = @"data\sound\sound.xgs";

        static TorqueEngineComponent _instance;
        public static TorqueEngineComponent Instance
        {
            get { if (_instance == null) _instance = new TorqueEngineComponent(); return _instance; }
        }

        readonly object _sync = new object();
        AudioEngine _sfx;

        TorqueEngineComponent()
        {
            GameTimeScale = 1f;
            RealTimeSchedule = new ScheduledEvents();
            ProcessList.EngineTick += dt => RealTimeSchedule.Advance(dt);
        }

        /// <summary>Multiplies the time that the game loop hands to the process list.</summary>
        public float GameTimeScale { get; set; }

        /// <summary>The XACT audio engine, opened from SFXSettingsFile when first asked for.</summary>
        public AudioEngine SFXDevice
        {
            get
            {
                lock (_sync)
                    return _sfx ?? (_sfx = new AudioEngine(SFXSettingsFile.Replace('\\', System.IO.Path.DirectorySeparatorChar)));
            }
        }

        /// <summary>Updates the audio engine, once it is open (the game loop calls it each frame).</summary>
        internal void UpdateAudio()
        {
            AudioEngine sfx;
            lock (_sync) sfx = _sfx;
            if (sfx != null) sfx.Update();
        }

        public ScheduledEvents RealTimeSchedule { get; private set; }
    }
}
