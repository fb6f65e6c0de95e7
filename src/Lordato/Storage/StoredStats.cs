/*
 * Holds the player's saved statistics: lifetime counters, multiplayer results and character picks,
 * best and shortest game records, volume settings, and one Level record per level for campaign,
 * challenge and multiplayer. The XmlElement attributes make each list serialize as repeated Level
 * elements. On a new save, firstTimeInit must run to fill the lists, which otherwise start empty.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.GameUtil;

namespace Lordato.Storage
{
    public class StoredStats
    {
        #region Constructors
        /// <summary>
        /// A public parameterless constructor lets XmlSerializer create the object when loading.
        /// </summary>
        public StoredStats()
        {
        }
        #endregion
        #region Member Variables
        //micellaneous/not specific to a game mode.
        public int BlocksDestroyed = 0;

        public int BalloonsCreated = 0;
        public int GravitySpinner = 0;
        public int Explosions = 0;
        public int BlackHoles = 0;
        public int BottleCaps = 0;
        public int TimeSlowDowns = 0;
        
        //Multiplayer only counters
        public int MultiWins = 0;
        public int MultiLoses = 0;
        public int MultiGames = 0;
        public int MultiDNF = 0;
        public int MultiAvgScore = 0;

        public int PickedPelverenAvatar = 0;
        public int PickedPelverenAlly = 0;
        public int PickedCassAvatar = 0;
        public int PickedCassAlly = 0;
        public int PickedScientistAvatar = 0;
        public int PickedScientistAlly = 0;
        public int PickedSteveAvatar = 0;
        public int PickedSteveAlly = 0;
        public int PickedCaptiveAvatar = 0;
        public int PickedCaptiveAlly = 0;
        public int PickedJohnAvatar = 0;
        public int PickedJohnAlly = 0;


        public float ShortestGame = 0;
        public float ShortestGameWon = 0;
        public float ShortestGameLost = 0;
        public float HighestMultiScoringMatch = 0;
        public float HighestScoringCampaign = 0;
        public int HighestScoringChallenge = 0;

        /// <summary>
        /// Volumes start at full, 1.0.
        /// </summary>
        public float EffectsVolume = 1.0f;
        public float MusicVolume = 1.0f;
        public float DialogVolume = 1.0f;
        
        public float LongestGameWon = 60F;//lowest time is 1 minute, e.g. time stamp when normalnalized for games in seconds. E.g. 1 is 1 second, 60 is 1 minute.

        /// <summary>
        /// One level's record; LevelTag ties it to its level and is set by firstTimeInit.
        /// </summary>
        public class Level
        {
            public Level()
            {
            }
            public int LevelTag;
            public bool Unlocked = true;
            public int HighScore = 0;
            public int AvgScore = 0;
            public float FastestTime = 0;
            /// <summary>
            /// Slowest-time fields start at 60 seconds, matching the one-minute floor described for
            /// LongestGameWon.
            /// </summary>
            public float SlowestTime = 60F;
            public int Losses = 0;
            public int Wins = 0;
            public float FastestLost = 0;
            public float SlowestLosss = 60F;
            public int PointScoringGames = 0;
        }

        /// <summary>
        /// The capacity only reserves room; the list holds no levels until firstTimeInit or loading
        /// fills it.
        /// </summary>
        private List<Level> _challengeLevels = new List<Level>(42);
        [System.Xml.Serialization.XmlElement( Type=typeof(Level))]
        public List<Level> ChallengeLevels
        {
	        get { return _challengeLevels;}
	        set { _challengeLevels = value;}
        }

        private List<Level> _campLevels = new List<Level>(12);
        [System.Xml.Serialization.XmlElement(Type=typeof(Level))]
        public List<Level> CampLevels
        {
            get { return _campLevels; }
            set { _campLevels = value; }
        }

        private List<Level> _multiLevels = new List<Level>(42);
        [System.Xml.Serialization.XmlElement(Type = typeof(Level))]
        public List<Level> MultiLevels
        {
            get { return _multiLevels; }
            set { _multiLevels = value; }
        }
        #endregion

        /// <summary>
        /// Replaces all three lists, discarding any existing records, with 12 campaign, 42
        /// challenge and 42 multiplayer levels.
        /// </summary>
        public static void firstTimeInit(StoredStats stats)
        {
            int campNumLevels = 12;
            int challengeNumLevels = 42;
            int multiNumLevels = 42;
            
            stats.CampLevels = new List<Level>(campNumLevels);
            stats.ChallengeLevels = new List<Level>(challengeNumLevels);
            stats.MultiLevels = new List<Level>(multiNumLevels);

            for (int i = 0; i < campNumLevels; i++)
            {
                stats.CampLevels.Add(new Level());
                // Tags are one-based: index 0 gets tag 1, and campaign index 11 gets tag 12.
                stats.CampLevels[i].LevelTag = i + 1;
            }
            for (int i = 0; i < challengeNumLevels; i++)
            {
                stats.ChallengeLevels.Add(new Level());
                stats.ChallengeLevels[i].LevelTag = i + 1;
            }
            for (int i = 0; i < multiNumLevels; i++)
            {
                stats.MultiLevels.Add(new Level());
                stats.MultiLevels[i].LevelTag = i + 1;
            }
        }

    }
}
