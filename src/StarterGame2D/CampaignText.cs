/*
 * Provides a debug overlay: four network labels and a fixed-length column of generic log lines,
 * all under one parent control sized to the canvas. The single instance is created lazily through
 * Instance. init builds the controls only once, guarded by _init. log writes into the generic
 * lines as a ring: messages fill slots in order, and once maxLog slots have been used the next
 * message overwrites the oldest. log does nothing until init has run, so early messages are
 * dropped rather than queued.
 */
using System.Collections.Generic;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.PlatformerDemo;
using Microsoft.Xna.Framework;

namespace StarterGame2D
{
    public class CampaignText
    {
        private static CampaignText _instance;

        private GUIControl _parent;
        private GUIText _sendText;
        private GUIText _recieveText;
        private GUIText _packetsRecieved;
        private GUIText _packetsSent;
        private int numSent = 0;
        private int numRecieved = 0;
        /// <summary>
        /// Next slot log will write; it is kept in the range 0 to maxLog-1 by the modulo in log.
        /// </summary>
        private int lastLog = 0;

        public static CampaignText Instance
        {
            get
            {
                // Lazily creates the single overlay on first access.
                if (_instance == null) _instance = new CampaignText();
                return _instance;
            }
        }

        public CampaignText()
        { }
        private List<GUIText> _genericDebug = new List<GUIText>();
        private string _send = "";

        private string _recieve = "";

        /// <summary>
        /// Number of log lines; init creates exactly this many, so log's modulo never indexes past
        /// the list.
        /// </summary>
        private int maxLog = 30;
        public void log(string className, string msg)
        {
            // Before init, _genericDebug is empty, so this early return avoids an out-of-range
            // index.
            if (!_init) return;
            // Wrapping comes before the write: after slot 29 is written lastLog is 30, and the
            // next call maps it to 0 and overwrites the first line.
            lastLog %= maxLog;
            string newMsg = className + " : " + msg;
            // The post-increment leaves lastLog pointing at the slot for the next message.
            _genericDebug[lastLog++].Text = newMsg;
        }

        bool _init = false;
        public void init()
        {
            // A second call returns at once, so the controls and log lines are not duplicated.
            if (_init) return;
            _init = true;

            // Clearing and resetting the index ensure the ring starts at slot 0 with exactly
            // maxLog entries.
            _genericDebug.Clear();
            lastLog = 0;

            GUIStyle barStyle = new GUIStyle();
            barStyle.IsOpaque = false;

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.HasBorder = false;

            GUITextStyle textStyle = new GUITextStyle();
            textStyle.FontType = @"data\font\DebugFont";
            textStyle.TextColor[CustomColor.ColorBase] = Color.White;
            textStyle.SizeToText = true;
            textStyle.Alignment = TextAlignment.JustifyLeft;

            _parent = new GUIControl();
            _parent.Style = barStyle;
            _parent.Name = "CampaignText";
            _parent.HorizSizing = HorizSizing.Relative;
            _parent.VertSizing = VertSizing.Relative;
            _parent.Position = new Vector2(0, 0);
            // Matches the parent to the current canvas area instead of a fixed resolution.
            _parent.Size = GUICanvas.Instance.Area;


            _sendText = new GUIText();
            _sendText.Name = "DebugSend";
            _sendText.Position = new Vector2(50, 670);
            _sendText.Style = textStyle;
            _sendText.Text = "__blank";
            _sendText.Visible = true;

            _recieveText = new GUIText();
            _recieveText.Name = "DebugRecieve";
            _recieveText.Position = new Vector2(50, 650);
            _recieveText.Style = textStyle;
            _recieveText.Text = "__blank";
            _recieveText.Visible = true;

            _packetsSent = new GUIText();
            _packetsSent.Name = "PacketsSent";
            _packetsSent.Position = new Vector2(50, 690);
            _packetsSent.Style = textStyle;
            _packetsSent.Text = "__blank";
            _packetsSent.Visible = true;

            _packetsRecieved = new GUIText();
            _packetsRecieved.Name = "PacketsRecieved";
            _packetsRecieved.Position = new Vector2(50, 710);
            _packetsRecieved.Style = textStyle;
            _packetsRecieved.Text = "__blank";
            _packetsRecieved.Visible = true;

            for (int i = 0; i < maxLog; i++)
            {
                GUIText newDebug = new GUIText();
                newDebug.Name = "generic" + i;
                // Lines are 20 units apart from y=50, so the 30th line sits at y=630, just above
                // the network labels at 650 to 710.
                newDebug.Position = new Vector2(50, 50f + 20f * i);
                newDebug.Style = textStyle;
                newDebug.Text = ":";
                newDebug.Visible = true;

                newDebug.Folder = _parent;
                _genericDebug.Add(newDebug);
            }

            _packetsSent.Folder = _parent;
            _packetsRecieved.Folder = _parent;
            _recieveText.Folder = _parent;
            _sendText.Folder = _parent;
        }

        public GUIControl GUI
        {
            get
            {
                return _parent;
            }
        }
    }
}
