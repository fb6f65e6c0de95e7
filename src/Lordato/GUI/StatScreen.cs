/*
 * Builds a scrollable statistics screen. The singleton's constructor scales a text style and
 * layout to the canvas height, then creates one left-aligned text line per entry read from
 * LordatoGlobals.Stats, stacked downward from a centred start point. The values are captured as
 * strings once, when the instance is created. init adds a background bitmap and an overlay, scaled
 * the same way, and the scroll overrides keep both aligned with the scrolled children. kill clears
 * the singleton, moves the bitmap and the screen into new folders and opens the title screen, so
 * the next Instance access builds fresh text.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalbeRix.Utils;
using Lordato.Globals;
using Lordato.Utils;

namespace Lordato.GUI
{
    public class StatScreen : GUIScroll
    {
        /// <summary>
        /// Holds one entry per line created by doStats, blank spacer lines included, in
        /// top-to-bottom order.
        /// </summary>
        private List<GUIText> myStats = new List<GUIText>();
        protected GUITextStyle debugTextSTyle = new GUITextStyle();
        protected Vector2 size = new Vector2(500,35);
        /// <summary>
        /// This is where the next createStat line goes. setStyle replaces this default before any
        /// line is made, and each createStat moves it down.
        /// </summary>
        protected Vector2 lastPosition = new Vector2(100,100);
        /// <summary>
        /// Unscrolled position of both background bitmaps, set once in init; the scroll overrides
        /// offset from it.
        /// </summary>
        Vector2 bitmapPos;

        GUIBitmap bitmap;
        GUIBitmap bitmapOverlay;
        
        private static StatScreen _instance;

        public StatScreen()
        {
            GUIStyle gs = new GUIStyle();
            _scrollSpeed = 200f;
            gs.HasBorder = true;
            gs.IsOpaque = false;

            // setStyle must run before doStats, because it sets the size, start position and font
            // that every created line uses.
            setStyle(Color.Black);
            doStats();

            Style = gs;
        }

        private void doStats()
        { 
            myStats.Add(createStat("Balloons Created: " + LordatoGlobals.Stats.BalloonsCreated));
            myStats.Add(createStat("Blocks Destroyed: " + LordatoGlobals.Stats.BlocksDestroyed));
            myStats.Add(createStat("GravitySpinner: " + LordatoGlobals.Stats.GravitySpinner));
            myStats.Add(createStat("Explosions: " + LordatoGlobals.Stats.Explosions));
            myStats.Add(createStat("BlackHoles: " + LordatoGlobals.Stats.BlackHoles));
            myStats.Add(createStat("BottleCaps: " + LordatoGlobals.Stats.BottleCaps));
            myStats.Add(createStat("Fastest Ever Game: " + roundTimeRemainingToString(LordatoGlobals.Stats.ShortestGame)));
            myStats.Add(createStat("Longest Ever Victory: " + roundTimeRemainingToString(LordatoGlobals.Stats.LongestGameWon)));
            myStats.Add(createStat("Fastest Ever Victory: " + roundTimeRemainingToString(LordatoGlobals.Stats.ShortestGameWon)));
            myStats.Add(createStat("Fastest Ever Loss: " + roundTimeRemainingToString(LordatoGlobals.Stats.ShortestGameLost)));
            // Empty strings still take a full row, so they act as spacing between groups and below
            // the last entry.
            myStats.Add(createStat(""));
            myStats.Add(createStat("Highest Scoring Campaign: "));
            myStats.Add(createStat(LordatoGlobals.Stats.HighestScoringCampaign.ToString()));
            myStats.Add(createStat(""));
            myStats.Add(createStat("Highest Scoring Challenge Mode: "));
            myStats.Add(createStat(LordatoGlobals.Stats.HighestScoringChallenge.ToString()));
            myStats.Add(createStat(""));
            myStats.Add(createStat(""));
            myStats.Add(createStat(""));
        }
        
        /// <summary>
        /// Formats whole seconds as minutes:seconds with a two-digit seconds part, dropping
        /// fractions; for example, 125.7 becomes "2:05".
        /// </summary>
        protected string roundTimeToString(float _roundTime)
        {
            int secondsInt = ((int)_roundTime) % 60;
            String seconds = secondsInt.ToString();
            if (secondsInt < 10)
            {
                seconds = "0" + seconds;
            }
            return ((int)_roundTime) / 60 + ":" + seconds;
        }
        /// <summary>
        /// Uses the same format, but applied to 60 minus the value: 45 gives 15, shown as "0:15",
        /// and 0 gives "1:00".
        /// </summary>
        protected string roundTimeRemainingToString(float _roundTime)
        {
            _roundTime = 60 - _roundTime;
            int secondsInt = ((int)_roundTime) % 60;
            String seconds = secondsInt.ToString();
            if (secondsInt < 10)
            {
                seconds = "0" + seconds;
            }
            return ((int)_roundTime) / 60 + ":" + seconds;
        }
        /// <summary>
        /// After the base class scrolls the children, the bitmap is put back at its stored position
        /// and moved up by the current vertical child offset, and the overlay follows. This lets
        /// the backgrounds scroll with the text, and it needs init to have created the bitmaps.
        /// </summary>
        public override void ScrollY(float amount)
        {
            base.ScrollY(amount);
            bitmap.Position = bitmapPos;
            bitmap.Position -= new Vector2(0, _childOffset.Y);
            bitmapOverlay.Position = bitmap.Position;
        }
        /// <summary>
        /// Repositions the bitmaps from the vertical child offset only, as ScrollY does, without
        /// calling the base ScrollX.
        /// </summary>
        public override void ScrollX(float amount)
        {
            bitmap.Position = bitmapPos;
            bitmap.Position -= new Vector2(0, _childOffset.Y);
            bitmapOverlay.Position = bitmap.Position;
        }

        /// <summary>
        /// Places the line at lastPosition, then moves lastPosition down by the line height plus
        /// 10; with a height of 36, the next line sits 46 units lower.
        /// </summary>
        protected GUIText createStat(string stat)
        {
            GUIText t = new GUIText();
            t.Style = debugTextSTyle;
            t.Size = size;
            t.Text = stat;
            t.Position = lastPosition;
            lastPosition += new Vector2(0, size.Y + 10);
            t.Visible = true;
            t.Folder = this;
            PushObjectToBack(t);
            return t;
        }
        protected void setStyle(Color color)
        {
            // Scales from a layout that is 480 high. On a 1280x720 canvas the factor is 1.5, so
            // the line size becomes 432x36. The start point is (72,144) plus a horizontal inset of
            // (1280 - 960)/2 = 160, giving (232,144), which centres a 640-wide design area.
            float _factor = GUICanvas.Instance.Size.Y / 480.0f;

            size = new Vector2(288,24) * _factor;
            lastPosition = new Vector2(48, 96) * _factor + new Vector2((GUICanvas.Instance.Size.X - 640*_factor)/ 2.0f, 0);

            // The font name is the base path plus whatever FontUtils.getBestFont returns for the
            // scaled line size and a fixed sample string; the colour goes into the base colour
            // slot.
            debugTextSTyle.FontType = "data\\font\\BankGothic" + FontUtils.getBestFont(size, "LongestPossibleState = 99999999999"); debugTextSTyle.TextColor[CustomColor.ColorBase] = color;
            debugTextSTyle.SizeToText = false;
            debugTextSTyle.Alignment = TextAlignment.JustifyLeft;
        }
        public static StatScreen Instance
        {
            get
            {
                // Created lazily on first access; kill sets it back to null, so the next access
                // rebuilds the screen with current stats.
                if (_instance == null)
                {
                    _instance = new StatScreen();
                }
                return _instance;
            }
        }
        public void init()
        {
            // The bitmaps are created and sized once per instance; later init calls only re-add
            // them to this folder and reorder them.
            if (bitmap == null)
            {
                bitmap = new GUIBitmap();
                bitmapOverlay = new GUIBitmap();
                GUIBitmapStyle style = new GUIBitmapStyle();
                bitmap.Style = style;
                bitmapOverlay.Style = style;
                bitmap.Bitmap = "data\\images\\gui\\AgentStatusBlue640";
                bitmapOverlay.Bitmap = "data\\images\\gui\\AgentStatusOverlay";
                float _factor = GUICanvas.Instance.Size.Y / 480.0f;
                bitmap.Size = new Vector2(640, 480) * _factor;
                bitmapOverlay.Size = bitmap.Size;
                bitmapPos = new Vector2((GUICanvas.Instance.Size.X - bitmap.Size.X) / 2.0f, 0);
                bitmapOverlay.Position = bitmapPos;

                bitmap.Position = bitmapPos;
            }
            bitmap.Folder = this;
            // The background uses BringObjectToFront, while the overlay uses PushObjectToBack, the
            // same call createStat uses for each text line.
            BringObjectToFront(bitmap);

            bitmapOverlay.Folder = this;
            PushObjectToBack(bitmapOverlay);
        }
        protected override void kill()
        {
            _instance = null;
            bitmap.Folder = new TorqueFolder();
            Folder = new TorqueFolder();

            StartUtils.startTitleScreen();
        }
    }
}
