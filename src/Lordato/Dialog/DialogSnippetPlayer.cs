/*
 * Lowers the game's "Music" sound category while a dialog or wisp cue plays, and restores it
 * afterwards. A lazily created singleton starts a polling thread in its constructor. The play
 * methods give that thread a cue and a divisor, and they apply the lowered volume at once. The
 * thread then re-applies either the divided volume or the full volume every 250 ms. The cue and
 * divisor fields are shared between callers and the polling thread.
 */
using System.Threading;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Lordato.Globals;

namespace Lordato.Dialog
{
    public class DialogSnippetPlayer
    {
        #region Fields

        /// <summary>
        /// Created on the first read of Instance, which also starts the polling thread through the
        /// constructor.
        /// </summary>
        static DialogSnippetPlayer _instance;
        private DialogChecker _checker;

        #endregion

        #region Constructors

        public DialogSnippetPlayer()
        {
            _checker = new DialogChecker();
            // The thread runs checkDialog until the game's gameOver flag is set. Each constructed
            // player starts its own thread.
            Thread checker = new Thread(new ThreadStart(_checker.checkDialog));
            checker.Start();
        }

        #endregion

        #region Properties

        public static DialogSnippetPlayer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DialogSnippetPlayer();
                }

                return _instance;
            }
        }

        #endregion

        #region Public Methods

        public void playingSoundCue(Cue _cue)
        {
            // Divisor 2 halves the music: a stored volume of 0.8 becomes 0.4 right away, and the
            // checker keeps re-applying that level while the cue plays.
            _checker.MusicDivisor = 2f;
            _checker.CurrentCue = _cue;
            TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(LordatoGlobals.Stats.MusicVolume / 2f);
        }

        public void playingWispCue(Cue _cue)
        {
            // Wisp cues lower the music further: a stored volume of 0.8 / 2.5 gives 0.32.
            _checker.MusicDivisor = 2.5f;
            _checker.CurrentCue = _cue;
            TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(LordatoGlobals.Stats.MusicVolume / 2.5f);
        }

        #endregion

        #region Nested Classes

        private class DialogChecker
        {
            #region Fields

            private Cue _currentCue;
            /// <summary>
            /// The polling loop reads this on every pass. The outer player sets it before the cue,
            /// so the next pass uses the matching divisor.
            /// </summary>
            public float MusicDivisor = 2f;

            #endregion

            #region Public Methods

            public void checkDialog()
            {
                // Loop until the game is closed
                do
                {
                    // Checks to see if there is a dialog snippet playing
                    if (_currentCue != null)
                    {
                        // If there is a cue it lowers the music volume
                        if (_currentCue != null && _currentCue.IsPlaying && !_currentCue.IsDisposed && !_currentCue.IsStopped)
                        {
                            // The volume is recomputed from the current setting on each pass, so a
                            // settings change during dialog still takes effect, divided.
                            var cat = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
                            cat.SetVolume(LordatoGlobals.Stats.MusicVolume / MusicDivisor);
                        }
                        else// Restores music volume once it is done playing
                            TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(LordatoGlobals.Stats.MusicVolume);
                    }
                    // The cue field stays set after the cue stops, so full volume is re-applied
                    // every 250 ms until a new cue replaces it. The gameOver flag is checked only
                    // after this sleep.
                    Thread.Sleep(250);
                } while (!StarterGame2D.Game.gameOver);
            }

            #endregion

            #region Properties

            /// <summary>
            /// Sets the current cue.
            /// </summary>
            public Cue CurrentCue
            {
                // Write-only. While no cue has been set, the loop leaves the music volume
                // untouched.
                set { _currentCue = value; }
            }

            #endregion
        }

        #endregion
    }
}
