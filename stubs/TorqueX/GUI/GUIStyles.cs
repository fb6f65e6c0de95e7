// Stand-in for the Torque X engine: GUI styles (text, bitmap, splash) and the GUI enums.
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.GUI
{
    public enum CustomColor { ColorBase, ColorHL, ColorNA, ColorSEL, Default, Primary, Normal, Count }
    public enum TextAlignment { Left, Center, Right, JustifyLeft, JustifyCenter, JustifyRight }
    public enum HorizSizing { Right, Width, Left, Center, Relative, LeftMargin, RightMargin }
    public enum VertSizing { Bottom, Height, Top, Center, Relative, BottomMargin, TopMargin }

    /// <summary>Colours indexed by CustomColor or by int.</summary>
    public partial class GUIColors
    {
        readonly Color[] _colors = new Color[(int)CustomColor.Count];
        public GUIColors() { for (int i = 0; i < _colors.Length; i++) _colors[i] = Color.White; }
        public Color this[int index] { get { return _colors[index]; } set { _colors[index] = value; } }
        public Color this[CustomColor index] { get { return _colors[(int)index]; } set { _colors[(int)index] = value; } }
    }

    public partial class GUIStyle
    {
        public bool IsOpaque { get; set; }
        public bool HasBorder { get; set; }
        public bool Focusable { get; set; }
        public GUIColors FillColor { get; } = new GUIColors();
        public GUIColors BorderColor { get; } = new GUIColors();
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
        public bool SizeToBitmap { get; set; }
    }

    public partial class GUISplashStyle : GUIBitmapStyle
    {
        public string Bitmap { get; set; }
        /// <summary>Seconds of fading in, holding and fading out.</summary>
        public float FadeInSec = 1f, WaitSec = 1f, FadeOutSec = 1f;
    }
}
