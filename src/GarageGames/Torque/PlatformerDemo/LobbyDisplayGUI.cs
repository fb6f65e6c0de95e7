/*
 * Builds and holds one lobby screen: a heading and two labels for the local and non-local player
 * gamertags, all kept under a single parent control that callers fetch through GUI. The single
 * instance is created lazily on first access to Instance. init must run before GUI returns a
 * control, because it creates the parent and all three labels. The two gamertag properties store
 * their value and push it into the matching label only when that label already exists. A value set
 * before init is kept in its backing field, but init then starts both labels empty.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;


namespace GarageGames.Torque.PlatformerDemo
{
    class LobbyDisplayGUI
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance and reused afterwards.
        /// </summary>
        private static LobbyDisplayGUI _instance;
        public static LobbyDisplayGUI Instance
        {
            get
            {
                if (_instance == null) _instance = new LobbyDisplayGUI();
                return _instance;
            }
        }


        private int _pepperCount = 0;

        /// <summary>
        /// Root control for the screen; it stays null until init runs, so GUI returns null before
        /// then.
        /// </summary>
        private GUIControl _parent;
        #region GUI Text Objects

        private GUIText _livesText;
        private GUIText _localPlayerGamerTag;
        private GUIText _nonLocalPlayerGamerTag;
        #endregion


        /// <summary>
        /// Backing values for the gamertag properties; they are kept even while the labels do not
        /// exist yet.
        /// </summary>
        private string localGT = "";
        private string nonLocalGT = "";

        public LobbyDisplayGUI()
        {

        }

        /// <summary>
        /// Creates a new parent control and new labels on each call; the instance then points at
        /// the latest set.
        /// </summary>
        public void init()
        {

            GUIStyle barStyle = new GUIStyle();
            barStyle.IsOpaque = false;

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.HasBorder = false;

            GUITextStyle textStyle = new GUITextStyle();
            textStyle.FontType = @"data\font\LivesFont";
            textStyle.TextColor[CustomColor.ColorBase] = Color.White;
            // All three labels share this style object, so they grow to fit their text.
            textStyle.SizeToText = true;
            textStyle.Alignment = TextAlignment.JustifyLeft;

            _parent = new GUIControl();
            _parent.Style = barStyle;
            _parent.Name = "LobbyDisplayGUI";
            // Relative sizing lets the 1024x768 layout scale with the canvas.
            _parent.HorizSizing = HorizSizing.Relative;
            _parent.VertSizing = VertSizing.Relative;
            _parent.Position = new Vector2(0, 0);
            _parent.Size = new Vector2(1024, 768);


            // Lobby heading
            _livesText = new GUIText();
            _livesText.Name = "LivesText";
            _livesText.Position = new Vector2(150, 47);
            _livesText.Style = textStyle;
            _livesText.Text = "Players in Lobby...";
            _livesText.Visible = true;


            // Player gamertags
            _localPlayerGamerTag = new GUIText();
            _localPlayerGamerTag.Name = "LocalPlayer";
            _localPlayerGamerTag.Position = new Vector2(150, 100);
            _localPlayerGamerTag.Style = textStyle;
            _localPlayerGamerTag.Text = "";
            _localPlayerGamerTag.Visible = true;

            _nonLocalPlayerGamerTag = new GUIText();
            _nonLocalPlayerGamerTag.Name = "NonLocalPlayer";
            _nonLocalPlayerGamerTag.Position = new Vector2(150, 150);
            _nonLocalPlayerGamerTag.Style = textStyle;
            _nonLocalPlayerGamerTag.Text = "";
            _nonLocalPlayerGamerTag.Visible = true;

            // Assigning Folder places each label under the parent, so showing the parent shows the
            // whole lobby.
            _livesText.Folder = _parent;
            _localPlayerGamerTag.Folder = _parent;
            _nonLocalPlayerGamerTag.Folder = _parent;

        }

        public GUIControl GUI
        {
            get
            {
                return _parent;
            }
        }

        public string LocalPlayerGamertag
        {
            get
            {
                return localGT;
            }
            set
            {
                localGT = value;
                // The null check lets the gamertag be set safely before init; in that case the
                // text only reaches the label on a later assignment.
                if (_localPlayerGamerTag != null) _localPlayerGamerTag.Text = localGT;
            }
        }

        public string NonLocalPlayerGamertag
        {
            get
            {
                return nonLocalGT;
            }
            set
            {
                nonLocalGT = value;
                // Same rule as the local gamertag: stored always, displayed only once init has
                // created the label.
                if (_nonLocalPlayerGamerTag != null) _nonLocalPlayerGamerTag.Text = nonLocalGT;
            }
        }

    }
}
