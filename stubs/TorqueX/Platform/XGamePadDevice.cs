// Stand-in for the Torque X engine: the Xbox gamepad device and the ids of its input objects.
using System;

namespace GarageGames.Torque.Platform
{
    public partial class XGamePadDevice
    {
        public enum GamePadObjects
        {
            Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, Back = 32, LeftThumbButton = 64, RightThumbButton = 128,
            LeftShoulder = 256, RightShoulder = 512, A = 1024, B = 2048, X = 4096, Y = 8192,
            LeftThumbX = 16384, LeftThumbY = 32768, LeftTrigger = 65536, RightTrigger = 131072,
            RightThumbX = 1048576, RightThumbY = 2097152,
        }

        public XGamePadDevice(int playerIndex) { PlayerIndex = playerIndex; }
        public int PlayerIndex { get; private set; }
    }
}
