// Stand-in for the Torque X engine: GUI styles (text, bitmap, splash) and the GUI enums.
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.GUI
{
    public enum CustomColor { ColorBase, Count }
    public enum TextAlignment { JustifyLeft, JustifyCenter, JustifyRight }
    public enum HorizSizing { Width, Left, Relative }
    public enum VertSizing { Bottom, Height, Relative }

    /// <summary>Colours indexed by CustomColor.</summary>
    public partial class GUIColors
    {
        readonly Color[] _colors = new Color[(int)CustomColor.Count];
        public GUIColors() { for (int i = 0; i < _colors.Length; i++) _colors[i] = Color.White; }
        public Color this[CustomColor index] { get { return _colors[(int)index]; } set { _colors[(int)index] = value; } }
    }

    public partial class GUIStyle
    {
        public bool IsOpaque { get; set; }
        public bool HasBorder { get; set; }
    }

    public partial class GUITextStyle : GUIStyle
    {
        public string FontType { get; set; }
        public GUIColors TextColor { get; } = new GUIColors();
        public bool SizeToText { get; set; }
        public TextAlignment Alignment { get; set; }
    }

    public partial class GUIBitmapStyle : GUIStyle
    {
    }

    public partial class GUISplashStyle : GUIBitmapStyle
    {
        public string Bitmap { get; set; }
    }
}
