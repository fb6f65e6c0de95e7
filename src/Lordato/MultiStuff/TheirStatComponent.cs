/*
 * Shows one stat about the opponent as screen text placed over a hidden scene object. On
 * registration, each instance stores itself in the static slot chosen by its StatType, so other
 * code reaches it through Score, Passive1 or Passive2. It then hides its scene object and creates
 * a black, right-aligned GUIText in CampaignView, with a font chosen to fit twelve digits in the
 * object's width. Assigning a new NumPoints rewrites that text and moves it to cover the object's
 * current area on screen.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Lordato.Utils;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class TheirStatComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// This value picks which static slot an instance fills when it registers.
        /// </summary>
        [TorqueXmlSchemaType]
        public enum TheirStatType
        {
            PassiveAbilityDescription,
            PassiveAbilityDescription2,
            Score
        };

        /// <summary>
        /// A later registration of the same type replaces the earlier one, so each slot holds the
        /// most recent instance until it unregisters.
        /// </summary>
        public static TheirStatComponent Score;

        public static TheirStatComponent Passive1;
        public static TheirStatComponent Passive2;

        #region Properties

        #region Owner

        [System.Xml.Serialization.XmlIgnore]
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #endregion

        #region StatType

        /// <summary>
        /// Set from the scene data before registration, because _OnRegister reads it to choose a
        /// slot; CopyTo carries it over to copies.
        /// </summary>
        private TheirStatType _statType;

        [TorqueXmlSchemaType]
        public TheirStatType StatType
        {
            get { return _statType; }
            set
            {
                _statType = value;
            }
        }
        #endregion

        #region NumPoints

        private GUIText _scoreText;
        private int _numPoints;

        [System.Xml.Serialization.XmlIgnore]
        public int NumPoints
        {
            get { return _numPoints; }
            set
            {
                // Assigning the same value again is ignored, so the text and layout are only
                // touched when the number changes.
                if (_numPoints == value)
                {
                    return;
                }

                _numPoints = value;

                // Before registration there is no text object, so the value is kept until
                // registration shows it.
                if (_scoreText == null)
                {
                    return;
                }

                _scoreText.Text = _numPoints.ToString();
                // Size and position are recomputed on every change, so the text follows wherever
                // the object is now.
                _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                // Position is the object's centre, so subtracting half the size gives its top-left
                // corner before converting to screen coordinates. For example, centre (100,50) and
                // size (40,10) give the corner (80,45).
                _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
            }
        }

        #endregion

        #endregion

        #region ITickObject implementation

        public virtual void ProcessTick(Move move, float dt)
        {

        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // This assumes obj is a TheirStatComponent; otherwise comp is null.
            TheirStatComponent comp = obj as TheirStatComponent;
            comp.StatType = this.StatType;
        }

        #endregion

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // A type with no case here leaves all three slots untouched.
            switch (_statType)
            {
                case TheirStatType.Score:
                    Score = this;
                    break;

                case TheirStatType.PassiveAbilityDescription:
                    Passive1 = this;
                    break;

                case TheirStatType.PassiveAbilityDescription2:
                    Passive2 = this;
                    break;

            }

            // The scene object only supplies a position and size; the GUIText below draws the
            // number.
            SceneObject.Visible = false;

            //Hold on to _scoreText so we can properly position the score when _NumPoints changes.
            _scoreText = new GUIText();

            GUITextStyle textStyle = new GUITextStyle();
            // The font name is "BankGothic" followed by the number getBestFont returns for the
            // object's on-screen width and a twelve-digit sample.
            textStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size).X, ("999999999999"));

            textStyle.TextColor[CustomColor.ColorBase] = Microsoft.Xna.Framework.Color.Black;
            textStyle.SizeToText = false;
            // Right alignment keeps the last digit fixed to the right edge as the number grows.
            textStyle.Alignment = TextAlignment.JustifyRight;
            _scoreText.Style = textStyle;
            _scoreText.Visible = true;

            _scoreText.Folder = CampaignView.Instance;
            CampaignView.Instance.PushObjectToBack(_scoreText);

            // The display starts with the value NumPoints was given before registration, over the
            // object.
            _scoreText.Text = _numPoints.ToString();
            _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
            _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);

            return true;
        }

        protected override void _OnUnregister()
        {
            _scoreText.Folder = new TorqueFolder();

            if (Score == this) Score = null;
            if (Passive1 == this) Passive1 = null;
            if (Passive2 == this) Passive2 = null;

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
