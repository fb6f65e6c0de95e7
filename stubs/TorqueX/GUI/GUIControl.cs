// Stand-in for the Torque X engine: GUI controls, a tree of folders (setting Folder moves a control from its old
// folder into the new one), with position, size, visibility and style; the canvas (the back buffer's area) whose
// tree is ticked by the process list's ticks: splash screens time their fades, scroll controls read the pads.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;

namespace GarageGames.Torque.GUI
{
    public partial class GUIControl : TorqueFolder
    {
        TorqueFolder _folder;
        internal readonly List<GUIControl> Children = new List<GUIControl>();

        public GUIControl() { Visible = true; }

        public GUIStyle Style { get; set; }
        public Vector2 Position { get; set; }
        public virtual Vector2 Size { get; set; }
        public bool Visible { get; set; }
        public HorizSizing HorizSizing { get; set; }
        public VertSizing VertSizing { get; set; }

        /// <summary>The parent; setting it takes the control out of its old parent's children.</summary>
        public override TorqueFolder Folder
        {
            get { return _folder; }
            set
            {
                GUIControl old = _folder as GUIControl;
                if (old != null) lock (old.Children) old.Children.Remove(this);
                _folder = value;
                GUIControl parent = value as GUIControl;
                if (parent != null) lock (parent.Children) if (!parent.Children.Contains(this)) parent.Children.Add(this);
            }
        }

        public List<GUIControl> GetChildren() { return TorqueUtil.Snapshot(Children); }

        /// <summary>Moves a child to the back (drawn first).</summary>
        public void PushObjectToBack(TorqueObject obj) { _MoveChild(obj, false); }

        /// <summary>Moves a child to the front (drawn last).</summary>
        public void BringObjectToFront(TorqueObject obj) { _MoveChild(obj, true); }

        void _MoveChild(TorqueObject obj, bool toFront)
        {
            GUIControl ctrl = obj as GUIControl;
            if (ctrl == null || ctrl == this) return;
            if (ctrl.Folder != this) ctrl.Folder = this;
            lock (Children) { Children.Remove(ctrl); Children.Insert(toFront ? Children.Count : 0, ctrl); }
        }

        /// <summary>Called each tick while the control is in the canvas's tree.</summary>
        internal virtual void _OnTick(float dt) { }
        /// <summary>Called on the first tick after the control left the canvas's tree.</summary>
        internal virtual void _OnSleep() { }

        internal void _Collect(List<GUIControl> into)
        {
            into.Add(this);
            foreach (GUIControl c in GetChildren()) c._Collect(into);
        }
    }

    public partial class GUICanvas : GUIControl
    {
        static GUICanvas _instance = new GUICanvas();
        public static GUICanvas Instance { get { return _instance; } }

        List<GUIControl> _awake = new List<GUIControl>();

        GUICanvas() { ProcessList.EngineTick += _Tick; }

        /// <summary>The drawable area: the back buffer's size (1280x720 before the graphics device exists).</summary>
        public Vector2 Area
        {
            get
            {
                GraphicsDevice device = TorqueGame.Current != null ? TorqueGame.Current.GraphicsDevice : null;
                if (device == null) return new Vector2(1280, 720);
                return new Vector2(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
            }
        }

        public override Vector2 Size { get { return Area; } set { } }

        public GUIControl ContentControl { get; private set; }

        /// <summary>Makes the control the canvas's content, replacing the previous content.</summary>
        public void SetContentControl(GUIControl ctrl)
        {
            if (ContentControl != null && ContentControl != ctrl && ContentControl.Folder == this)
                ContentControl.Folder = null;
            ContentControl = ctrl;
            if (ctrl != null) { ctrl.Folder = this; ctrl.Size = Size; }
        }

        void _Tick(float dt)
        {
            List<GUIControl> now = new List<GUIControl>();
            _Collect(now);
            foreach (GUIControl c in _awake)
                if (!now.Contains(c)) c._OnSleep();
            _awake = now;
            foreach (GUIControl c in now) c._OnTick(dt);
        }
    }

    /// <summary>Text; with a SizeToText style its size is the text's size in the style's font.</summary>
    public partial class GUIText : GUIControl
    {
        public string Text { get; set; }

        public override Vector2 Size
        {
            get
            {
                GUITextStyle style = Style as GUITextStyle;
                SpriteFont font = style != null && style.SizeToText && style.FontType != null && Text != null
                    ? ResourceManager.Instance.LoadFont(style.FontType).Instance : null;
                return font != null ? font.MeasureString(Text) : base.Size;
            }
            set { base.Size = value; }
        }
    }

    /// <summary>A bitmap; the art is missing, so it is a blank placeholder of the control's size.</summary>
    public partial class GUIBitmap : GUIControl
    {
        public string Bitmap { get; set; }
    }

    public partial class GUISceneview : GUIControl
    {
        public GarageGames.Torque.T2D.T2DSceneCamera Camera { get; set; }
        public GarageGames.Torque.Materials.PostProcessor PostProcessor { get; set; }
        public bool ApplyPostProcessingToChildren { get; set; }
    }

    /// <summary>A container scrolled by the left stick of any pad at _scrollSpeed pixels a second (ScrollX/ScrollY
    /// add to _childOffset) while it is in the canvas; B or Back released calls kill.</summary>
    public partial class GUIScroll : GUIControl
    {
        protected float _scrollSpeed = 100f;
        protected Vector2 _childOffset;
        InputMap _map;

        public virtual void ScrollX(float amount) { _childOffset.X += amount * _scrollSpeed; }
        public virtual void ScrollY(float amount) { _childOffset.Y += amount * _scrollSpeed; }
        protected virtual void kill() { Folder = null; }

        internal override void _OnTick(float dt)
        {
            if (_map == null)
            {
                _map = new InputMap { MoveManager = new MoveManager() };
                for (int pad = 0; pad < 4; pad++)
                {
                    _map.BindMove(pad, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                    _map.BindMove(pad, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
                    _map.BindCommand(pad, (int)XGamePadDevice.GamePadObjects.B, null, _Back);
                    _map.BindCommand(pad, (int)XGamePadDevice.GamePadObjects.Back, null, _Back);
                }
                InputManager.Instance.PushInputMap(_map);
            }
            Vector2 stick = _map.MoveManager.Move.Sticks[0];
            if (stick.X != 0) ScrollX(stick.X * dt);
            if (stick.Y != 0) ScrollY(-stick.Y * dt);
        }

        internal override void _OnSleep()
        {
            if (_map != null) InputManager.Instance.PopInputMap(_map);
            _map = null;
        }

        void _Back() { _OnSleep(); kill(); }
    }

    public delegate void OnSplashFinished();

    /// <summary>A splash screen: once in the canvas it fades in, holds and fades out (a second each of ticked time),
    /// then calls OnFadeFinished once.</summary>
    public partial class GUISplash : GUIBitmap
    {
        const float Seconds = 3f;
        float _elapsed;
        bool _finished;

        public OnSplashFinished OnFadeFinished { get; set; }

        internal override void _OnTick(float dt)
        {
            if (_finished) return;
            _elapsed += dt;
            if (_elapsed < Seconds) return;
            _finished = true;
            if (OnFadeFinished != null) OnFadeFinished();
        }
    }

    public partial class T2DSplash : GUISplash
    {
    }
}
