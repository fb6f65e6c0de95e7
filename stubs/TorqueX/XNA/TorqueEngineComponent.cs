// Stand-in for the Torque X engine: the engine component (time scale, the XACT audio device, the real-time schedule).
// Minimal in this pass: opening SFXDevice from data/sound/ is part 3's work (it stays null until then).
using System;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.XNA
{
    public partial class TorqueEngineComponent
    {
        static TorqueEngineComponent _instance;
        public static TorqueEngineComponent Instance
        {
            get { if (_instance == null) _instance = new TorqueEngineComponent(); return _instance; }
        }

        public TorqueEngineComponent()
        {
            _instance = this;
            GameTimeScale = 1f;
            RealTimeSchedule = new ScheduledEvents();
            ProcessList.EngineTick += dt => RealTimeSchedule.Advance(dt);
        }

        /// <summary>Multiplies the time that the game loop hands to the process list.</summary>
        public float GameTimeScale { get; set; }

        public AudioEngine SFXDevice { get; set; }

        public ScheduledEvents RealTimeSchedule { get; private set; }
    }
}
