/*
 * Loads a level's dialog pages from XML and picks the starting page. XmlSerializer fills a
 * LevelDialog whose list holds Page records, and firstPage looks a page up by its Index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TalbeRix.Dialog
{
    public class LevelDialog
    {
        private List<Page> _dialogs = new List<Page>();

        /// <summary>
        /// Items are read as repeated elements directly under the root, with no wrapping list
        /// element.
        /// </summary>
        [XmlElementAttribute(Type = typeof(Page))]
        public List<Page> Dialogs
        {
            get { return _dialogs; }
            set { _dialogs = value; }
        }

        public static LevelDialog LoadFromXml(int index)
        {
            // The path is relative to the working directory, and backslashes are swapped for the
            // platform separator. Index 3 reads data/dialog/LevelDialog3.xml.
            string path = "data\\dialog\\" + "LevelDialog" + index + ".xml";
            Stream stream = File.Open(path.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read);
            XmlSerializer ser = new XmlSerializer(typeof(LevelDialog));
            LevelDialog obj = (LevelDialog)ser.Deserialize(stream);
            stream.Close();

            return obj;
        }

        public static LevelDialog LoadFromXml(string dialog)
        {
            // Works like the numeric overload, but the caller supplies the file name without its
            // extension.
            string path = "data\\dialog\\" + dialog + ".xml";
            Stream stream = File.Open(path.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read);
            XmlSerializer ser = new XmlSerializer(typeof(LevelDialog));
            LevelDialog obj = (LevelDialog)ser.Deserialize(stream);
            stream.Close();

            return obj;
        }

        /// <summary>
        /// Returns the first page whose Index matches. If none match, it falls back to the list's
        /// first page, and an empty list makes that fallback throw.
        /// </summary>
        public Page firstPage(int index)
        {
            foreach (Page page in _dialogs)
            {
                if (page.Index == index)
                    return page;
            }
            return _dialogs[0];
        }
    }

    public class Page
    {
        /// <summary>
        /// Public fields map to XmlSerializer elements, and absent elements keep these defaults:
        /// Index and Level stay -1 and Image stays null.
        /// </summary>
        public String Image;
        public String Members = "";
        public String Icon = "";
        public int Index = -1;
        public String Title = "";
        public String Text = "";
        public String Group = "";
        public String Cue = "";
        public int Level = -1;
    }
}
