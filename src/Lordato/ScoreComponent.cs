/*
 * Shows a score as GUI text laid over the hidden scene object it belongs to, using the owner only
 * as a placement box. Registration hides the owner, builds a right-aligned black text control
 * inside CampaignView with a font sized for a twelve-digit number, and sets the score to zero,
 * which performs the first layout. Each later assignment to Score clamps the value and recomputes
 * the text's size and position from the owner's current bounds. On unregister the text is moved
 * out of CampaignView, and the shared Instance is cleared only if it still points at this
 * component.
 */
#region

using System;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Lordato.Utils;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

#endregion

namespace Lordato
{
  [TorqueXmlSchemaType]
  public class ScoreComponent : TorqueComponent, ITickObject
  {
    #region Accessors

    [XmlIgnore]
    public T2DSceneObject SceneObject
    {
      get { return Owner as T2DSceneObject; }
    }
    #endregion

    #region Private Members

    /// <summary>
    /// Set to the last registered component.
    /// </summary>
    public static ScoreComponent Instance;
    private int _score = 0;
    private GUIText _scoreText;
    #endregion

    public int Score
    {
        get {
            return _score;
        }
        set {
            _score = value;
            // Negative scores clamp to zero, so setting -5 displays "0".
            if (_score < 0)
            {
                _score = 0;
            }
            if (_scoreText != null)
            {
                CampaignView.Instance.PushObjectToBack(_scoreText);
                _scoreText.Size = CampaignView.Instance.toScreenSize(SceneObject.Size);
                // The owner's position minus half its size is its top-left corner: with position
                // (10,20) and size (4,2), the text is placed at screen coordinates of (8,19).
                _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
                _scoreText.Text = _score.ToString();
            }
        }
    }

    #region ITickObject Members
    public virtual void ProcessTick(Move move, float dt)
    {
    }

    public virtual void InterpolateTick(float k)
    {
    }
    #endregion

    public override void CopyTo(TorqueComponent obj)
    {
      base.CopyTo(obj);
    }

    protected override bool _OnRegister(TorqueObject owner)
    {
      if (!base._OnRegister(owner)) return false;
      if (!(owner is T2DSceneObject)) return false;
      Instance = this;

      // The owner is hidden so that only the GUI text is visible.
      SceneObject.Visible = false;

      _scoreText = new GUIText();
      GUITextStyle myStyle = new GUITextStyle();

      // The font suffix is chosen so a twelve-digit sample fits the owner's on-screen width.
      myStyle.FontType = @"data\font\BankGothic" + FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size).X, "999999999999");
      myStyle.TextColor[CustomColor.ColorBase] = Color.Black;
      myStyle.SizeToText = false;
      myStyle.Alignment = TextAlignment.JustifyRight;

      _scoreText.Style = myStyle;
      _scoreText.Visible = true;
      _scoreText.Folder = CampaignView.Instance;
      CampaignView.Instance.PushObjectToBack(_scoreText);

      // Running the setter here does the first layout and shows "0".
      Score = 0;

      return true;
    }

    protected override void _OnUnregister()
    {
      // Moving the text into a fresh folder takes it out of CampaignView.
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
