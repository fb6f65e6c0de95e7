/*
 * Checks the game's start as Main would run it: two splash screens, then the menu with the start
 * scene loaded, the sound groups registered and the category volumes taken from the stored stats.
 * TheGame.Instance builds and starts the game only once per process, so this collection is ordered
 * first by StartJobFirst.
 */
using System.Reflection;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.XNA;
using Lordato;
using Lordato.Globals;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Game.Tests
{
    public class StartJobTests
    {
        static float VolumeOf(string category)
        {
            AudioCategory c = TorqueEngineComponent.Instance.SFXDevice.GetCategory(category);
            // Reads the private _volume field of AudioCategory by reflection; it holds a float
            // array, and its first element is the volume compared.
            return ((float[])typeof(AudioCategory).GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c))[0];
        }

        [Fact]
        public void GameShowsTwoSplashesThenTheStartScreen()
        {
            StarterGame2D.Game game = TheGame.Instance;
            GUIControl first = GUICanvas.Instance.ContentControl;
            Assert.IsType<T2DSplash>(first);

            GUIControl second = null;
            // Ticks at most 1000 frames until the menu shows, remembering the first content
            // control that differs from the first splash.
            for (int frame = 0; frame < 1000 && GUICanvas.Instance.ContentControl != MenuView.Instance; frame++)
            {
                game.Tick();
                if (second == null && GUICanvas.Instance.ContentControl != first)
                    second = GUICanvas.Instance.ContentControl;
            }

            // If the content never changed before the menu, second is still null here and this
            // check fails.
            Assert.IsType<T2DSplash>(second);
            Assert.Same(MenuView.Instance, GUICanvas.Instance.ContentControl);
            Assert.Equal(@"data\levels\StartScreen.txscene", TalbeRix.Globals.Globals.currentScene);
            foreach (string group in new[] { "pelveren", "effects", "music", "campLev12", "themes", "endLevel", "wisp" })
                Assert.NotNull(SoundManager.Instance.GetSoundGroup(group));
            Assert.Equal(LordatoGlobals.Stats.MusicVolume, VolumeOf("Music"));
            Assert.Equal(LordatoGlobals.Stats.EffectsVolume, VolumeOf("Effects"));
            Assert.Equal(LordatoGlobals.Stats.DialogVolume, VolumeOf("AllOut"));
            Assert.Equal(LordatoGlobals.Stats.DialogVolume, VolumeOf("Default"));
            Assert.False(StarterGame2D.Game.gameOver);
        }
    }
}
