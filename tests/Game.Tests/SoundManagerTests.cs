using System.Threading;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Game.Tests
{
    public class SoundManagerTests
    {
        [Fact]
        public void GuidePausesThePlayingCueAndResumesIt()
        {
            // As StarterGame2D/Game.cs registers the groups, on the engine's SFXDevice (data/sound/sound.xgs).
            SoundManager.Instance.RegisterSoundGroup("effects", "data\\sound\\effects.xwb", "data\\sound\\effects.xsb");
            Cue cue = SoundManager.Instance.PlaySound("effects", "Select");
            Assert.True(cue.IsPlaying);
            Assert.False(cue.IsPaused);

            SoundManager.Instance.GuidePauseAllCues();
            Thread.Sleep(300); // longer than the placeholder wave: a paused cue does not run out
            Assert.True(cue.IsPaused);
            Assert.False(cue.IsStopped);

            SoundManager.Instance.GuideResumeAllCues();
            Assert.True(cue.IsPlaying);
            Assert.False(cue.IsPaused);
        }
    }
}
