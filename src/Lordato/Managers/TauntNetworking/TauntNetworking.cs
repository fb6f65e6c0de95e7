/*
 * Queues character voice taunts, sends them to the other player and plays queued ones one at a
 * time. Each taunt is looked up in a static table keyed by a character prefix plus a Taunts name.
 * addTaunt puts a local taunt on both the outgoing and the playback queue, write sends the
 * outgoing names and then advances playback, and read decodes the peer's names into the playback
 * queue only. Playback state is kept on the shared Taunt entries themselves, so checkList works on
 * whatever entry heads the queue. The static table outlives kill, which only drops the singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;

using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.GameUtil;

using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using StarterGame2D;


namespace Lordato.Managers.TauntNetworking
{
    public class TauntNetworking
    {
        /// <summary>
        /// Created lazily by Instance and set back to null by kill.
        /// </summary>
        private static TauntNetworking _instance;

        /// <summary>
        /// One table entry holds the lookup name sent over the network, plus the sound group and
        /// cue handed to SoundManager.PlaySound. The same object is reused every time its name is
        /// queued.
        /// </summary>
        public class Taunt
        {
            public string Name; //name defined in the dictionary
            public string Group; //name of the groups sounds, like "pelveren"
            public string Cue; //name of the specific sound.

            /// <summary>
            /// Holds the playing cue while this entry heads the playback queue. Null means the
            /// sound has not started yet or has already finished.
            /// </summary>
            public Cue audio = null;

            public Taunt(string _name, string _group, string _cue)
            {
                Name = _name;
                Group = _group;
                Cue = _cue;
            }
            /// <summary>
            /// Keys are a capitalised character prefix followed by a Taunts name; for example,
            /// "Cass" plus Cry gives "CassCry". Being static, the table is filled once and kept for
            /// the life of the process.
            /// </summary>
            public static Dictionary<string, Taunt> nameAndTauntToTaunt = new Dictionary<string, Taunt>();
            /// <summary>
            /// Fills the table only when it is empty, so calling this again adds nothing, and the
            /// Taunt it creates is discarded by its caller. Several names share one cue; for
            /// example, PelverenTaunt, PelverenCry and PelverenHappy all play "Pelveren 11". That
            /// is why the name, rather than the cue, is what crosses the network.
            /// </summary>
            public Taunt()
            {
                if (nameAndTauntToTaunt.Count < 1)
                {
                    // Each character contributes one entry per Taunts member. If a Taunts member
                    // were missing for some prefix, the indexer in addTaunt and getTaunt would
                    // throw KeyNotFoundException for it.
                    nameAndTauntToTaunt.Add("PelverenTaunt", new Taunt("PelverenTaunt", "pelveren", "Pelveren 11"));
                    nameAndTauntToTaunt.Add("PelverenEcstatic", new Taunt("PelverenEcstatic", "pelveren", "Pelveren 4"));
                    nameAndTauntToTaunt.Add("PelverenCheer", new Taunt("PelverenCheer", "pelveren", "Pelveren 5"));
                    nameAndTauntToTaunt.Add("PelverenLaugh", new Taunt("PelverenLaugh", "pelveren", "Pelveren 5"));
                    nameAndTauntToTaunt.Add("PelverenCry", new Taunt("PelverenCry", "pelveren", "Pelveren 11"));
                    nameAndTauntToTaunt.Add("PelverenHappy", new Taunt("PelverenHappy", "pelveren", "Pelveren 11"));
           
                    nameAndTauntToTaunt.Add("PelverenAngry", new Taunt("PelverenAngry", "pelveren", "Pelveren 14"));
                    nameAndTauntToTaunt.Add("PelverenPanic", new Taunt("PelverenPanic", "pelveren", "Pelveren 14"));
           
                    nameAndTauntToTaunt.Add("PelverenDisoriented", new Taunt("PelverenDisoriented", "pelveren", "Pelveren 15"));
           
                    nameAndTauntToTaunt.Add("PelverenDefeated", new Taunt("PelverenDefeated", "pelveren", "Pelveren 16"));
            
                    nameAndTauntToTaunt.Add("PelverenMissionStart", new Taunt("PelverenMissionStart", "pelveren", "Pelveren 11"));
                    nameAndTauntToTaunt.Add("PelverenBigWin", new Taunt("PelverenBigWin", "pelveren", "Pelveren 18"));
             
                    nameAndTauntToTaunt.Add("PelverenWin", new Taunt("PelverenWin", "pelveren", "Pelveren 18"));
                    nameAndTauntToTaunt.Add("PelverenLose", new Taunt("PelverenLose", "pelveren", "Pelveren 19"));


                    // Cassandra's entries use the key prefix "Cass" and the lower-case group
                    // "cass".
                    nameAndTauntToTaunt.Add("CassTaunt", new Taunt("CassTaunt", "cass", "Cass EasySetting"));
                    nameAndTauntToTaunt.Add("CassEcstatic", new Taunt("CassEcstatic", "cass", "Cass EasySetting"));
                    nameAndTauntToTaunt.Add("CassCheer", new Taunt("CassCheer", "cass", "Cass 5"));
                    nameAndTauntToTaunt.Add("CassLaugh", new Taunt("CassLaugh", "cass", "Cass 5"));
                    nameAndTauntToTaunt.Add("CassCry", new Taunt("CassCry", "cass", "Cass 6"));
                    nameAndTauntToTaunt.Add("CassHappy", new Taunt("CassHappy", "cass", "Cass 7"));
                    nameAndTauntToTaunt.Add("CassAngry", new Taunt("CassAngry", "cass", "Cass 21"));
                    nameAndTauntToTaunt.Add("CassPanic", new Taunt("CassPanic", "cass", "Cass 15"));
                    nameAndTauntToTaunt.Add("CassDisoriented", new Taunt("CassDisoriented", "cass", "Cass 17"));
                    nameAndTauntToTaunt.Add("CassDefeated", new Taunt("CassDefeated", "cass", "Cass 16"));
                    nameAndTauntToTaunt.Add("CassMissionStart", new Taunt("CassMissionStart", "cass", "Cass EasySetting"));
                    nameAndTauntToTaunt.Add("CassBigWin", new Taunt("CassBigWin", "cass", "Cass 20"));
                    nameAndTauntToTaunt.Add("CassWin", new Taunt("CassWin", "cass", "Cass EasySetting"));
                    nameAndTauntToTaunt.Add("CassLose", new Taunt("CassLose", "cass", "Cass 22"));


                    nameAndTauntToTaunt.Add("SteveTaunt", new Taunt("SteveTaunt", "steve", "Steve 4"));
                    nameAndTauntToTaunt.Add("SteveEcstatic", new Taunt("SteveEcstatic", "steve", "Steve 4"));
                    nameAndTauntToTaunt.Add("SteveCheer", new Taunt("SteveCheer", "steve", "Steve 5"));
                    nameAndTauntToTaunt.Add("SteveLaugh", new Taunt("SteveLaugh", "steve", "Steve 5"));
                    nameAndTauntToTaunt.Add("SteveCry", new Taunt("SteveCry", "steve", "Steve 6"));
                    nameAndTauntToTaunt.Add("SteveHappy", new Taunt("SteveHappy", "steve", "Steve 13"));

                    nameAndTauntToTaunt.Add("SteveAngry", new Taunt("SteveAngry", "steve", "Steve 14"));
                    nameAndTauntToTaunt.Add("StevePanic", new Taunt("StevePanic", "steve", "Steve 15"));

                    nameAndTauntToTaunt.Add("SteveDisoriented", new Taunt("SteveDisoriented", "steve", "Steve 16"));

                    nameAndTauntToTaunt.Add("SteveDefeated", new Taunt("SteveDefeated", "steve", "Steve 17"));

                    nameAndTauntToTaunt.Add("SteveMissionStart", new Taunt("SteveMissionStart", "steve", "Steve 21"));
                    nameAndTauntToTaunt.Add("SteveBigWin", new Taunt("SteveBigWin", "steve", "Steve 20"));

                    nameAndTauntToTaunt.Add("SteveWin", new Taunt("SteveWin", "steve", "Steve Napalm"));
                    nameAndTauntToTaunt.Add("SteveLose", new Taunt("SteveLose", "steve", "Steve 22"));



                    
                    nameAndTauntToTaunt.Add("JohnTaunt", new Taunt("JohnTaunt", "john", "John 3"));
                    nameAndTauntToTaunt.Add("JohnEcstatic", new Taunt("JohnEcstatic", "john", "John 4"));
                    nameAndTauntToTaunt.Add("JohnCheer", new Taunt("JohnCheer", "john", "John 5"));
                    nameAndTauntToTaunt.Add("JohnLaugh", new Taunt("JohnLaugh", "john", "John 5"));

                    nameAndTauntToTaunt.Add("JohnCry", new Taunt("JohnCry", "john", "John 6"));
                    nameAndTauntToTaunt.Add("JohnHappy", new Taunt("JohnHappy", "john", "John 4"));

                    nameAndTauntToTaunt.Add("JohnAngry", new Taunt("JohnAngry", "john", "John 15"));
                    nameAndTauntToTaunt.Add("JohnPanic", new Taunt("JohnPanic", "john", "John 21"));

                    nameAndTauntToTaunt.Add("JohnDisoriented", new Taunt("JohnDisoriented", "john", "John 16"));

                    nameAndTauntToTaunt.Add("JohnDefeated", new Taunt("JohnDefeated", "john", "John 17"));

                    nameAndTauntToTaunt.Add("JohnMissionStart", new Taunt("JohnMissionStart", "john", "John 17"));
                    nameAndTauntToTaunt.Add("JohnBigWin", new Taunt("JohnBigWin", "john", "John 20"));

                    nameAndTauntToTaunt.Add("JohnWin", new Taunt("JohnWin", "john", "John 20"));
                    nameAndTauntToTaunt.Add("JohnLose", new Taunt("JohnLose", "john", "John 21"));


                    nameAndTauntToTaunt.Add("ScientistTaunt", new Taunt("ScientistTaunt", "scientist", "Scientist LoseWithZero"));
                    nameAndTauntToTaunt.Add("ScientistEcstatic", new Taunt("ScientistEcstatic", "scientist", "Scientist 12"));
                    nameAndTauntToTaunt.Add("ScientistCheer", new Taunt("ScientistCheer", "scientist", "Scientist 12"));
                    nameAndTauntToTaunt.Add("ScientistLaugh", new Taunt("ScientistLaugh", "scientist", "Scientist 12"));
                    nameAndTauntToTaunt.Add("ScientistCry", new Taunt("ScientistCry", "scientist", "Scientist 6"));
                    nameAndTauntToTaunt.Add("ScientistHappy", new Taunt("ScientistHappy", "scientist", "Scientist LoseWithZero"));

                    nameAndTauntToTaunt.Add("ScientistAngry", new Taunt("ScientistAngry", "scientist", "Scientist 14"));
                    nameAndTauntToTaunt.Add("ScientistPanic", new Taunt("ScientistPanic", "scientist", "Scientist 15"));

                    nameAndTauntToTaunt.Add("ScientistDisoriented", new Taunt("ScientistDisoriented", "scientist", "Scientist 16"));

                    nameAndTauntToTaunt.Add("ScientistDefeated", new Taunt("ScientistDefeated", "scientist", "Scientist 17"));

                    nameAndTauntToTaunt.Add("ScientistMissionStart", new Taunt("ScientistMissionStart", "scientist", "Scientist 18"));
                    nameAndTauntToTaunt.Add("ScientistBigWin", new Taunt("ScientistBigWin", "scientist", "Scientist 19"));

                    nameAndTauntToTaunt.Add("ScientistWin", new Taunt("ScientistWin", "scientist", "Scientist 20"));
                    nameAndTauntToTaunt.Add("ScientistLose", new Taunt("ScientistLose", "scientist", "Scientist 21"));

                    // Captive Zero's entries use the short prefix "Zero", while their cue names
                    // keep the full "Captive Zero" form.
                    nameAndTauntToTaunt.Add("ZeroTaunt", new Taunt("ZeroTaunt", "zero", "Captive Zero 7"));
                    nameAndTauntToTaunt.Add("ZeroEcstatic", new Taunt("ZeroEcstatic", "zero", "Captive Zero 4"));

                    nameAndTauntToTaunt.Add("ZeroCheer", new Taunt("ZeroCheer", "zero", "Captive Zero 5"));
                    nameAndTauntToTaunt.Add("ZeroLaugh", new Taunt("ZeroLaugh", "zero", "Captive Zero 5"));

                    nameAndTauntToTaunt.Add("ZeroCry", new Taunt("ZeroCry", "zero", "Captive Zero 6"));
                    nameAndTauntToTaunt.Add("ZeroHappy", new Taunt("ZeroHappy", "zero", "Captive Zero 13"));

                    nameAndTauntToTaunt.Add("ZeroAngry", new Taunt("ZeroAngry", "zero", "Captive Zero 14"));
                    nameAndTauntToTaunt.Add("ZeroPanic", new Taunt("ZeroPanic", "zero", "Captive Zero 15"));

                    nameAndTauntToTaunt.Add("ZeroDisoriented", new Taunt("ZeroDisoriented", "zero", "Captive Zero 18"));

                    nameAndTauntToTaunt.Add("ZeroDefeated", new Taunt("ZeroDefeated", "zero", "Captive Zero 17"));

                    nameAndTauntToTaunt.Add("ZeroMissionStart", new Taunt("ZeroMissionStart", "zero", "Captive Zero 19"));
                    nameAndTauntToTaunt.Add("ZeroBigWin", new Taunt("ZeroBigWin", "zero", "Captive Zero 20"));

                    nameAndTauntToTaunt.Add("ZeroWin", new Taunt("ZeroWin", "zero", "Captive Zero 21"));
                    nameAndTauntToTaunt.Add("ZeroLose", new Taunt("ZeroLose", "zero", "Captive Zero 22"));



                }
            }
        }

        /// <summary>
        /// Member names are joined verbatim onto dictionary keys via ToString, so renaming one
        /// requires renaming every matching key in the table.
        /// </summary>
        public enum Taunts
        {
            Taunt,
            Ecstatic,
            Cheer,
            Laugh,
            Cry,
            Happy,
            Angry,
            Panic, 
            Disoriented, 
            Defeated,
            MissionStart,
            BigWin,
            Win,
            Lose
        }

        /// <summary>
        /// This is the playback queue: index 0 is the taunt playing or about to play. It holds both
        /// local and received taunts.
        /// </summary>
        private List<Taunt> TauntQueue = new List<Taunt>();
        /// <summary>
        /// Holds taunts added locally since the last write; write sends them and then empties the
        /// list.
        /// </summary>
        private List<Taunt> SendTauntQueue = new List<Taunt>();


   
        /// <summary>
        /// Constructing the manager is what populates the static taunt table.
        /// </summary>
        public TauntNetworking()
        {
            new Taunt();

        }
        public static TauntNetworking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TauntNetworking();
                
                }

                return _instance;
            }
        }
    
        public void playAll()
        {
    
        }

        
        
        /// <summary>
        /// The wire format is an Int32 count followed by that many strings, as produced by write. A
        /// name not in the table is logged and skipped, but its string is still consumed, so the
        /// reader stays aligned with the rest of the packet. Received taunts go only to the
        /// playback queue, so they are not sent back on the next write.
        /// </summary>
        public void read()
        {

            int numOfPacketsRead = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
            for (int i = 0; i < numOfPacketsRead; i++)
            {
                string tauntName = TalbeRix.NetworkingGlobals.packetReader.ReadString();
                Taunt receivedTaunt;
                if (tauntName == null || !Taunt.nameAndTauntToTaunt.TryGetValue(tauntName, out receivedTaunt))
                {
                    debugGUI.Instance.log("TauntNetworking", "unknown sound" + tauntName);
                    continue;
                }
                TauntQueue.Add(receivedTaunt);
                debugGUI.Instance.log("TauntNetworking", "read sound" + tauntName);
                
            }
        }

        //Get taunts based on the Characters Name

        public void addTaunt(Lordato.Globals.Characters.CharacterNames charName, TauntNetworking.Taunts _taunt)
        {
            // Maps the character to its key prefix (Gertrude uses "Pelveren", CaptiveZero uses
            // "Zero") and queues the taunt for both sending and local playback. A character not
            // listed leaves the prefix empty, so the lookup of, say, "Win" finds no key and the
            // indexer throws KeyNotFoundException.
            debugGUI.Instance.log("TauntNetworking", "init sound" + charName + _taunt);
            string charString = "";
            switch (charName)
            {
                case Lordato.Globals.Characters.CharacterNames.Gertrude:
                    {
                        charString = "Pelveren";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Cassandra:
                    {
                        charString = "Cass";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Steve:
                    {
                        charString = "Steve";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.John:
                    {
                        charString = "John";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.CaptiveZero:
                    {
                        charString = "Zero";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Scientist:
                    {
                        charString = "Scientist";
                        break;
                    }
            }
            // For example, Cassandra with Angry gives the key "CassAngry", whose cue is "Cass 21".
            this.addTaunt(Taunt.nameAndTauntToTaunt[charString + _taunt.ToString()], true); //true it writes to network
        }

        /// <summary>
        /// Builds the key the same way as addTaunt but only returns the shared table entry, without
        /// queueing it. For example, Steve with Win returns the entry whose cue is "Steve Napalm".
        /// </summary>
        public Taunt getTaunt(Lordato.Globals.Characters.CharacterNames charName, TauntNetworking.Taunts _taunt)
        {
            string charString = "";
            switch (charName)
            {
                case Lordato.Globals.Characters.CharacterNames.Gertrude:
                    {
                        charString = "Pelveren";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Cassandra:
                    {
                        charString = "Cass";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Steve:
                    {
                        charString = "Steve";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.John:
                    {
                        charString = "John";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.CaptiveZero:
                    {
                        charString = "Zero";
                        break;
                    }
                case Lordato.Globals.Characters.CharacterNames.Scientist:
                    {
                        charString = "Scientist";
                        break;
                    }
            }
            return Taunt.nameAndTauntToTaunt[charString + _taunt.ToString()];
        }

        /// <summary>
        /// Puts the taunt on the outgoing queue and then on the local playback queue, so the sender
        /// hears it too.
        /// </summary>
        public void addTaunt(Taunt newTaunt, bool writeToNetwork)
        {

            SendTauntQueue.Add(newTaunt);
            this.addTaunt(newTaunt);
        }

        /// <summary>
        /// Playback only; nothing is sent.
        /// </summary>
        public void addTaunt(Taunt newTaunt)
        {

            TauntQueue.Add(newTaunt);
        }

        /// <summary>
        /// Besides sending, each call advances playback by one step through checkList, so taunts
        /// only start and finish while write keeps being called. Writing the count first lets read
        /// know how many names follow. Clearing afterwards keeps each taunt from being sent twice.
        /// </summary>
        public void write()
        {

            int packetCount = SendTauntQueue.Count;
            TalbeRix.NetworkingGlobals.packetWriter.Write(packetCount);
            for (int i = 0; i < packetCount; i++)
            {
                //write all the local packets we've added to the packet file
                TalbeRix.NetworkingGlobals.packetWriter.Write(SendTauntQueue[i].Name);
                debugGUI.Instance.log("TauntNetworking", "wroteSound" + SendTauntQueue[i].Name);
            }
            this.SendTauntQueue.Clear();

            this.checkList();

        }
        public void kill()
        {
            // Drops the head entry's cue reference. Because entries are static and shared, this
            // stops a later instance from seeing that taunt as already started.
            if (TauntQueue.Count > 0) TauntQueue[0].audio = null;
            _instance = null;
        }

        /// <summary>
        /// Works only on the head of the queue, one step per call. A head with no cue is started,
        /// and a head whose cue has stopped or been disposed is cleared and removed. The next entry
        /// is therefore started on the following call, not in the same one. For example, with [A,
        /// B] queued, successive calls play A, wait while A sounds, remove A, then play B.
        /// </summary>
        void checkList()
        {
            if (TauntQueue.Count > 0)
            {
                if (TauntQueue[0].audio == null)
                {
                    // SoundManager plays the cue from the entry's group, and later calls poll the
                    // returned Cue to see when it ends.
                    TauntQueue[0].audio = SoundManager.Instance.PlaySound(TauntQueue[0].Group, TauntQueue[0].Cue);
                    debugGUI.Instance.log("TauntNetworking", "Played sound" + TauntQueue[0].Group + TauntQueue[0].Cue);

                }
                else if (TauntQueue[0].audio.IsStopped || TauntQueue[0].audio.IsDisposed)
                {
                    debugGUI.Instance.log("TauntNetworking", "stopping sound" + TauntQueue[0].Group + TauntQueue[0].Cue);

                    TauntQueue[0].audio = null;
                    TauntQueue.RemoveAt(0);


                }
            }
        }


    }
}
