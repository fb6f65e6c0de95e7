// Stand-in for the Torque X engine: GUI controls, a tree of folders (setting Folder moves a control from its old
// folder into the new one), with position, size, visibility and style. Nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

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

        public List<GUIControl> GetChildren() { lock (Children) return new List<GUIControl>(Children); }

        /// <summary>Moves a child to the back (drawn first).</summary>
        public void PushObjectToBack(TorqueObject obj)
        {
            GUIControl ctrl = obj as GUIControl;
            if (ctrl == null || ctrl == this) return;
            if (ctrl.Folder != this) ctrl.Folder = this;
            lock (Children) { Children.Remove(ctrl); Children.Insert(0, ctrl); }
        }

        /// <summary>Moves a child to the front (drawn last).</summary>
        public void BringObjectToFront(TorqueObject obj)
        {
            GUIControl ctrl = obj as GUIControl;
            if (ctrl == null || ctrl == this) return;
            if (ctrl.Folder != this) ctrl.Folder = this;
            lock (Children) { Children.Remove(ctrl); Children.Add(ctrl); }
        }
    }

    public partial class GUICanvas : GUIControl
    {
        static GUICanvas _instance = new GUICanvas();
        public static GUICanvas Instance { get { return _instance; } }

        public GUICanvas() { Size = new Vector2(1280, 720); }

        /// <summary>The drawable area (the back buffer size).</summary>
        public Vector2 Area { get { return Size; } }

        public GUIControl ContentControl { get; private set; }

        /// <summary>Makes the control the canvas's content, replacing the previous content.</summary>
        public void SetContentControl(GUIControl ctrl)
        {
            if (ContentControl != null && ContentControl != ctrl && ContentControl.Folder == this)
                ContentControl.Folder = null;
            ContentControl = ctrl;
            if (ctrl != null) { ctrl.Folder = this; ctrl.Size = Size; }
        }
    }

    public partial class GUIText : GUIControl
    {
        public string Text { get; set; }
    }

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

    /// <summary>A container whose children are shown shifted by _childOffset, scrolled by ScrollX/ScrollY.</summary>
    public partial class GUIScroll : GUIControl
    {
        protected float _scrollSpeed = 100f;
        protected Vector2 _childOffset;

        public virtual void ScrollX(float amount) { _childOffset.X += amount * _scrollSpeed; }
        public virtual void ScrollY(float amount) { _childOffset.Y += amount * _scrollSpeed; }
        protected virtual void kill() { Folder = null; }
    }

    public delegate void OnSplashFinished();

    /// <summary>A splash screen: fades in, holds, fades out, then calls OnFadeFinished.
    /// Minimal in this pass: the timing is part 3's work.</summary>
    public partial class GUISplash : GUIBitmap
    {
        public OnSplashFinished OnFadeFinished { get; set; }
    }

    public partial class T2DSplash : GUISplash
    {
    }
}
