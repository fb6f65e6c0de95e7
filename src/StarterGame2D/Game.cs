/*
 * Entry point and game class. Main builds the single Game, kept for Instance, and runs it; the
 * constructor adds gamer services and hooks the sign-in and sign-out events. BeginRun sets up the
 * pause manager, sound banks, guide manager and stored stats, then applies the saved volumes to
 * audio categories. It then starts a chain of splash screens in which each splash's fade
 * completion shows the next, ending in StartUtils.startStartScreen. The sign-out handler flags the
 * stored sign-in as invalid when the signed-out controller matches LordatoGlobals.PlayerId.
 */
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Lordato;
using Lordato.PauseGUI;
using Lordato.Game;
using Lordato.Storage;
using Lordato.Globals;
using Lordato.Utils;
using TalbeRix.Utils;
using GarageGames.Torque.Util;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using TalbeRix.Menu;
using Lordato.Menu;
using TalbeRix;
using GarageGames.Torque.Core;


namespace StarterGame2D
{
    public class Game : TorqueGame
    {
        private static Boolean _gameOver;
        static int sleepElapsed = 0;

        /// <summary>
        /// Assigned in Main before Run, so Instance is null until Main has started.
        /// </summary>
        private static Game _myGame;
        public Game()
        {

            // XNA gamer services, including SignedInGamer events and Guide, need this component in
            // the game's component collection.
            GamerServicesComponent component = new GamerServicesComponent( this );
            this.Components.Add( component );

            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>( SignedInGamer_SignedIn );
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>( SignedInGamer_SignedOut );

            // The Characters instance is not kept; only its construction matters here.
            Characters init = new Characters();
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            //gamer signed in
        }

        /// <summary>
        /// Controllers One to Four map to PlayerId 0 to 3. With PlayerId 2, a sign-out on
        /// controller Three sets SignInNotValid, and sign-outs on any other controller leave it
        /// alone. The flag is only ever set here, never cleared.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            switch (e.Gamer.PlayerIndex)
            {
                case PlayerIndex.One:
                    if (LordatoGlobals.PlayerId == 0)
                        LordatoGlobals.SignInNotValid = true;
                    break;
                case PlayerIndex.Two:
                    if (LordatoGlobals.PlayerId == 1)
                        LordatoGlobals.SignInNotValid = true;
                    break;
                case PlayerIndex.Three:
                    if (LordatoGlobals.PlayerId == 2)
                        LordatoGlobals.SignInNotValid = true;
                    break;
                case PlayerIndex.Four:
                    if (LordatoGlobals.PlayerId == 3)
                        LordatoGlobals.SignInNotValid = true;
                    break;
                default:
                    break;
            }
        }

        public static Game Instance
        {
            get { return _myGame; }
        }

        /// <summary>
        /// Run returns when the game loop ends. Setting gameOver afterwards calls Exit again if
        /// nothing had set it before.
        /// </summary>
        public static void Main()
        {
            _myGame = new Game();
            _myGame.Run();           
            gameOver = true;
        }

        public static bool gameOver
        {
            get { return _gameOver; }
            // Exit runs only when the value goes from false to true. Setting true again does
            // nothing more, and setting false re-arms it.
            set
            {
                if (!_gameOver)
                {
                    if (value)
                        Game.Instance.Exit();
                }

                _gameOver = value;
            }

        }    

