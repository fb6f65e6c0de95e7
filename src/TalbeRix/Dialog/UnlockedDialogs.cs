/*
 * Holds which dialogs are unlocked, as sixteen true/false flags for each of ten levels. All flags
 * start false, and nothing in here changes them, so any unlocking is done by code that writes the
 * public fields directly.
 */
using GarageGames.Torque.T2D;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.XNA;

using Microsoft.Xna.Framework;
using StarterGame2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GUI;
using Lordato.Globals;

namespace TalbeRix.Dialog
{
    public class UnlockedDialogs
    {
        /// <summary>
        /// The flags index0 to index15 are plain fields rather than an array, so each dialog is
        /// reached by its field name, not by a numeric index.
        /// </summary>
        public class SixteenDialogs
        {
            //used in 10 different levels


            public bool index0;
            public bool index1;
            public bool index2;
            public bool index3;
            public bool index4;
            public bool index5;
            public bool index6;
            public bool index7;
            public bool index8;
            public bool index9;
            public bool index10;
            public bool index11;
            public bool index12;
            public bool index13;
            public bool index14;
            public bool index15;
        }
        /// <summary>
        /// Every level gets its own instance, created with the object, so none of level1 to level10
        /// is null after construction.
        /// </summary>
        public SixteenDialogs level1 = new SixteenDialogs();
        public SixteenDialogs level2 = new SixteenDialogs();
        public SixteenDialogs level3 = new SixteenDialogs();
        public SixteenDialogs level4 = new SixteenDialogs();
        public SixteenDialogs level5 = new SixteenDialogs();
        public SixteenDialogs level6 = new SixteenDialogs();
        public SixteenDialogs level7 = new SixteenDialogs();
        public SixteenDialogs level8 = new SixteenDialogs();
        public SixteenDialogs level9 = new SixteenDialogs();
        public SixteenDialogs level10 = new SixteenDialogs();
    }
   
}
