using GarageGames.Torque.GameUtil;
using System.Threading;

namespace Lordato.Music
{
    /*
     * This classes only purpose is to play any music that we want to.
     * To set the music just say MusicManager.Instance.PlayMusic(shouldMusicBePlaying);
     * We don't care when the music is being called by, we only need to know when we need to play it.
     * If we recieve a true, then we know that we should be playing, and if a false , we don't play it.
     * In either case, we let nothing interrupt the cue, aside from a previous false statement
     * Also note how we manage all the threading ourselves within the class.
     */
    public class MusicManager
    {
        #region Singleton
        private static MusicManager _instance = null;
        public static MusicManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MusicManager();
                }
                return _instance;
            }
        }
        #endregion

        // Different Music
        public const string MainMusic = "MainMusic";
        public const string Ambient = "ambient1";
        public const string SecondMusic = "SecondMusic";
        public string MusicChoice
        {
            set { _musicPlayer.musicChoice = value; }
        }

        private MusicPlayer _musicPlayer;
        private Thread _musicThread;

        #region Construction and Kill

        public MusicManager()
        {
            //Init the class and setup the thread
            _musicPlayer = new MusicPlayer();
            _musicThread = new Thread(_musicPlayer.PlayMusic);
            _musicThread.Start();
        }
        #endregion

        public void PlayMusic(bool shouldBePlaying)
        {
            //And adjust the variable
            _musicPlayer.ShouldBePlayingMusic = shouldBePlaying;
        }

        //Sets if we are playing dialog
        public bool PlayingDialog
        {
            set { _musicPlayer.playingDialog = value; }
        }

        public void playTheme(string character, int themeNumber)
        {
            _musicPlayer.playTheme(character + "Theme" + themeNumber.ToString());
        }
        public void playWisp(string wisp)
        {
            _musicPlayer.playWisp(wisp);
        }
        /*
         * This is the internal music player
         * The reason the code is normally restructured like this
         * is so that when the main class kills the thread, we never
         * have to worry about cleaning the cue up and destroying it
         * properly. Also allows for a much more elegant code control.
         * 
         */
        #region MusicManager
        private class MusicPlayer
        {
            //This is set from the outside, it tells us if we should
            //be playing music or not
            public string musicChoice = MainMusic;
            public bool playingDialog;
            public Microsoft.Xna.Framework.Audio.Cue CurrentPlaying;
            //This is set to null if it is stopped, and not null if it
            //is completed and we are just waiting to delete it.
            public Microsoft.Xna.Framework.Audio.Cue CurrentTheme;
            public bool ShouldBePlayingMusic;

            #region InternalMusicManager

            //This function actually handles the playing of
            //the music. We leave this uninterupted, our waiting
            //is done on the thread, and we don't want to stop playing
            //on a handful of milliseconds. Not that we could trap that well.
            public void PlayMusic()
            {
                // While we're not done ready loading, sleep
                //The slowdown on startup is done exactly here
                //The reason I compare to null instead of "try" and "catch"
                //is because the try catch is very, very expensive, and impacts
                //our performance
                while (!StarterGame2D.Game.gameOver)
                {
                    if (!ShouldBePlayingMusic)
                    {
                        if (CurrentPlaying != null && CurrentPlaying != CurrentTheme)
                        {
                            CurrentPlaying.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
                            CurrentPlaying = null;
                            CurrentTheme = null;
                        }
                        Thread.Sleep(250);
                    }
                    else
                    {
                        if (
                            CurrentPlaying == null ||
                            CurrentPlaying.IsStopped ||
                            CurrentPlaying.IsDisposed ||
                            !CurrentPlaying.IsPlaying
                           )
                        {
                            if (CurrentPlaying != null && CurrentPlaying == CurrentTheme)
                            {
                                CurrentTheme = null;
                                CurrentPlaying = null;
                            }
                            else
                            {
                                CurrentPlaying = SoundManager.Instance.PlaySound("music", musicChoice);
                            }

                            
                            Thread.Sleep(250);
                        }
                        else
                        {
                            /*This is where we should actually be sleeping,
                             * in the else, we are sleeping on the sound playing for sure
                            */
                            Thread.Sleep(250);
                        }
                    }
                }
            }
            public void playWisp(string wisp)
            {
                CurrentPlaying = SoundManager.Instance.PlaySound("wisp", wisp);
                CurrentTheme = CurrentPlaying;
            }
            public void playTheme(string theme)
            {
                CurrentPlaying = SoundManager.Instance.PlaySound("themes", theme);
                CurrentTheme = CurrentPlaying;
            }
            #endregion
        }

        #endregion
    }
}
