// Stand-in for the Torque X engine: the Xbox gamepad device, the ids of its input objects and the reading of a
// pad's state (MonoGame's GamePad by default; tests feed states through StateSource).
using System;
using Microsoft.Xna.Framework.Input;

namespace GarageGames.Torque.Platform
{
    public partial class XGamePadDevice
    {
        public enum GamePadObjects
        {
            Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, Back = 32, LeftShoulder = 256, RightShoulder = 512,
            A = 1024, B = 2048, X = 4096, Y = 8192, LeftThumbX = 16384, LeftThumbY = 32768,
            RightThumbX = 1 << 20, RightThumbY = 1 << 21,
        }

        // The XNA button of each button bit, in bit order (1 is DPadUp ... 8192 is Y).
        static readonly Buttons[] _buttons =
        {
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.Start, Buttons.Back,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y,
        };

        static Func<int, GamePadState> _source;

        /// <summary>Gives pad i's state each tick: MonoGame's GamePad.GetState unless set (null restores that).</summary>
        public static Func<int, GamePadState> StateSource
        {
            get { return _source ?? (i => GamePad.GetState(i)); }
            set { _source = value; }
        }

        internal static int ButtonBits(GamePadState state)
        {
            int bits = 0;
            for (int i = 0; i < _buttons.Length; i++)
                if (state.IsButtonDown(_buttons[i])) bits |= 1 << i;
            return bits;
        }

        internal static float AxisValue(GamePadState state, int obj)
        {
            switch ((GamePadObjects)obj)
            {
                case GamePadObjects.LeftThumbX: return state.ThumbSticks.Left.X;
                case GamePadObjects.LeftThumbY: return state.ThumbSticks.Left.Y;
                default: return 0f;
            }
        }
    }
}
