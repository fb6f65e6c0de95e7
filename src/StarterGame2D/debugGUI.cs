using System.Collections.Generic;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;

namespace StarterGame2D
{
    class debugGUI
    {
        #region Singleton
        private static debugGUI _instance = null;
        public static debugGUI Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new debugGUI();
                }
                return _instance;
            }
        }
        #endregion

        private GUIControl _parent; //top control
        private GUIText _sendText; //Last packet sent
        private GUIText _recieveText; //Last packet recieved;
        private GUIText _packetsRecieved; //Number of packets recieved
        private GUIText _packetsSent; //Number of packets sent
        private List<GUIText> _genericDebug = new List<GUIText>(); //Other random info

        private string _send = "";
        private string _recieve = "";

        private int numSent = 0;
        private int numRecieved = 0;
        private int lastLog = 0;
        private int maxLog = 30;
        //Basic constructor
        public debugGUI()
        { }

        //Logging function
        //Adds @msg to next log line
        public void log(string className, string msg)
        {
            if (!_init){ return; }
            lastLog %= maxLog;
            string bigMsg = className + " : " + msg;
            _genericDebug[lastLog++].Text = bigMsg;
        }

        //Initialze all the gui elements. Should only do this once.
        private bool _init = false;
        public void init()
        {
            if (_init) { return; }
            _init = true;
            _genericDebug.Clear();
            lastLog = 0;

            GUIStyle parentStyle = new GUIStyle();
            parentStyle.IsOpaque = false; //Parent has no styling, it just holds all the others

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.HasBorder = false;

            GUITextStyle textStyle = new GUITextStyle();
            textStyle.FontType = "data\\font\\DebugFont"; //Only font we have, it works okay for debug purposes
            textStyle.TextColor[CustomColor.ColorBase] = Color.White;
            textStyle.SizeToText = true;
            textStyle.Alignment = TextAlignment.JustifyLeft;

            //Setup the parent GUI
            _parent = new GUIControl();
            _parent.Style = parentStyle;
            _parent.Name = "debugGUI";
            _parent.HorizSizing = HorizSizing.Width; //So we take up the entire width
            _parent.VertSizing = VertSizing.Height; //And the entire height
            _parent.Position = new Vector2(0, 0);
            _parent.Size = new Vector2(1024, 768);

            //Setup last packet sent label
             _sendText = new GUIText();
             _sendText.Name = "DebugSend";
             _sendText.Position = new Vector2(50, 670);
             _sendText.Style = textStyle;
             _sendText.Text = "__blank";
             _sendText.Visible = true;
             
             //Setup last packet recieved label
             _recieveText = new GUIText();
             _recieveText.Name = "DebugRecieve";
             _recieveText.Position = new Vector2(50, 650);
             _recieveText.Style = textStyle;
             _recieveText.Text = "__blank";
             _recieveText.Visible = true;
             
             //Setup packets sent label
             _packetsSent = new GUIText();
             _packetsSent.Name = "PacketsSent";
             _packetsSent.Position = new Vector2(50, 690);
             _packetsSent.Style = textStyle;
             _packetsSent.Text = "__blank";
             _packetsSent.Visible = true;

             //Setup packets recieved label
             _packetsRecieved = new GUIText();
             _packetsRecieved.Name = "PacketsRecieved";
             _packetsRecieved.Position = new Vector2(50, 710);
             _packetsRecieved.Style = textStyle;
             _packetsRecieved.Text = "__blank";
             _packetsRecieved.Visible = true;

             //Create generic shit
             for (int i = 0; i < maxLog; i++)
             {
                 GUIText guiText = new GUIText();
                 guiText.Name = "generic" + i;
                 guiText.Position = new Vector2(50, 50 + (20 * i));
                 guiText.Style = textStyle;
                 guiText.Text = ":";
                 guiText.Visible = true;
                 guiText.Folder = _parent;
                 _genericDebug.Add(guiText);
             }

             //Set parent controls
             _packetsSent.Folder = _parent;
             _packetsRecieved.Folder = _parent;
             _recieveText.Folder = _parent;
             _sendText.Folder = _parent;
        }

        /*****************************************************************************************************
         *                Publicly Exposed Functions                                                          *
         *****************************************************************************************************
         */
        public GUIControl GUI { get { return _parent; } }

        //Property for the last packet sent.
        public string Send
        {
            get { return _send; }
            set
            {
                _send = value;
                if (_sendText != null)
                    _sendText.Text = _send;

                numSent++;
                if (_packetsSent != null)
                    _packetsSent.Text = "Packets Sent: " + numSent.ToString();
                if (_sendText != null)
                    _sendText.Text = "Send: " + _send;
            }
        }

        //Property for the last packet recieved. Also keeps track of packets recieved.
        public string Recieve
        {
            get { return _recieve; }
            set
            {
                _recieve = value;
                if (_recieveText != null)
                    _recieveText.Text = _recieve;

                numRecieved++;
                if (_packetsRecieved != null)
                    _packetsRecieved.Text = "Packets Recieved: " + numRecieved.ToString();
                if (_recieveText != null)
                    _recieveText.Text = "Rec: " + _recieve;
            }
        }
    }
}
