/*
 * Shows one text field of the level-select screen over a scene object's rectangle. On registration
 * the component does several things: it hides its scene object and builds a GUIText sized and
 * placed from that object's screen rectangle. It picks a font that fits a sample string for the
 * chosen Description, adds the text to MenuView's folder and joins the tick list. Each tick
 * compares FilmStripComponent.MiddleIndex with the last index shown. Only when they differ does it
 * fetch that entry from LevelSelectDeserealizer, write the field named by Description and lay the
 * text out again.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Lordato.Menu;
using Lordato.Utils;
using TalbeRix.Dialog;



namespace Lordato
{
   [TorqueXmlSchemaType]
   public class LevelSelectDescriptors : TorqueComponent, ITickObject
   {

      /// <summary>
      /// Never changed in this file, so the first text set in _OnRegister is "0".
      /// </summary>
      private int _score;
      private GUIText _scoreText;
      /// <summary>
      /// Index whose text is on show. It starts at 0, so while MiddleIndex is still 0 the first
      /// tick changes nothing, and the "0" text stays until the strip moves to another index.
      /// </summary>
      private int selectedLevel;

      public enum Descript
      {
         Level,
         CampaignReq1,
         CampaignReq2,
         CampaignFlavor,
         ChallengeReq1,
         ChallengeReq2,
         ChallengeFlavor

      };

      /// <summary>
      /// Chooses which field of the level entry this instance shows and which sample string sizes
      /// its font; defaults to Level.
      /// </summary>
      private Descript _descriptType = Descript.Level;

      [TorqueXmlSchemaType]
      public Descript Description
      {
         get
         {
            return _descriptType;
         }
         set
         {
            _descriptType = value;
         }
      }

      /// <summary>
      /// Created with an empty style on registration and detached on unregistration; no text is
      /// placed in it.
      /// </summary>
      private GUIControl _parent;

      public T2DSceneObject SceneObject
      {
         get
         {
            return Owner as T2DSceneObject;
         }
      }




      #region ITickObject Members

      public virtual void ProcessTick(Move move, float dt)
      {
         // Refreshing only on a change leaves the text and layout untouched on ticks where the
         // index is the same.
         if (selectedLevel != FilmStripComponent.MiddleIndex) 
         {
            selectedLevel = FilmStripComponent.MiddleIndex;
            switch (_descriptType) 
            {
               case Descript.Level:
                  _scoreText.Text = "Level: "+LevelSelectDeserealizer.Instance.getText(selectedLevel).Level;                  
                  break;
               case Descript.CampaignReq1:
                  _scoreText.Text = "Req's: "+LevelSelectDeserealizer.Instance.getText(selectedLevel).CampaignReqs1;
                  // "Req's: " is seven characters, so a total under eight means CampaignReqs1
                  // added nothing (empty or null), and the label is blanked rather than left bare.
                  if (_scoreText.Text.Length < 8) 
                  {
                     _scoreText.Text = "";
                  }
                  break;
               case Descript.CampaignReq2:
                  _scoreText.Text = "Req's: "+LevelSelectDeserealizer.Instance.getText(selectedLevel).CampaignReqs2;
                  break;

               case Descript.CampaignFlavor:
                  _scoreText.Text = LevelSelectDeserealizer.Instance.getText(selectedLevel).CampaignFlavor;
                  break;

               case Descript.ChallengeReq1:
                  _scoreText.Text = "Req's: "+LevelSelectDeserealizer.Instance.getText(selectedLevel).ChallengeReqs1;
                  break;
               case Descript.ChallengeReq2:
                  // The prefixed text is built first because doChallEnviromentText searches it for
                  // a keyword; with no keyword match the "Enviroment: ..." text is kept as is.
                  _scoreText.Text = "Enviroment: "+LevelSelectDeserealizer.Instance.getText(selectedLevel).ChallengeReqs2;
                  doChallEnviromentText();
                  break;
               case Descript.ChallengeFlavor:
                  _scoreText.Text = LevelSelectDeserealizer.Instance.getText(selectedLevel).ChallangeFlavor;
                  break;
            }

            // Applies the same bare-label rule to every Req's field, so an empty ChallengeReqs1 or
            // CampaignReqs2 also shows nothing.
            if (_scoreText.Text.IndexOf("Req's") > -1 && _scoreText.Text.Length < 8) 
            {
               _scoreText.Text = "";
            }

            _scoreText.Size = MenuView.Instance.toScreenSize(this.SceneObject.Size);
            // Scene positions are centres, so subtracting half the size gives the top-left corner
            // the GUI control needs: position (100, 50) with size (40, 20) gives (80, 40) before
            // conversion to screen coordinates.
            _scoreText.Position = MenuView.Instance.toScreenCoordinates(this.SceneObject.Position - this.SceneObject.Size / 2f);
         }
      }

      /// <summary>
      /// Replaces the whole text with a fixed description when it contains one of six keywords. The
      /// checks run in order and the first match wins, so text holding both "Sci" and "John" gets
      /// the Sci line; the match is case-sensitive.
      /// </summary>
      private void doChallEnviromentText() 
      {
         if (this._scoreText.Text.IndexOf("Cass") > -1)
         {
            _scoreText.Text = "Medium Friction, High Bounce";
         }
         else if (this._scoreText.Text.IndexOf("Pelveren") > -1)
         {
            _scoreText.Text = "High Friction, Low Bounce";
         }
         else if (this._scoreText.Text.IndexOf("Zero") > -1)
         {
            _scoreText.Text = "Low Gravity, Low Bounce";
         }
         else if (this._scoreText.Text.IndexOf("Steve") > -1)
         {
            _scoreText.Text = "Medium Friction, Low Bounce";
         }
         else if (this._scoreText.Text.IndexOf("Sci") > -1)
         {
            _scoreText.Text = "High Bounce, Low Gravity";
         }
         else if (this._scoreText.Text.IndexOf("John") > -1)
         {
            _scoreText.Text = "Medium Friction, Medium Bounce";
         }
      }

      public virtual void InterpolateTick(float k)
      {
      }

      #endregion

      #region TorqueComponent Overrides
      public override void CopyTo(TorqueComponent obj)
      {
         base.CopyTo(obj);

      }

      #endregion

      protected override bool _OnRegister(TorqueObject owner)
      {
         if (!base._OnRegister(owner))
            return false;

         // Only scene objects can carry this component, since size and position come from the
         // owner as a T2DSceneObject.
         if (!(owner is T2DSceneObject))
            return false;
         if (_parent == null)
         {
            _parent = new GUIControl();
            _parent.Style = new GUIStyle();

         }

         // The scene object only marks out where the text goes; the GUIText is what is drawn.
         SceneObject.Visible = false;

         _scoreText = new GUIText();

         GUITextStyle scoreStyle = new GUITextStyle();

         // The font name is BankGothic plus a suffix from FontUtils.getBestFont, which is given
         // the object's screen size and a sample string; the campaign, level and challenge groups
         // each use their own sample.
         switch (_descriptType)
         {

            case (Descript.CampaignReq1):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Req's  Select and destroy limit of 4 pieces");
               break;

            case (Descript.CampaignReq2):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Req's  Select and destroy limit of 4 pieces");
               break;

            case (Descript.CampaignFlavor):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Req's  Select and destroy limit of 4 pieces");
               break;

            case (Descript.Level):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "LEVEL: 999    STABILITY: 12");
               break;

            case (Descript.ChallengeReq1):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Block, Stock and two smoking circles");
               break;

            case (Descript.ChallengeReq2):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Block, Stock and two smoking circles");
               break;

            case (Descript.ChallengeFlavor):
               scoreStyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(MenuView.Instance.toScreenSize(SceneObject.Size), "Block, Stock and two smoking circles");
               break;

         }

         scoreStyle.TextColor[CustomColor.ColorBase] = Color.Black;

         // Keeps the control at the object's size instead of resizing it to each new text.
         scoreStyle.SizeToText = false;

         scoreStyle.Alignment = TextAlignment.JustifyLeft;

         _scoreText.Size = MenuView.Instance.toScreenSize(this.SceneObject.Size);

         _scoreText.Position = MenuView.Instance.toScreenCoordinates(this.SceneObject.Position - this.SceneObject.Size / 2f);

         _scoreText.Style = scoreStyle;

         _scoreText.Text = _score.ToString();

         _scoreText.Visible = true;

         // Ticks start here, but the text only changes once MiddleIndex differs from
         // selectedLevel.
         ProcessList.Instance.AddTickCallback(owner, this);
         _scoreText.Folder = MenuView.Instance;

         return true;


      }


      protected override void _OnUnregister()
      {

         // Giving the text a fresh folder takes it out of MenuView's folder.
         _scoreText.Folder = new TorqueFolder();

         if (_parent != null)
         {
            _parent.Folder = new TorqueFolder();
            _parent = null;
         }
         base._OnUnregister();
      }


      protected override void _RegisterInterfaces(TorqueObject owner)
      {
         base._RegisterInterfaces(owner);

      }


   }
}
