/*
 * Draws a number as yellow centered text over a 2D scene object on the campaign view, and hides
 * the object itself. Registration builds the GUIText, places it at the back of CampaignView, and
 * adds the tick callback. Each tick re-centers and resizes the text whenever the object has moved,
 * converting world coordinates to screen coordinates through CampaignView. The most recently
 * registered component is published as Instance. Unregistering moves the text into a fresh folder,
 * out of CampaignView.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;
using Lordato.Globals;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class ReqdScoreHighScoreTextComponent : TorqueComponent, ITickObject
    {
        #region CONSTRUCTORS

        public ReqdScoreHighScoreTextComponent() { }

        #endregion

        #region GENERAL METHODS

        public void ProcessTick(Move move, float dt)
        {
            // _lastPosition starts at zero, so an object placed at the origin is not updated by
            // this branch on the first tick and keeps the layout set in _OnRegister.
            if (_lastPosition != SceneObject.Position)
            {
                _scoreText.Text = _score.ToString();
                _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                // Subtracting half the size centers the text on the object. For example, a screen
                // position of (400, 300) with size (100, 20) puts the text's corner at (350, 290).
                _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position) - (_scoreText.Size / 2);

                _lastPosition = SceneObject.Position;
            }

            if (_lastLevel != LordatoGlobals.CurrentLevel)
            {
                // When the level changes to 12 or above during a campaign, the tick returns before
                // storing it. _lastLevel then keeps its old value, and this check runs again on
                // later ticks.
                if (LordatoGlobals.CurrentLevel >= 12 && CampaignGlobals.inCampaign)
                {
                    return;
                }
            }
            _lastLevel = LordatoGlobals.CurrentLevel;
        }

        /// <summary>
        /// Interpolate the ObjectState from last tick to current tick.  This is done so the
        /// scenegraph gets a nice smoothly changing signal for where this object is rendered.
        /// </summary>
        /// <param name="k">How much to interpolate (a value between 0 and 1).</param>
        public void InterpolateTick(float k)
        {
        }

        public enum ScoreType
        {
            RequiredScoreCamp,
            HighScoreCamp,
            RequiredScoreChallenge,
            HighScoreChallenge
        }
        #endregion

        #region HELPER METHODS

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Static and overwritten by each registration, so with several components only the
            // last one registered is reachable through Instance.
            Instance = this;

            // Only the GUIText is shown; the scene object just supplies position and size.
            SceneObject.Visible = false;

            _scoreText = new GUIText();
            GUITextStyle scoreTextStyle = new GUITextStyle();
            scoreTextStyle.FontType = "data\\font\\BankGothic24";
            _scoreText.Style = scoreTextStyle;
            _scoreText.Folder = CampaignView.Instance;
            scoreTextStyle.TextColor[CustomColor.ColorBase] = Color.Yellow;
            scoreTextStyle.SizeToText = false;
            _scoreText.VertSizing = VertSizing.Height;
            _scoreText.HorizSizing = HorizSizing.Width;
            scoreTextStyle.Alignment = TextAlignment.JustifyCenter;
            // Until a tick sees the position change, the text keeps this size, ten times the
            // object's, with its top-left corner at the object's screen point.
            _scoreText.Size = SceneObject.Size * 10f;
            _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position);
            _scoreText.Text = _score.ToString();
            _scoreText.Visible = true;
            CampaignView.Instance.PushObjectToBack(_scoreText);

            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }

        protected override void _OnUnregister()
        {
            // Moves the text into a new, empty TorqueFolder so it no longer sits in CampaignView.
            _scoreText.Folder = new TorqueFolder();

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

        #region PUBLIC ACCESSORS
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [TorqueXmlSchemaType()]
        public ScoreType ScoreTypeEnum
        {
            get { return _scoreType; }
            set { _scoreType = value; }
        }
        #endregion

        #region PUBLIC MEMBER VARIABLES

        public static ReqdScoreHighScoreTextComponent Instance;

        #endregion

        #region PRIVATE MEMBER VARIABLES

        private Vector2 _lastPosition = Vector2.Zero;

        private int _score;

        private GUIText _scoreText;

        private ScoreType _scoreType;

        private int _lastLevel;

        #endregion
    }
}
