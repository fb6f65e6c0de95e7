/*
 * The game's XACT sound groups: each group is a wave bank and a sound bank opened on the engine's
 * SFXDevice. PlaySound plays a cue of a group and keeps it, so that the Guide can pause every cue
 * that is playing and resume them when it closes. The music thread plays cues too, so every member
 * locks.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.XNA;

namespace GarageGames.Torque.GameUtil
{
    public class SoundGroup
    {
        private readonly WaveBank _waveBank;
        private readonly SoundBank _soundBank;

        internal SoundGroup(AudioEngine engine, string waveBankPath, string soundBankPath)
        {
            _waveBank = new WaveBank(engine, waveBankPath);
            _soundBank = new SoundBank(engine, soundBankPath);
        }

        internal Cue PlayCue(string cue)
        {
            Cue playing = _soundBank.GetCue(cue);
            playing.Play();
            return playing;
        }
    }

    public class SoundManager
    {
        private static readonly SoundManager _instance = new SoundManager();
        private readonly object _lock = new object();
        private readonly Dictionary<string, SoundGroup> _groups = new Dictionary<string, SoundGroup>();
        private readonly List<Cue> _cues = new List<Cue>();
        private readonly List<Cue> _guidePaused = new List<Cue>();

        public static SoundManager Instance
        {
            get { return _instance; }
        }

        public void RegisterSoundGroup(string name, string waveBankPath, string soundBankPath)
        {
            lock (_lock)
                _groups[name] = new SoundGroup(TorqueEngineComponent.Instance.SFXDevice,
                    waveBankPath.Replace('\\', Path.DirectorySeparatorChar), soundBankPath.Replace('\\', Path.DirectorySeparatorChar));
        }

        public SoundGroup GetSoundGroup(string name)
        {
            SoundGroup group;
            lock (_lock)
                _groups.TryGetValue(name, out group);
            return group;
        }

        public Cue PlaySound(string group, string cue)
        {
            lock (_lock)
            {
                Cue playing = _groups[group].PlayCue(cue);
                _cues.RemoveAll(c => c.IsStopped || c.IsDisposed);
                _cues.Add(playing);
                return playing;
            }
        }

        /// <summary>Pauses every cue that is playing, for as long as the Guide is shown.</summary>
        public void GuidePauseAllCues()
        {
            lock (_lock)
            {
                foreach (Cue cue in _cues)
                {
                    if (cue.IsPlaying && !cue.IsPaused && !cue.IsDisposed)
                    {
                        cue.Pause();
                        _guidePaused.Add(cue);
                    }
                }
            }
        }

        /// <summary>Resumes the cues that GuidePauseAllCues paused.</summary>
        public void GuideResumeAllCues()
        {
            lock (_lock)
            {
                foreach (Cue cue in _guidePaused)
                    if (!cue.IsDisposed)
                        cue.Resume();
                _guidePaused.Clear();
            }
        }
    }
}
