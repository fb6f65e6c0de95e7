/*
 * Holds the game's character lookup tables and per-character physics settings. Constructing
 * Characters fills shared static dictionaries. They map name strings and CharacterNames values to
 * portrait frame indexes, each named character to a Character subclass instance and to an active
 * template name, and expression labels to image frames. Character defines friction, bounce and
 * gravity presets, and each subclass picks one of each plus its own BaseMultiplier in its
 * constructor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lordato.Dialog;

namespace Lordato.Globals
{
    public class Characters
    {
        /// <summary>
        /// The tables are static and filled with Dictionary.Add, so this constructor may run only
        /// once per process; a second instance would throw on the first duplicate key.
        /// </summary>
        public Characters()
        {
            CharacterFrameIndexes.Add("Gertrude", 0);
            CharacterFrameIndexes.Add("Cassandra", 1);
            CharacterFrameIndexes.Add("John", 2);
            CharacterFrameIndexes.Add("Steve", 3);
            CharacterFrameIndexes.Add("Scientist", 4);
            // Both spellings map to frame 5, so either form of the name finds the same frame.
            CharacterFrameIndexes.Add("CaptiveZero", 5);
            CharacterFrameIndexes.Add("Captive Zero", 5);

            CharacterFrameIndexes2.Add(CharacterNames.Gertrude, 0);
            CharacterFrameIndexes2.Add(CharacterNames.Cassandra, 1);
            CharacterFrameIndexes2.Add(CharacterNames.John, 2);
            CharacterFrameIndexes2.Add(CharacterNames.Steve, 3);
            CharacterFrameIndexes2.Add(CharacterNames.Scientist, 4);
            CharacterFrameIndexes2.Add(CharacterNames.CaptiveZero, 5);
            // None gets frame 6 here but has no entry in nameToClass or nameToActiveTemplate, so
            // indexing those with None throws KeyNotFoundException.
            CharacterFrameIndexes2.Add(CharacterNames.None, 6);

            // One shared instance per character: every lookup returns the same object, so changing
            // its fields affects all later readers.
            Characters.nameToClass.Add(CharacterNames.Gertrude, new Gertrude());
            Characters.nameToClass.Add(CharacterNames.Cassandra, new Cassandra());
            Characters.nameToClass.Add(CharacterNames.John, new John());
            Characters.nameToClass.Add(CharacterNames.CaptiveZero, new CaptiveZero());
            Characters.nameToClass.Add(CharacterNames.Steve, new Steve());
            Characters.nameToClass.Add(CharacterNames.Scientist, new Scientist());

            Characters.nameToActiveTemplate.Add(CharacterNames.Steve, "SteveActiveTemplate");
            Characters.nameToActiveTemplate.Add(CharacterNames.Cassandra, "CassActiveTemplate");
            Characters.nameToActiveTemplate.Add(CharacterNames.John, "JohnActiveTemplate");
            Characters.nameToActiveTemplate.Add(CharacterNames.Scientist, "ScientistActiveTemplate");
            Characters.nameToActiveTemplate.Add(CharacterNames.Gertrude, "GertrudeActiveTemplate");
            Characters.nameToActiveTemplate.Add(CharacterNames.CaptiveZero, "CaptiveZeroActiveTemplate");

            // Several labels share a frame: PelverenHappy and PelverenNormal both give 0, and
            // CassDistracted and CassNormal both give 5, so 32 labels cover frames 0 to 29.
            imageDescriptToImageFrame.Add("PelverenHappy", 0);
            imageDescriptToImageFrame.Add("PelverenNormal", 0);
            imageDescriptToImageFrame.Add("PelverenThought", 1);
            imageDescriptToImageFrame.Add("PelverenEnthus", 2);
            imageDescriptToImageFrame.Add("PelverenDrunk", 3);
            imageDescriptToImageFrame.Add("PelverenPain", 4);
            imageDescriptToImageFrame.Add("CassDistracted", 5);
            imageDescriptToImageFrame.Add("CassNormal", 5);
            imageDescriptToImageFrame.Add("CassBubbly", 6);
            imageDescriptToImageFrame.Add("CassOooh", 7);
            imageDescriptToImageFrame.Add("CassPanick", 8);
            imageDescriptToImageFrame.Add("CassDissapoint", 9);
            imageDescriptToImageFrame.Add("JohnAmused", 10);
            imageDescriptToImageFrame.Add("JohnNormal", 11);
            imageDescriptToImageFrame.Add("JohnWarn", 12);
            imageDescriptToImageFrame.Add("JohnKickass", 13);
            imageDescriptToImageFrame.Add("JohnTired", 14);
            imageDescriptToImageFrame.Add("SteveNormal", 15);
            imageDescriptToImageFrame.Add("SteveSuave", 16);
            imageDescriptToImageFrame.Add("SteveHellya", 17);
            imageDescriptToImageFrame.Add("SteveWary", 18);
            imageDescriptToImageFrame.Add("SteveDamnit", 19);
            imageDescriptToImageFrame.Add("ScientistEnthus", 20);
            imageDescriptToImageFrame.Add("ScientistNormal", 21);
            imageDescriptToImageFrame.Add("ScientistThought", 22);
            imageDescriptToImageFrame.Add("ScientistFluster", 23);
            imageDescriptToImageFrame.Add("ScientistDefeat", 24);
            imageDescriptToImageFrame.Add("CaptvEnthus", 25);
            imageDescriptToImageFrame.Add("CaptvNormal", 26);
            imageDescriptToImageFrame.Add("CaptvThought", 27);
            imageDescriptToImageFrame.Add("CaptvFluster", 28);
            imageDescriptToImageFrame.Add("CaptvDefeat", 29);
        }

        /// <summary>
        /// Keys use the default case-sensitive string comparison, so lookups must match these
        /// spellings exactly.
        /// </summary>
        public static Dictionary<string, uint> CharacterFrameIndexes = new Dictionary<string, uint>();
        public static Dictionary<CharacterNames, uint> CharacterFrameIndexes2 = new Dictionary<CharacterNames, uint>();
        public static Dictionary<string, uint> CharacterExpressionIndexes = new Dictionary<string, uint>();

        public static Dictionary<CharacterNames, Character> nameToClass =  new Dictionary<CharacterNames, Character>();
        public static Dictionary<CharacterNames, string> nameToActiveTemplate = new Dictionary<CharacterNames, string>();

        public static Dictionary<string, uint> imageDescriptToImageFrame = new Dictionary<string, uint>();
        

        /// <summary>
        /// Declaration order fixes the underlying values (None is 0, Scientist is 6); these differ
        /// from the frame numbers in CharacterFrameIndexes2, for example John is 4 but maps to
        /// frame 2.
        /// </summary>
        public enum CharacterNames
        {
            None,
            Gertrude,
            Cassandra,
            CaptiveZero,
            John,
            Steve,
            Scientist
        }
    }

    /// <summary>
    /// Base physics profile. A subclass that sets nothing keeps Friction 0.2, Bounce 0.05, Gravity
    /// 10 and BaseMultiplier 0. Friction 0.2 and Gravity 10 lie outside the preset ranges, and
    /// Bounce 0.05 equals MediumBounce.
    /// </summary>
    public class Character
    {

        //* Ability *//

        // Override these

        public float BaseMultiplier;
        public float Friction = 0.2f;
        public float Bounce = 0.05f;
        /// <summary>
        /// Bounce presets rise from 0.012 to 0.1, and each subclass assigns one of them to Bounce.
        /// </summary>
        public const float SuperLowBounce = 0.012f;
        public const float LowBounce = 0.025f;
        public const float MediumBounce = 0.05f;
        public const float HighBounce = 0.075f;
        public const float SuperHighBounce = 0.1f;

        /// <summary>
        /// Friction presets rise from 0.025 to 0.15.
        /// </summary>
        public const float SuperLowFriction = 0.025f;
        public const float LowFriction = 0.05f;
        public const float MediumFriction = 0.1f;
        public const float HighFriction = 0.125f;
        public const float SuperHighFriction = 0.15f;

        public float Gravity = 10f; // 16 | 22* | 24 | 28 | 32
        public const float SuperLowGravity = 16.0f; //doesn't appear to be used
        public const float LowGravity = 22.0f;
        public const float MediumGravity = 24.0f;
        public const float HighGravity = 28.0f;
        public const float SuperHighGravity = 32.0f;



    }

    /// <summary>
    /// Highest friction (0.15) and the highest gravity of the six (28), with low bounce 0.025.
    /// </summary>
    public class Gertrude : Character
    {
        public Gertrude()
            : base()
        {
            this.Friction = Character.SuperHighFriction;
            this.Bounce = Character.LowBounce;
            this.Gravity = Character.HighGravity;
            this.BaseMultiplier = 1.2f;
        }
    }

    /// <summary>
    /// Highest bounce of the six, 0.1.
    /// </summary>
    public class Cassandra : Character
    {
        public Cassandra()
            : base()
        {
            this.Friction = Character.MediumFriction;
            this.Bounce = Character.SuperHighBounce;
            this.Gravity = Character.MediumGravity;
            this.BaseMultiplier = 1.2f;
        }
    }

    public class Steve : Character
    {
        public Steve()
            : base()
        {
            this.Friction = HighFriction;
            this.Bounce = HighBounce;
            this.Gravity = Character.MediumGravity;
            this.BaseMultiplier = 1.1f;
        }
    }

    /// <summary>
    /// Largest BaseMultiplier of the six, 1.3, with every other setting at medium.
    /// </summary>
    public class John : Character
    {
        public John()
            : base()
        {
            this.Friction = Character.MediumFriction;
            this.Bounce = Character.MediumBounce;
            this.Gravity = Character.MediumGravity;
            this.BaseMultiplier = 1.3f;
        }
    }

    public class Scientist : Character
    {
        public Scientist()
            : base()
        {
            this.Friction = Character.MediumFriction;
            this.Bounce = Character.HighBounce;
            this.Gravity = Character.MediumGravity;
            this.BaseMultiplier = 1f;
        }
    }

    /// <summary>
    /// The only character on LowGravity (22), with the lowest bounce, 0.012.
    /// </summary>
    public class CaptiveZero : Character
    {
        public CaptiveZero()
            : base()
        {
            this.Friction = Character.HighFriction;
            this.Bounce = Character.SuperLowBounce;
            this.Gravity = Character.LowGravity;
            this.BaseMultiplier = 1f;
        }
    }
}
