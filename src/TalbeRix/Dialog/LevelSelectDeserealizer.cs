/*
 * Loads level-select text from XML into a singleton. doCampaign or doChallenge deserializes a
 * whole new LevelSelectDeserealizer from a file under data\dialog and replaces the shared instance
 * with it. Callers must therefore read Instance again after loading. getText maps a 1-based level
 * number to an entry, and Kill drops the instance so the next Instance access builds an empty one.
 */
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;

namespace TalbeRix.Dialog
{
    #region LevelSelect Deserialization Classes
    public class LevelSelectDeserealizer
    {
#region Singleton
                private static LevelSelectDeserealizer _instance;
        static LevelSelectDeserealizer()
        {

        }

        public static LevelSelectDeserealizer Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;
                _instance = new LevelSelectDeserealizer();

                return _instance;
            }
        }
        #endregion

        //Get a list of the levels
        private List<LevelSelectText> _dialogs = new List<LevelSelectText>();
        /// <summary>
        /// Each LevelSelectText in the XML is read as a repeated element straight into this list,
        /// with no wrapper element around them.
        /// </summary>
        [XmlElement(Type = typeof(LevelSelectText))]
        public List<LevelSelectText> Dialogs { get { return _dialogs; } set { _dialogs = value; } }

        public void doCampaign()
        {
            // This suffix goes in front of .xml to choose a per-language file.
            string language = "";

            //Open the file
            string file = @"data\dialog\LevelSelectText" + language + ".xml";
            // Backslashes are swapped for the platform separator so the relative path resolves on
            // other file systems.
            Stream stream =
                File.Open(file.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read);

            XmlSerializer serializer = new XmlSerializer(typeof(LevelSelectDeserealizer));

            // Deserialize the stream.
            LevelSelectDeserealizer item =
                (LevelSelectDeserealizer)serializer.Deserialize(stream);

            stream.Close();
            // The object this method runs on keeps its old list; only later Instance reads see the
            // loaded data.
            _instance = item;
        }

        public void doChallenge()
        {
            string language = "";

            //Open the file
            string file = @"data\dialog\ChallLevelSelectText" + language + ".xml";
            Stream stream =
                File.Open(file.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read);

            XmlSerializer serializer = new XmlSerializer(typeof(LevelSelectDeserealizer));

            // Deserialize the stream.
            LevelSelectDeserealizer item =
                (LevelSelectDeserealizer)serializer.Deserialize(stream);

            stream.Close();
            _instance = item;
        }

        //Kills!
        public void Kill()
        {
            _instance = null;
        }

        public LevelSelectText getText(int level)
        {
            //The frst level is 1, so correct it to the first level index
            level--;

            //Now make sure we didn't get a bad level
            if (level < 0)
            {
                throw new Exception("Bad index");
            }

            // For example, level 1 reads index 0. A level above the list count makes the indexer
            // throw ArgumentOutOfRangeException.
            return _dialogs[level];
        }
    }

    public class LevelSelectText
    {
        public string Level = "";
        public string CampaignReqs1 = "";
        public string CampaignReqs2 = "";
        public string CampaignFlavor = "";
        public string ChallengeReqs1 = "";
        public string ChallengeReqs2 = "";
        public string ChallangeFlavor = "";
    }
    #endregion
}
