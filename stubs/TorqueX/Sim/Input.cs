// Stand-in for the Torque X engine: input maps (stick and button bindings per device), the input manager with its
// stack of pushed maps and move managers. Each tick of the process list the
// manager reads the gamepads (XGamePadDevice.StateSource), calls the make/break delegate of the topmost map that
// binds a pressed or released button, and writes bound stick values into the move the tick objects get: the
// player's move for its control object, or a MoveManager's move for the objects given to ProcessList.SetMoveManager.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Util;

namespace GarageGames.Torque.Sim
{
    public enum MoveMapTypes { StickAnalogHorizontal, StickAnalogVertical }

    /// <summary>Holds the move that the stick bindings of its input maps fill.</summary>
    public partial class MoveManager
    {
        internal readonly Move Move = new Move();
    }

    public partial class InputMap
    {
        public delegate void MakeDelegate();
        public delegate void BreakDelegate();

        internal class MoveBinding { public int Device, Object, Index; public bool Vertical; }
        internal class CommandBinding { public int Device, Object; public MakeDelegate Make; public BreakDelegate Break; }

        internal readonly List<MoveBinding> Moves = new List<MoveBinding>();
        internal readonly List<CommandBinding> Commands = new List<CommandBinding>();
        /// <summary>The move that stick bindings fill when no MoveManager is set (a player's map fills the player's).</summary>
        internal Move PlayerMove;

        public MoveManager MoveManager { get; set; }

        internal Move TargetMove { get { return MoveManager != null ? MoveManager.Move : PlayerMove; } }

        /// <summary>Binds a stick axis to Sticks[moveIndex]; binding the same device object again replaces it.</summary>
        public void BindMove(int deviceNumber, int objectId, MoveMapTypes moveMapType, int moveIndex)
        {
            if (deviceNumber < 0) return;
            Moves.RemoveAll(b => b.Device == deviceNumber && b.Object == objectId);
            bool vertical = moveMapType == MoveMapTypes.StickAnalogVertical;
            Moves.Add(new MoveBinding { Device = deviceNumber, Object = objectId, Index = moveIndex, Vertical = vertical });
        }

        /// <summary>Binds a button's press (make) and release (break); either may be null. Binding again replaces.</summary>
        public void BindCommand(int deviceNumber, int objectId, MakeDelegate makeDelegate, BreakDelegate breakDelegate)
        {
            if (deviceNumber < 0) return;
            Commands.RemoveAll(b => b.Device == deviceNumber && b.Object == objectId);
            Commands.Add(new CommandBinding { Device = deviceNumber, Object = objectId, Make = makeDelegate, Break = breakDelegate });
        }

        public InputMap CloneInputMap()
        {
            InputMap map = new InputMap { MoveManager = MoveManager, PlayerMove = PlayerMove };
            map.Moves.AddRange(Moves);
            map.Commands.AddRange(Commands);
            return map;
        }

        internal CommandBinding FindCommand(int device, int obj) { return Commands.Find(b => b.Device == device && b.Object == obj); }
        internal bool UsesDevice(int device) { return Moves.Exists(b => b.Device == device) || Commands.Exists(b => b.Device == device); }
    }

    public partial class InputManager
    {
        static InputManager _instance = new InputManager();
        public static InputManager Instance { get { return _instance; } }

        internal readonly List<InputMap> InputMaps = new List<InputMap>();
        readonly int[] _lastButtons = new int[4];   // per pad, the button bits seen at the last poll
        readonly Dictionary<TorqueObject, MoveManager> _moveManagers = new Dictionary<TorqueObject, MoveManager>();
        long _polledTick = -1;

        InputManager()
        {
            // Polls once per tick, before the first tick object asks for its move (or in the engine pass if none does).
            ProcessList.MoveFor = obj => { _PollOncePerTick(); return _MoveOf(obj); };
            ProcessList.EngineTick += dt => _PollOncePerTick();
        }

