/*
 * Checks two pieces of GUI input against the shared game: how a font is picked from box width and
 * text length, and how the menu controller passes pad 0's state on to the item it controls. The
 * font test only needs a cleared engine. The controller test routes pad 0 through
 * TheGame.StartWithPad and ticks the process list once per step. Its finally block always calls
 * EndWithPad, which removes the pad hook and resets the player id.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using Lordato.Globals;
using Lordato.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>One game (window and graphics device, under Xvfb) for the whole test process, made when first needed.</summary>
    public class GuiInputTests
    {
        [Fact]
        public void FontUtilsPicksALargerFontForAWiderBoxAndASmallerOneForALongerText()
        {
            // StartClean builds the game on first use before any font is asked for, then empties
            // the object database and the process list.
            TheGame.StartClean();
            int narrow = FontUtils.getBestFont(100f, "Warhead");
            int wide = FontUtils.getBestFont(200f, "Warhead");
            // This has the same width as the wide case but a longer text, so the pick must drop
            // below the wide one.
            int longer = FontUtils.getBestFont(200f, "Warhead, Medium Friction");

            // Only the narrow pick is pinned, to 9..49 inclusive; the other two are only compared
            // with it, so no exact font is fixed.
            Assert.InRange(narrow, 9, 49);
            Assert.True(wide > narrow);
            Assert.True(longer < wide);
        }

        /// <summary>
        /// Records, in order, the movement and A/B press and release calls it receives; every other
        /// member is empty and leaves no trace.
        /// </summary>
        class MenuItem : TalbeRix.Menu.IMenuControllable
        {
            public readonly List<string> Calls = new List<string>();
            public void moveLeft() { Calls.Add("moveLeft"); }
            public void moveRight() { Calls.Add("moveRight"); }
            public void moveDown() { Calls.Add("moveDown"); }
            public void moveUp() { Calls.Add("moveUp"); }
            public void stop() { }
            public void press() { Calls.Add("press"); }
            public void release() { Calls.Add("release"); }
            public void pressB() { Calls.Add("pressB"); }
            public void releaseB() { Calls.Add("releaseB"); }
            public void pressX() { }
            public void releaseX() { }
            public void pressBack() { }
            public void releaseBack() { }
            public void start() { }
            public void rBumperPress() { }
            public void rBumperRelease() { }
            public void lBumperPress() { }
            public void lBumperRelease() { }
            public void onUnPosses() { }
            public void onPosses() { }
        }

        [Fact]
        public void MenuControllerHandsTheGamepadAPressAndTheStickToTheItemItControls()
        {
            TheGame.StartWithPad();
            try
            {
                MenuItem item = new MenuItem();
                // The first tick runs with a neutral pad, so the item must not be called yet.
                TalbeRix.Menu.MenuController.Instance.Controllable = item;
                ProcessList.Instance.Tick(ProcessList.TickSeconds);
                Assert.Empty(item.Calls);

                Pad.Hold(Buttons.A);
                ProcessList.Instance.Tick(ProcessList.TickSeconds);
                Assert.Equal(new[] { "press" }, item.Calls);
                // Pushing the left stick fully left in the same state that lets go of A records
                // "release" before "moveLeft".
                Pad.State = new GamePadState(new Vector2(-1, 0), Vector2.Zero, 0, 0, new Buttons[0]);
                ProcessList.Instance.Tick(ProcessList.TickSeconds);
                Assert.Equal(new[] { "press", "release", "moveLeft" }, item.Calls);
            }
            finally
            {
                // Runs even when an assertion fails, so the pad hook never outlives this test.
                TheGame.EndWithPad();
            }
        }
    }
}
