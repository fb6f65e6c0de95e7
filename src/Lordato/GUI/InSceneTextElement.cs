/*
 * Draws a text string on screen in place of a hidden scene object. On registration the component
 * hides its T2DSceneObject owner and builds a GUIText in a scene view, which is
 * CampaignView.Instance unless a view was set first. It places that text at the screen point of
 * the object's top-left corner. The font is chosen in setStyle from the object's on-screen size
 * and either the text itself or a sample string. After registration the component ticks after its
 * owner, moving the GUI text when the object moves and copying in any new Text. Text, OurSample,
 * OurJustify and currentView must be set before registration to affect the first layout.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using System.Xml.Serialization;
using TalbeRix.Utils;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType()]
    public class InSceneTextElement : TorqueComponent, ITickObject
    {
        private String _text = "";
        private GUIText _scoreText = null;

        /// <summary>
        /// Last position pushed to the GUI text; ProcessTick compares against it so the screen
        /// position is recomputed only after the object has moved.
        /// </summary>
        private Vector2 lastPosition = Vector2.Zero;

        /// <summary>
        /// Member names serve as sample strings: setStyle passes the chosen member's ToString() to
        /// getBestFont, so TheQuickFox sizes the font as if the text were "TheQuickFox". None makes
        /// it measure the actual Text instead.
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
        };

        LongestTextSample _ourSample;
        TextAlignment _justify;

        Color _textColor = Color.Black;
        /// <summary>
        /// Style shared with the GUI text; the TextColor property reads and writes its base color
        /// through it.
        /// </summary>
        GUITextStyle debugTextSTyle = new GUITextStyle();
        /// <summary>
        /// This is a shortcut to getting to the owning T2DSceneObject (our entity.)
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public String Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public TextAlignment OurJustify
        {
            get { return _justify; }
            set { 
                _justify = value; 
            }
        }
        public LongestTextSample OurSample
        {
            get { return _ourSample; }
            set { _ourSample = value; }
        }


        [XmlIgnore()]
        public Color TextColor
        {
            get { return debugTextSTyle.TextColor[CustomColor.ColorBase]; }
            set { 
                // Rebuilds the whole style, font included, so setting the color needs a registered
                // owner, because setStyle reads SceneObject.Size.
                setStyle(value);
            }
        }

        private T2DSceneView _currentView = null;
        public T2DSceneView currentView
        {
            set
            {
                _currentView = value;
            }
        }

        public virtual void ProcessTick(Move move, float dt)
        {
            if ( SceneObject.Position != lastPosition )
            {
                setPosition(SceneObject.Position);
            }
            // Text changes are copied only when they differ, and the font chosen at registration
            // is not recalculated for the new string.
            if (_scoreText.Text != _text)
            {
                _scoreText.Text = _text;
            }
        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // Only text, sample and justification are copied; the copy's color and view come from
            // its own registration.
            InSceneTextElement ourObj = obj as InSceneTextElement;
            ourObj.Text = Text;
            ourObj.OurSample = OurSample;
            ourObj.OurJustify = OurJustify;
        }

       
        public void setPosition(Vector2 vec)
        {
            SceneObject.Position = vec;
            (_scoreText).Position = _currentView.toScreenCoordinates(SceneObject.Position - (SceneObject.Size/2));
            lastPosition = vec;
            _currentView.PushObjectToBack(_scoreText);
        }


        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails, and no text is built, unless the owner is a T2DSceneObject,
            // since everything after this reads SceneObject.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            onRegCode();

            

            return true;
        }

        public void onRegCode()
        {
            // A text left from an earlier call is detached from its view by moving it into an
            // empty folder before a new one is created.
            if (_scoreText != null)
            {
                _scoreText.Folder = new TorqueFolder();
            }

            _scoreText = new GUIText();
            SceneObject.Visible = false;
            SceneObject.Layer = 30;

            _scoreText = new GUIText();
           
            setStyle(Color.Black);

            (_scoreText).Style = debugTextSTyle;
            // Falls back to the campaign view when no view was assigned before registration.
            if (_currentView == null)
            {
                _currentView = CampaignView.Instance;
            }

            _scoreText.Folder = _currentView;
            (_scoreText).Size = _currentView.toScreenSize(SceneObject.Size);
            (_scoreText).Position = _currentView.toScreenCoordinates(SceneObject.Position - (SceneObject.Size / 2.0f));
            (_scoreText).Visible = true;
            _scoreText.Text = Text;
            _currentView.PushObjectToBack(_scoreText);

            // Add a tick callback to get ticked after the object with which we are associated.
            ProcessList.Instance.AddTickCallback(SceneObject, this);
        }

        protected void setStyle(Color color)
        {
            // The font depends on the owner's size in campaign-view screen units, whichever view
            // the text sits in, and on either Text or the sample name.
            if (_ourSample == LongestTextSample.None)
            {
                debugTextSTyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size), _text);
            }
            else
            {
                debugTextSTyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size), _ourSample.ToString());
            }
            debugTextSTyle.TextColor[CustomColor.ColorBase] = color;
            debugTextSTyle.SizeToText = false;
            debugTextSTyle.Alignment = OurJustify;
        }
        protected override void _OnUnregister()
        {
            
            // Moving the GUI text into a fresh folder takes it out of the view so it stops
            // drawing; the owner is then removed from the process list, which ends the tick
            // callback.
            _scoreText.Folder = new TorqueFolder();
            if (Owner != null)
            {
                ProcessList.Instance.RemoveObject(Owner);
            }
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        
    }
}