        /// <summary>"gamepad0".."gamepad3" are devices 0..3 (XNA's four pads always exist); other names give -1.</summary>
        public int FindDevice(string name)
        {
            if (name == null || name.Length != 8 || !name.StartsWith("gamepad", StringComparison.OrdinalIgnoreCase)) return -1;
            return name[7] >= '0' && name[7] <= '3' ? name[7] - '0' : -1;
        }

        /// <summary>Puts the map on top of the stack: it gets first the input it binds.</summary>
        public void PushInputMap(InputMap map) { lock (InputMaps) { InputMaps.Remove(map); InputMaps.Add(map); } }
        internal void PopInputMap(InputMap map) { lock (InputMaps) InputMaps.Remove(map); }

        /// <summary>Drops every pushed map and move manager (a fresh start; tests call it first).</summary>
        public void Clear() { lock (InputMaps) { InputMaps.Clear(); _moveManagers.Clear(); } }

        internal void SetMoveManager(TorqueObject obj, MoveManager mm) { if (obj != null) lock (InputMaps) _moveManagers[obj] = mm; }
        internal void ClearMoveManagers() { lock (InputMaps) _moveManagers.Clear(); }

        Move _MoveOf(TorqueObject obj)
        {
            if (obj == null) return null;
            MoveManager mm;
            lock (InputMaps)
                if (_moveManagers.TryGetValue(obj, out mm) && mm != null) return mm.Move;
            return PlayerManager.Instance.MoveOf(obj);
        }

        void _PollOncePerTick()
        {
            long tick = ProcessList.Instance.TickCount;
            if (tick == _polledTick) return;
            _polledTick = tick;
            Poll();
        }

        /// <summary>Reads the pads that some pushed map binds: delegates for changed buttons, then stick values (where
        /// several pads feed one move, the stick deflected most wins).</summary>
        internal void Poll()
        {
            List<InputMap> maps = TorqueUtil.Snapshot(InputMaps);
            maps.Reverse(); // topmost first
            GamePadState?[] states = new GamePadState?[_lastButtons.Length];
            for (int dev = 0; dev < _lastButtons.Length; dev++)
            {
                if (!maps.Exists(m => m.UsesDevice(dev))) continue;
                GamePadState state = XGamePadDevice.StateSource(dev);
                states[dev] = state;
                int now = XGamePadDevice.ButtonBits(state), changed = now ^ _lastButtons[dev];
                _lastButtons[dev] = now;
                for (int bit = 1; bit <= (int)XGamePadDevice.GamePadObjects.Y; bit <<= 1)
                {
                    if ((changed & bit) == 0) continue;
                    InputMap.CommandBinding cmd = null;
                    foreach (InputMap m in maps)
                        if ((cmd = m.FindCommand(dev, bit)) != null) break;
                    if (cmd == null) continue;
                    if ((now & bit) != 0) { if (cmd.Make != null) cmd.Make(); }
                    else if (cmd.Break != null) cmd.Break();
                }
            }
            HashSet<long> seen = new HashSet<long>();
            Dictionary<Tuple<Move, int, bool>, float> values = new Dictionary<Tuple<Move, int, bool>, float>();
            foreach (InputMap m in maps)
                foreach (InputMap.MoveBinding b in m.Moves)
                {
                    if (b.Device >= states.Length || states[b.Device] == null || !seen.Add(((long)b.Device << 32) | (uint)b.Object)) continue;
                    if (m.TargetMove == null || b.Index >= Move.MaxSticks) continue;
                    Tuple<Move, int, bool> key = Tuple.Create(m.TargetMove, b.Index, b.Vertical);
                    float v = XGamePadDevice.AxisValue(states[b.Device].Value, b.Object), old;
                    if (!values.TryGetValue(key, out old) || Math.Abs(v) > Math.Abs(old)) values[key] = v;
                }
            foreach (KeyValuePair<Tuple<Move, int, bool>, float> kv in values)
                if (kv.Key.Item3) kv.Key.Item1.Sticks[kv.Key.Item2].Y = kv.Value;
                else kv.Key.Item1.Sticks[kv.Key.Item2].X = kv.Value;
        }
    }
}