        /// <summary>
        /// Order matters: Stats is created and given its first-time values before the volume lines
        /// read it, and the splash is shown last.
        /// </summary>
        protected override void BeginRun()
        {
            base.BeginRun();
            PauseManager.Instance.init();
            // Each call names a group and gives its wave bank (.xwb) and sound bank (.xsb) paths.
            SoundManager.Instance.RegisterSoundGroup("pelveren", "data\\sound\\pelveren.xwb", "data\\sound\\pelveren.xsb");
            SoundManager.Instance.RegisterSoundGroup("cass", "data\\sound\\cass.xwb", "data\\sound\\cass.xsb");
            SoundManager.Instance.RegisterSoundGroup("john", "data\\sound\\john.xwb", "data\\sound\\john.xsb");
            SoundManager.Instance.RegisterSoundGroup("steve", "data\\sound\\steve.xwb", "data\\sound\\steve.xsb");
            SoundManager.Instance.RegisterSoundGroup("zero", "data\\sound\\zero.xwb", "data\\sound\\zero.xsb");
            SoundManager.Instance.RegisterSoundGroup("scientist", "data\\sound\\scientist.xwb", "data\\sound\\scientist.xsb");
            SoundManager.Instance.RegisterSoundGroup("effects", "data\\sound\\effects.xwb", "data\\sound\\effects.xsb");
            SoundManager.Instance.RegisterSoundGroup("music", "data\\sound\\music.xwb", "data\\sound\\music.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev1", "data\\sound\\campLev1.xwb", "data\\sound\\campLev1.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev2", "data\\sound\\campLev2.xwb", "data\\sound\\campLev2.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev3", "data\\sound\\campLev3.xwb", "data\\sound\\campLev3.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev4", "data\\sound\\campLev4.xwb", "data\\sound\\campLev4.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev5", "data\\sound\\campLev5.xwb", "data\\sound\\campLev5.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev6", "data\\sound\\campLev6.xwb", "data\\sound\\campLev6.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev7", "data\\sound\\campLev7.xwb", "data\\sound\\campLev7.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev8", "data\\sound\\campLev8.xwb", "data\\sound\\campLev8.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev9", "data\\sound\\campLev9.xwb", "data\\sound\\campLev9.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev10", "data\\sound\\campLev10.xwb", "data\\sound\\campLev10.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev11", "data\\sound\\campLev11.xwb", "data\\sound\\campLev11.xsb");
            SoundManager.Instance.RegisterSoundGroup("campLev12", "data\\sound\\campLev12.xwb", "data\\sound\\campLev12.xsb");
            SoundManager.Instance.RegisterSoundGroup("themes", "data\\sound\\themes.xwb", "data\\sound\\themes.xsb");
            SoundManager.Instance.RegisterSoundGroup("endLevel", "data\\sound\\endLevel.xwb", "data\\sound\\endLevel.xsb");
            SoundManager.Instance.RegisterSoundGroup("wisp", "data\\sound\\wisp.xwb", "data\\sound\\wisp.xsb");
            GuideGameManager.Instance.init();
            LordatoGlobals.Stats = new StoredStats();
            StoredStats.firstTimeInit(LordatoGlobals.Stats);


            // Stored volumes go to four categories; both AllOut and Default take DialogVolume.
            AudioCategory musicCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
            musicCategory.SetVolume(LordatoGlobals.Stats.MusicVolume);
            AudioCategory sfxCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects");
            sfxCategory.SetVolume(LordatoGlobals.Stats.EffectsVolume);
            AudioCategory voCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("AllOut");
            voCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);
            AudioCategory defaultCategory = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default");
            defaultCategory.SetVolume(LordatoGlobals.Stats.DialogVolume);

            T2DSplash startSplash = new T2DSplash();
            GUISplashStyle splashStyle = new GUISplashStyle();
            // Displays that are not 16:9 get the 640 variant of the image.
            if (ResolutionUtils.is16x9())
                splashStyle.Bitmap = "data\\images\\credits\\JalreVan";
            else
                splashStyle.Bitmap = "data\\images\\credits\\JalreVan640";
            startSplash.Style = splashStyle;
            // When this splash finishes fading, secondSplash replaces it as the canvas content.
            startSplash.OnFadeFinished = new OnSplashFinished(secondSplash);
            GUICanvas.Instance.SetContentControl(startSplash);
        }

        /// <summary>
        /// Second link in the splash chain. Its own fade completion hands control to
        /// StartUtils.startStartScreen.
        /// </summary>
        protected static void secondSplash()
        {
            T2DSplash startScreen = new T2DSplash();
            GUISplashStyle startScreenStyle = new GUISplashStyle();
            
            
            if (ResolutionUtils.is16x9())
                startScreenStyle.Bitmap = "data\\images\\credits\\TorqueFarseerSplash";
            else
            {
                startScreenStyle.Bitmap = "data\\images\\credits\\TorqueFarseerSplash640";
            }

            startScreen.Style = startScreenStyle;
            startScreen.OnFadeFinished = new OnSplashFinished(StartUtils.startStartScreen);
            GUICanvas.Instance.SetContentControl(startScreen);
        }
    }
}
