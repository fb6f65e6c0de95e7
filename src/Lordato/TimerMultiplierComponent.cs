/*
 * A Torque component that draws a round clock as GUI text over its hidden owner scene object, or
 * in frame-rate mode a frames-per-second count. On registration it builds the text control in
 * CampaignView, resets the clock to maxRoundTime and asks the process list for tick callbacks.
 * Each ProcessTick counts _roundTime down while the process list is not paused and moves the text
 * to follow the owner's screen placement. The static Instance points at the most recently
 * registered component and is cleared on unregister only if it still refers to this one.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class TimerMultiplierComponent : TorqueComponent, ITickObject
    {
        public static TimerMultiplierComponent Instance;
        /// <summary>
        /// Yields null for an owner that is not a T2DSceneObject; _OnRegister refuses such owners,
        /// so ticks never see that case.
        /// </summary>
        public new T2DSceneObject SceneObject
        {
            get
            {
                return this.Owner as T2DSceneObject;
            }
        }
        
        private GUIText _scoreText = null;
        private bool frameRateMode = false;
        /// <summary>
        /// _roundTime holds the seconds remaining as a float; maxRoundTime is the whole-second
        /// value that resetClock restores.
        /// </summary>
        private float _roundTime = 60f;
        private int maxRoundTime = 60;
        private float _elapsedTime = 0;
        private int frames = 0;

        public float getTime()
        {
            return _roundTime;
        }

        // ITickObject
        public virtual void ProcessTick(Move move, float dt)
        {
            // These counters feed only the frame-rate branch below.
            _elapsedTime += dt;
            frames++;
            if (!frameRateMode)
            {
                // The countdown skips paused ticks, so the pause that PauseManager applies during
                // conversations and loading freezes the clock, while the text is still refreshed.
                if (!ProcessList.Instance.IsPaused)
                {
                    _roundTime -= dt;
                }
                _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                // Position minus half of Size turns the object's centre into its top-left corner,
                // which is where the GUI control is placed.
                _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
                _scoreText.Text = roundTimeToString();
                _elapsedTime += dt;
                frames++;
            }
            else
            {
                // Once more than one second has gathered, the frames counted over that span are
                // shown and both counters restart from zero.
                if (_elapsedTime > 1.0f)
                {
                    _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                    _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
                    _scoreText.Text = frames + "";
                    _elapsedTime = 0;
                    frames = 0;
                }
            }
        }

        /// <summary>
        /// Needs _scoreText to exist, so it can only run after _OnRegister has created the text.
        /// </summary>
        public void resetClock()
        {
            _roundTime = maxRoundTime;
            _scoreText.Text = roundTimeToString();
        }

        public virtual void InterpolateTick(float k) { }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected string roundTimeToString()
        {
            // Example: 75.8 truncates to 75, giving 15 seconds and 1 minute, so "1:15"; 65.2 gives
            // 5 seconds, padded to "05", so "1:05".
            int seconds = (int)_roundTime % 60;
            string strSeconds = (seconds).ToString();
            if (seconds < 10)
            {
                strSeconds = "0" + strSeconds;
            }
            return ((int)_roundTime / 60) + ":" + strSeconds;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // The owner type is checked before any setup, so a rejected owner leaves Instance and
            // the GUI untouched.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            Instance = this;
            // The owner is hidden and only supplies the rectangle that the text is fitted to.
            SceneObject.Visible = false;
            _scoreText = new GUIText();
            GUITextStyle timeStyle = new GUITextStyle();
            // The font file is chosen by getBestFont from the object's screen width and the sample
            // "0:00", and the result is appended to the font path.
            timeStyle.FontType = @"data\font\BankGothic" + Lordato.Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size).X, "0:00");
            timeStyle.TextColor[CustomColor.ColorBase] = Color.Black;
            timeStyle.SizeToText = false;
            timeStyle.Alignment = TextAlignment.JustifyRight;
            _scoreText.Style = timeStyle;
            _scoreText.Folder = CampaignView.Instance;
            // This starts the text at the object's centre; the first clock-mode tick moves it to
            // the top-left corner.
            _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position);
            _scoreText.Text = roundTimeToString();
            _scoreText.Visible = true;
            // resetClock writes to _scoreText, so it has to come after the text is built.
            resetClock();
            CampaignView.Instance.PushObjectToBack(_scoreText);
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected override void _OnUnregister()
        {
            // Moving the text into a new, empty folder takes it out of CampaignView.
            _scoreText.Folder = new TorqueFolder();
            if (Instance == this)
                Instance = null;
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
