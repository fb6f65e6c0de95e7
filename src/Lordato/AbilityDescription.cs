/*
 * Keeps an on-screen label naming the main avatar's ability. The owner scene object is hidden and
 * only marks the label's area, while a GUIText in CampaignView does the drawing. Each tick
 * compares MainAvatar's character with the last one shown. When it changes to a real character,
 * the label is resized and re-placed over the owner's area and its text is swapped.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Lordato.Globals;
using Lordato.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static Lordato.Globals.Characters;


namespace Lordato
{
    [TorqueXmlSchemaType]
    public class AbilityDescription : TorqueComponent, ITickObject
    {
		#region Core

		#region Variables
		
		private int _score = 0;
		private GUIText _scoreText;
		/// <summary>
		/// Last character shown; starting at None makes the first real avatar trigger an update.
		/// </summary>
		private CharacterNames _currentChar;
		/// <summary>
		/// Maps each character to its ability name, filled in _OnRegister; None maps to an empty
		/// label.
		/// </summary>
		private Dictionary<CharacterNames, string> _abilityNames = new Dictionary<CharacterNames, string>();

		#endregion

		#region Methods

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

		public virtual void ProcessTick(Move move, float dt)
		{
            if (MainAvatar.Instance != null)
            {
                if (MainAvatar.Instance.MainAvatarName != _currentChar)
                {
                    // A switch to None is ignored, so the label keeps the previous ability.
                    if (MainAvatar.Instance.MainAvatarName == CharacterNames.None)
                    {
                        return;
                    }
                    _currentChar = MainAvatar.Instance.MainAvatarName;
                    _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                    // Subtracting half the size turns the centre position into the top-left
                    // corner. For example, centre (100, 50) and size (40, 20) give (80, 40) before
                    // conversion to screen space.
                    _scoreText.Position = CampaignView.Instance.toScreenCoordinates(this.SceneObject.Position - SceneObject.Size / 2);
                    // The character must be one of the keys added in _OnRegister, or this lookup
                    // throws.
                    _scoreText.Text = _abilityNames[_currentChar];
                }
            }
		}

        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

	   #endregion
		#region Torque Object methods

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			if (!(owner is T2DSceneObject))
			{
                return false;
			}
            _currentChar = CharacterNames.None;
            _abilityNames.Add(CharacterNames.Gertrude, "Clarity");
            _abilityNames.Add(CharacterNames.Cassandra, "Balloon");
            _abilityNames.Add(CharacterNames.John, "Capshot");
            _abilityNames.Add(CharacterNames.Steve, "Warhead");
            _abilityNames.Add(CharacterNames.Scientist, "Vortex");
            _abilityNames.Add(CharacterNames.CaptiveZero, "Mastery");
            _abilityNames.Add(CharacterNames.None, "");

            SceneObject.Visible = false;
            _scoreText = new GUIText();
            GUITextStyle textStyle = new GUITextStyle();
            // The font suffix comes from getBestFont, given the label's screen width and the word
            // Warhead.
            textStyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size).X, "Warhead");
            textStyle.TextColor[CustomColor.ColorBase] = Color.Black;
            textStyle.SizeToText = false;
            textStyle.Alignment = TextAlignment.JustifyLeft;
            _scoreText.Style = textStyle;
            _scoreText.Folder = CampaignView.Instance;
            // Starts at the owner's centre with the empty None text; the first character change
            // re-places and resizes it.
            _scoreText.Position = CampaignView.Instance.toScreenCoordinates(this.SceneObject.Position);
            _scoreText.Text = _abilityNames[_currentChar];
            _scoreText.Visible = true;
            CampaignView.Instance.PushObjectToBack(_scoreText);
           
            // Ticks begin only after the label exists, because ProcessTick writes to it.
            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
		}

		protected override void _OnUnregister()
		{
            // Giving the label a fresh folder takes it out of CampaignView when the component is
            // unregistered.
            _scoreText.Folder = new TorqueFolder();
            base._OnUnregister();
		}

		protected override void _RegisterInterfaces(TorqueObject owner)
		{
			base._RegisterInterfaces(owner);
		}

    #endregion
	#endregion
    }
}
