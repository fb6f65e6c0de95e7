/*
 * Draws a GUIText in a scene view over the screen rectangle covered by its hidden scene owner,
 * choosing a font size that fits. Registration hides the owner, creates the text with its style,
 * and places it in _currentView, which is MenuView.Instance unless currentView was set beforehand.
 * The text is sized from the owner's size and positioned at the owner's top-left corner, and a
 * tick callback is added. Each tick repositions the text when the owner has moved since it was
 * last placed. The font comes from FontUtils.getBestFont, fitted either to the actual text or to a
 * fixed sample string picked by OurSample.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;

namespace Lordato.GUI
{
    /// <summary>
    /// This element contains text that is drawn "in-scene", being sized appropriately.
    /// </summary>
    [TorqueXmlSchemaType]
    public class MenuTextElement : TorqueComponent,
        ITickObject
    {
        /// <summary>
        /// Each member's name is the sample string passed to getBestFont through ToString, so
        /// elements sharing a sample get the same font whatever their text. None makes the fit use
        /// the actual Text instead.
        /// </summary>
        public enum LongestTextSample
        {
            TheQuickBrownFoxJumpedOverTheRail,
            TheQuickBrownFoxJumpedOverThe,
            TheQuickBrownFoxJumpedOver,
            TheQuickBrownFoxJumped,
            TheQuickBrownFox,
            TheQuickFox,
            TheQuick,
            The,
            None
        }
        // The text we draw
        String _text = "";
        /// <summary>
        /// This records the last position applied, so ProcessTick moves the GUIText only when the
        /// owner's position differs from it.
        /// </summary>
        Vector2 lastPosition = Vector2.Zero;

        GUIText _scoreText;
        Color _textColor = Color.Black;
        /// <summary>
        /// Each element owns its own style object; the TextColor getter reads its base color back
        /// from here.
        /// </summary>
        GUITextStyle debugTextSTyle = new GUITextStyle();
        LongestTextSample _ourSample;
        TextAlignment _justify;
        /// <summary>
        /// Set this before registration to draw in a different view; if it is still null at
        /// registration, MenuView.Instance is used.
        /// </summary>
        T2DSceneView _currentView = null;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// The text to be drawn.
        /// </summary>
        public String Text
        {
            // The setter only stores the string: the GUIText copies Text once in _OnRegister, and
            // setStyle reads _text only when OurSample is None.
            get { return _text; }
            set { _text = value; }
        }

        public TextAlignment OurJustify
        {
            get { return _justify; }
            set
            {
                _justify = value;
            }
        }

        public LongestTextSample OurSample
        {
            get { return _ourSample; }
            set
            {
                _ourSample = value;
            }
        }

        /// <summary>
        /// The color in which to draw the text.
        /// </summary>
        [XmlIgnore]
        public Color TextColor
        {
            get
            {
                return debugTextSTyle.TextColor[CustomColor.ColorBase];
            }
            // Setting the color rebuilds the whole style, font choice included, which reads
            // _currentView and SceneObject, so both must already be available.
            set
            {
                setStyle(value);
            }
        }

        public T2DSceneView currentView
        {
            set
            {
                _currentView = value;
            }
        }

        /// <summary>
        /// Positions are compared exactly, so any change to the owner's Position triggers
        /// setPosition on the next tick.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            if (SceneObject.Position != lastPosition)
            {
                setPosition(SceneObject.Position);
            }
        }

        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            MenuTextElement newTEO = obj as MenuTextElement;
            newTEO.Text = Text;
            newTEO.OurSample = OurSample;
            newTEO.OurJustify = OurJustify;
        }

        public void setPosition(Vector2 vec)
        {
            SceneObject.Position = vec;
            // GUIText is placed by its corner, so the owner's center minus half its size is
            // converted to screen space; an owner at (100,50) with size (40,20) maps from scene
            // point (80,40).
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
            lastPosition = vec;

            // The text is pushed to the back of the view again after every move, as it is at
            // registration.
            _currentView.PushObjectToBack(_scoreText);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            SceneObject.Visible = false;
            SceneObject.Layer = 30;
            _scoreText = new GUIText();
            // The view must be chosen before setStyle and the size and position conversions below,
            // since all of them use it.
            if (_currentView == null)
            {
                _currentView = MenuView.Instance;
            }
            setStyle(Color.Black);
            _scoreText.Style = debugTextSTyle;
            _scoreText.Folder = _currentView;
            // The screen size is computed only here; setPosition moves the text but never resizes
            // it.
            _scoreText.Size = _currentView.toScreenSize(SceneObject.Size);
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2);
            _scoreText.Visible = true;
            
            _scoreText.Text = Text;
            _currentView.PushObjectToBack(_scoreText);
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected void setStyle(Color color)
        {
            // The font path is a fixed base name plus the suffix that getBestFont returns for the
            // owner's screen size and the chosen string.
            if (_ourSample == LongestTextSample.None)
            {
                debugTextSTyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(_currentView.toScreenSize(SceneObject.Size), _text);
            }
            else
            {
                debugTextSTyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(_currentView.toScreenSize(SceneObject.Size), _ourSample.ToString());
            }
            debugTextSTyle.TextColor[CustomColor.ColorBase] = color;
            // With SizeToText off, the GUIText keeps the size taken from the owner rather than
            // shrinking or growing to fit its text.
            debugTextSTyle.SizeToText = false;
            debugTextSTyle.Alignment = OurJustify;
        }

        protected override void _OnUnregister()
        {
            // Giving the GUIText a new, separate folder takes it out of the view it was drawn in.
            _scoreText.Folder = new TorqueFolder();
            if (Owner != null)
            {
                // This removes the owner from the process list, which ends the tick callback added
                // at registration.
                ProcessList.Instance.RemoveObject(Owner);
            }
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(GarageGames.Torque.Core.TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
