/*
 * Two GUI components driven by scene objects. CreditTextElement hides its owner and draws its Text
 * as a GUIText in a scene view, placed over the owner's box and moved whenever the owner moves;
 * the font is picked from the box's screen size and either the text or a chosen sample string.
 * ActateAbilityInstruction hides its owner and shows or hides it when the event router sends
 * "ActivePosses" or "ActiveUnposses".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;

using Lordato;
using Lordato.GhostBackground;
using Lordato.GUI;
using Lordato.Globals;
using Lordato.Utils;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class CreditTextElement : TorqueComponent, ITickObject
    {
        /// <summary>
        /// setStyle sizes the font by this member's name instead of by Text; None makes it use Text
        /// itself.
        /// </summary>
        public enum LongestTextSample
        {
            TheQuickBrownFoxJumpedOverTheRail=0,
            TheQuickBrownFoxJumpedOverThe,
            TheQuickBrownFoxJumpedOver,
            TheQuickBrownFoxJumped,
            TheQuickBrownFox,
            TheQuickFox,
            TheQuick,
            The,
            None
        }
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }
        private string _text = "";
        /// <summary>
        /// The GUI text takes this value only at registration, so setting it later does not change
        /// what is drawn.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        /// <summary>
        /// Owner position last copied to the GUI text; a difference triggers setPosition.
        /// </summary>
        private Vector2 lastPosition=Vector2.Zero;
        private GUIText _scoreText;
        private LongestTextSample _ourSample;
        private GarageGames.Torque.GUI.TextAlignment _justify;
        public GarageGames.Torque.GUI.TextAlignment OurJustify {
            get { return _justify; }
            set { _justify = value; }
        }
        public LongestTextSample OurSample
        {
            get { return _ourSample; }
            set { _ourSample = value; }
        }
        private Color _textColor=Color.Black;
        [XmlIgnore]
        public Color TextColor
        {
            // The getter reads the color back from the style; the setter rebuilds the whole style,
            // font included, through setStyle.
            get
            {
                return debugTextSTyle.TextColor[CustomColor.ColorBase];
            }
            set
            {
                setStyle(value);
            }
        }
        private GUITextStyle debugTextSTyle = new GUITextStyle();
        private GUIControl _holder = new GUIControl();
        /// <summary>
        /// If nothing sets this before registration, CampaignView.Instance is used.
        /// </summary>
        private T2DSceneView _currentView;
        public T2DSceneView currentView
        {
            set { _currentView = value; }
        }
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
            // Only moves of the owner cause the GUI text to be repositioned and pushed to the back
            // again.
            if (SceneObject.Position != lastPosition) {
                setPosition(SceneObject.Position);
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CreditTextElement copy = obj as CreditTextElement;
            copy.Text = Text;
            copy.OurSample = OurSample;
            copy.OurJustify = OurJustify;
        }
        public void setPosition(Vector2 vec) {
            SceneObject.Position = vec;
            // The owner's position is its centre, so half its size is subtracted to get the
            // top-left corner: position (10,10) with size (4,2) gives world corner (8,9).
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position-SceneObject.Size/2);
            lastPosition = vec;
            _currentView.PushObjectToBack(_scoreText);
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            // The scene object only serves as a placement box; the GUI text is what is seen.
            SceneObject.Visible = false;
            SceneObject.Layer = 30;
            _scoreText = new GUIText();
            _holder.Style = new GUIStyle();
            // The style is built before _currentView is chosen; setStyle sizes the font using
            // CampaignView.Instance directly.
            setStyle(Color.Black);
            _scoreText.Style = debugTextSTyle;
            if (_currentView == null) {
                _currentView = CampaignView.Instance;
            }
            _scoreText.Folder = _currentView;
            // The GUI text gets the owner's box converted to screen size, matching the font chosen
            // for that size.
            _scoreText.Size = _currentView.toScreenSize(SceneObject.Size);
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position -SceneObject.Size / 2);
            _scoreText.Visible = true;
            _scoreText.Text = Text;
            _currentView.PushObjectToBack(_scoreText);
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }
        protected void setStyle(Color color) {
            if (_ourSample == LongestTextSample.None) {
                // The font path is the BankGothic prefix plus whatever FontUtils.getBestFont
                // returns for the screen size and the string.
                debugTextSTyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size), Text);
            }
            else {
                debugTextSTyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size), _ourSample.ToString());
            }
            debugTextSTyle.TextColor[CustomColor.ColorBase] = color;
            debugTextSTyle.SizeToText = false;
            debugTextSTyle.Alignment = OurJustify;
        }

        protected override void _OnUnregister()
        {
            // Moving the GUI text into a new folder detaches it from the view, and the owner is
            // taken off the process list.
            _scoreText.Folder = new TorqueFolder();
            if (Owner != null) ProcessList.Instance.RemoveObject(Owner);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class ActateAbilityInstruction : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
        }
        public virtual void InterpolateTick(float k)
        {
        }
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        public void onActivation() {
            SceneObject.Visible = true;
        }
        public void onDeactivation() {
            SceneObject.Visible = false;
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            // The instruction stays hidden until an "ActivePosses" event.
            SceneObject.Visible = false;
            EventRouter.Instance.add("ActivePosses", onActivation);
            EventRouter.Instance.add("ActiveUnposses", onDeactivation);
            return true;
        }

        protected override void _OnUnregister()
        {
            // Handlers are removed on unregister so the router stops calling a removed component.
            EventRouter.Instance.remove("ActivePosses", onActivation);
            EventRouter.Instance.remove("ActiveUnposses", onDeactivation);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
