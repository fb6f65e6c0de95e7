/*
 * Shows a loading overlay: a background bitmap centred on the GUICanvas inside a parent control,
 * plus a randomly chosen line of character dialog with a portrait. The dialog entries are read by
 * LoadFromXml, which deserializes a new LoadingScreen whose Dialogs list changeDialog draws from.
 * The object returned by Instance is built with the default constructor and so has no Dialogs
 * unless they are assigned. init has to run before changeDialog, because changeDialog attaches its
 * controls to the parent that init creates. kill detaches that parent from the canvas.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using System.Collections.Generic;
using Lordato.PauseGUI;

namespace TalbeRix.PauseGUI
{
    public class LoadingScreen
    {
        private static LoadingScreen _instance;
        public static LoadingScreen Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LoadingScreen();
                return _instance;
            }
        }

        private GUIControl _parent;
        private GUIBitmap _loadingBG;
        //dialog stuff
        private GUIBitmap _charImage;
        private GUIText _charText;
        /// <summary>
        /// Fixed screen positions: the portrait on the left, and the text 180 pixels to its right
        /// on the same row.
        /// </summary>
        private Vector2 DialogImageLocation = new Vector2(100, 500);
        private Vector2 DialogTextLocation = new Vector2(280, 500);
        /// <summary>
        /// Without an element name, each entry is written as a repeated Dialogs element directly
        /// under the root, with no wrapper element.
        /// </summary>
        [XmlElement(Type = typeof(LoadDialog))]
        public List<LoadDialog> Dialogs;

        public void init()
        {
            _parent = new GUIControl();
            _parent.Style = new GUIStyle();
            GUIBitmapStyle bitStyle = new GUIBitmapStyle();
            bitStyle.HasBorder = false;
            _loadingBG = new GUIBitmap();
            _loadingBG.Style = bitStyle;
            _loadingBG.Bitmap = @"data\images\credits\LoadingScreen.png";
            if (!Lordato.Utils.ResolutionUtils.is16x9())
            {
                _loadingBG.Size = new Vector2(450, 122);
            }
            else
            {
                _loadingBG.Size = new Vector2(450, 122);
            }
            // Centres the bitmap on the canvas, e.g. on a 1280x720 canvas ((1280-450)/2,
            // (720-122)/2) = (415, 299).
            _loadingBG.Position = new Vector2((GUICanvas.Instance.Area.X - _loadingBG.Size.X) / 2, (GUICanvas.Instance.Area.Y - _loadingBG.Size.Y) / 2);
            _loadingBG.Visible = true;
            _loadingBG.Folder = _parent;

            //end loading stuff
            _parent.Folder = GUICanvas.Instance;
            GUICanvas.Instance.PushObjectToBack(_parent);
        }
        public void kill()
        {
            // Moving the parent into a new, empty folder removes it, and with it all its children,
            // from the canvas.
            _parent.Folder = new TorqueFolder();
        }
        public GUIControl GUI
        {
            get { return _parent; }
        }

        public void changeDialog()
        {
            GUIBitmapStyle bitStyle = new GUIBitmapStyle();
            bitStyle.HasBorder = false;
            GUITextStyle guiTextStyle = new GUITextStyle();
            guiTextStyle.FontType = @"data\font\DebugFont";
            guiTextStyle.TextColor[CustomColor.ColorBase] = Color.Blue;
            guiTextStyle.SizeToText = true;
            guiTextStyle.Alignment = TextAlignment.JustifyLeft;
            // The previous text and portrait are detached first, so repeated calls replace the
            // dialog instead of stacking copies.
            if (_charImage != null)
            {
                _charImage.Folder = new TorqueFolder();
            }
            if (_charText != null)
            {
                _charText.Folder = new TorqueFolder();
            }
            _charText = new GUIText();
            _charText.Name = "ItemText";
            _charText.Position = DialogTextLocation;
            _charText.Style = guiTextStyle;
            // One index picks both the text and the image, so each line stays paired with its own
            // face; Dialogs must be loaded and must not be empty.
            int i = GarageGames.Torque.Util.TorqueUtil.GetFastRandomInt(0, Dialogs.Count - 1);
            _charText.Text = Dialogs[i].dialog;
            _charText.Visible = true;
            _charText.Folder = _parent;

            _charImage = new GUIBitmap();
            _charImage.Style = bitStyle;
            _charImage.Position = DialogImageLocation;
            _charImage.HorizSizing = HorizSizing.Left;
            _charImage.VertSizing = VertSizing.Bottom;
            // The entry's image name is a file name without extension under the dialogFaces
            // folder.
            _charImage.Bitmap = "data\\images\\dialogFaces\\" + Dialogs[i].image + ".png";
            _charImage.Size = new Vector2(150, 150);
            _charImage.Visible = true;
            _charImage.Folder = _parent;
        }

        public static LoadingScreen LoadFromXml()
        {
            string path = @"data\dialog\LoadingScreen.xml";
            // Backslashes are swapped for the platform's separator so the same relative path
            // resolves on other file systems.
            Stream fileStream = File.Open(path.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(LoadingScreen));
            LoadingScreen deserializedDialog = (LoadingScreen)xmlSerializer.Deserialize(fileStream);
            fileStream.Close();
            return deserializedDialog;
        }
        /// <summary>
        /// One dialog entry: the line to show and the name of its portrait image.
        /// </summary>
        public class LoadDialog
        {
            public string dialog;
            public string image;
        }
    }
}
