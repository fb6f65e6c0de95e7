// Stand-in for the Torque X engine: input maps (stick and button bindings per device), the input manager that
// holds the active maps, move managers and the gamepad object ids the game binds.
// Minimal in this pass: bindings are stored; polling MonoGame's GamePad each tick is part 3's work.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
    public enum MoveMapTypes { XAxis, YAxis, StickAnalogHorizontal, StickAnalogVertical, Button, Trigger }

    public partial class MoveManager
    {
    }

    public partial class InputMap
    {
        public delegate void MakeDelegate();
        public delegate void BreakDelegate();

        internal class MoveBinding { public int Device; public int Object; public MoveMapTypes Type; public int Index; }
        internal class CommandBinding { public int Device; public int Object; public MakeDelegate Make; public BreakDelegate Break; }

        internal readonly List<MoveBinding> Moves = new List<MoveBinding>();
        internal readonly List<CommandBinding> Commands = new List<CommandBinding>();

        public MoveManager MoveManager { get; set; }

        public void BindMove(int deviceNumber, int objectId, MoveMapTypes moveMapType, int moveIndex)
        {
            if (deviceNumber < 0) return;
            Moves.Add(new MoveBinding { Device = deviceNumber, Object = objectId, Type = moveMapType, Index = moveIndex });
        }

        public void BindCommand(int deviceNumber, int objectId, MakeDelegate makeDelegate, BreakDelegate breakDelegate)
        {
            if (deviceNumber < 0) return;
            Commands.Add(new CommandBinding { Device = deviceNumber, Object = objectId, Make = makeDelegate, Break = breakDelegate });
        }

        public void UnbindAll() { Moves.Clear(); Commands.Clear(); }

        public InputMap CloneInputMap()
        {
            InputMap map = new InputMap();
            map.MoveManager = MoveManager;
            map.Moves.AddRange(Moves);
            map.Commands.AddRange(Commands);
            return map;
        }
    }

    public partial class InputManager
    {
        static InputManager _instance = new InputManager();
        public static InputManager Instance { get { return _instance; } }

        internal readonly List<InputMap> InputMaps = new List<InputMap>();

        /// <summary>"gamepad0".."gamepad3" are devices 0..3, "keyboard" is 4; unknown names give -1.</summary>
        public int FindDevice(string name)
        {
            if (name == null) return -1;
            string n = name.ToLowerInvariant();
            if (n.StartsWith("gamepad") && n.Length == 8 && n[7] >= '0' && n[7] <= '3') return n[7] - '0';
            if (n == "keyboard") return 4;
            return -1;
        }

        public void PushInputMap(InputMap map) { lock (InputMaps) { InputMaps.Remove(map); InputMaps.Add(map); } }
        public void PopInputMap(InputMap map) { lock (InputMaps) InputMaps.Remove(map); }
        public void Clear() { lock (InputMaps) InputMaps.Clear(); }
    }

    /// <summary>Gamepad input object ids, the same bits as XGamePadDevice.GamePadObjects.</summary>
    public static class Inputs
    {
        public enum Input
        {
            DPAD_UP = 1, DPAD_DOWN = 2, DPAD_LEFT = 4, DPAD_RIGHT = 8,
            BUTTON_START = 16, BUTTON_BACK = 32, L_THUMB_BUTTON = 64, R_THUMB_BUTTON = 128,
            BUTTON_LB = 256, BUTTON_RB = 512, BUTTON_A = 1024, BUTTON_B = 2048, BUTTON_X = 4096, BUTTON_Y = 8192,
            L_THUMB_X = 16384, L_THUMB_Y = 32768, L_TRIGGER = 65536, R_TRIGGER = 131072,
            R_THUMB_X = 1048576, R_THUMB_Y = 2097152,
        }
    }
}
