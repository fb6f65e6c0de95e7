/*
 * Shows a short-lived floating score label for a hidden scene object. Registration hides the
 * owner, sizes it, builds a centered white GUIText in CampaignView at the owner's screen position
 * and starts ticking. Each tick lifts the label a little until a two-second countdown ends and the
 * owner is marked for delete. Setting Score after registration rewrites the text and snaps the
 * label back onto the owner.
 */
using System;
using System.Collections.Generic;
using TalbeRix;
using TalbeRix.Globals;
using Lordato.Utils;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Lordato
{
    [TorqueXmlSchemaType]
    public class ScoreBooster : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        /// <summary>
        /// Seconds left before the owner is deleted. With dt of 1/60 it drops below zero after
        /// about 120 ticks, by which point the label has risen about 30 units.
        /// </summary>
        private float elapsed = 2.0f;
        private int _score;
        private GUIText _scoreText;

        public int Score
        {
            get {return _score;}
            set { _score = value;
            // Before _OnRegister creates the label, only the value is kept; registration then
            // displays it.
            if (_scoreText == null)
                return;
            _scoreText.Text = _score.ToString();
            CampaignView.Instance.PushObjectToBack(_scoreText);
            // With no network session LevelView maps the position; otherwise OurNetworkView does.
            if (NetworkingGlobals.networkSession == null)
                _scoreText.Position = LevelView.Instance.toScreenCoordinates(SceneObject.Position);
            else
                _scoreText.Position = OurNetworkView.Instance.toScreenCoordinates(SceneObject.Position);
            }
        }

        public virtual void ProcessTick(Move move, float dt)
        {
            // Moves a fixed 0.25 per tick regardless of dt.
            _scoreText.Position = new Vector2(_scoreText.Position.X, _scoreText.Position.Y - 0.25f);

            elapsed -= dt;
            if (elapsed < 0.0f)
                SceneObject.MarkForDelete = true;
        }


        public virtual void InterpolateTick(float k)
        {
        }


        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister( TorqueObject owner )
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            SceneObject.Visible = false;
            SceneObject.Size = new Vector2(75, 20);
            // Scales both axes here, so 75 by 20 becomes about 99.75 by 26.6.
            if (!ResolutionUtils.is16x9())
                SceneObject.Size *= 1.33f;

            _scoreText = new GUIText();
            GUITextStyle _scoreStyle = new GUITextStyle();
            // The nine-character sample is the widest score the chosen size must fit inside the
            // label's screen size. The returned number completes the font asset name.
            _scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(LevelView.Instance.toScreenSize(SceneObject.Size), "100000000");
            _scoreStyle.TextColor[CustomColor.ColorBase] = Color.White;
            _scoreStyle.SizeToText = false;
            _scoreStyle.Alignment = TextAlignment.JustifyCenter;
            _scoreText.Size = LevelView.Instance.toScreenSize(SceneObject.Size);
            _scoreText.Style = _scoreStyle;
            _scoreText.Text = _score.ToString();
            _scoreText.Visible = true;
            _scoreText.Folder = CampaignView.Instance;
            if (NetworkingGlobals.networkSession == null)
                _scoreText.Position = LevelView.Instance.toScreenCoordinates(SceneObject.Position);
            else
                _scoreText.Position = OurNetworkView.Instance.toScreenCoordinates(SceneObject.Position);
            CampaignView.Instance.PushObjectToBack(_scoreText);

            // Registered only after _scoreText exists, because ProcessTick dereferences it.
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }


        protected override void _OnUnregister()
        {
            // Giving the label a new empty folder takes it out of CampaignView when the component
            // goes away.
            _scoreText.Folder = new TorqueFolder();
            base._OnUnregister();
        }


        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
