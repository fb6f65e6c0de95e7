// Stand-in for the Torque X engine: the process list that ticks objects (ProcessTick then InterpolateTick),
// pauses IPauseable ones and deletes the objects marked for delete at the end of each tick.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
    public partial class ProcessList
    {
        static ProcessList _instance = new ProcessList();
        public static ProcessList Instance { get { return _instance; } }

        /// <summary>Length of one fixed tick, in seconds.</summary>
        public const float TickSeconds = 1f / 60f;

        class Entry { public TorqueObject Obj; public ITickObject Tick; }

        readonly object _sync = new object();
        readonly List<Entry> _entries = new List<Entry>();
        readonly List<TorqueObject> _deletes = new List<TorqueObject>();
        float _accumulated;

        /// <summary>While true, tick objects that are IPauseable are skipped; all others still tick.</summary>
        public bool IsPaused { get; set; }

        /// <summary>How many ticks have run (never reset, so once-a-tick work can tell ticks apart).</summary>
        public long TickCount { get; private set; }

        /// <summary>Engine passes run each tick after the tick objects (scene objects move, follow mounts, animate).</summary>
        internal static event Action<float> EngineTick;
        /// <summary>Gives the move for a tick object's owner (the input system sets it); null when none.</summary>
        internal static Func<TorqueObject, Move> MoveFor;

        /// <summary>Ticks the tick object each tick until its object is removed; adding it again changes nothing.</summary>
        public void AddTickCallback(TorqueObject obj, ITickObject tick)
        {
            if (tick == null) return;
            lock (_sync)
            {
                foreach (Entry e in _entries)
                    if (e.Tick == tick) return;
                _entries.Add(new Entry { Obj = obj, Tick = tick });
            }
        }

        /// <summary>The object ticks itself.</summary>
        public void AddTickCallback(TorqueObject obj) { AddTickCallback(obj, obj as ITickObject); }

        /// <summary>Takes every tick callback of the object off the list.</summary>
        public void RemoveObject(TorqueObject obj)
        {
            if (obj == null) return;
            lock (_sync)
                _entries.RemoveAll(e => e.Obj == obj || e.Tick == (object)obj);
        }

        internal void QueueDelete(TorqueObject obj)
        {
            lock (_sync)
                if (!_deletes.Contains(obj)) _deletes.Add(obj);
        }

        /// <summary>Runs as many fixed ticks as the elapsed time holds.</summary>
        public void AdvanceTime(float elapsedSeconds)
        {
            _accumulated += elapsedSeconds;
            int guard = 0;
            while (_accumulated >= TickSeconds && guard++ < 10)
            {
                _accumulated -= TickSeconds;
                Tick(TickSeconds);
            }
            if (guard >= 10) _accumulated = 0;
        }

        /// <summary>One tick: ProcessTick on every tick object, the engine passes, InterpolateTick on those still listed, then deletes.</summary>
        public void Tick(float dt)
        {
            TickCount++;
            List<Entry> snapshot;
            lock (_sync) snapshot = new List<Entry>(_entries);
            bool paused = IsPaused;
            List<Entry> ticked = new List<Entry>();
            foreach (Entry e in snapshot)
            {
                if (paused && (e.Tick is IPauseable)) continue;
                if (!_StillListed(e)) continue;
                Move move = MoveFor != null ? MoveFor(e.Obj) : null;
                e.Tick.ProcessTick(move, dt);
                ticked.Add(e);
            }
            Action<float> engine = EngineTick;
            if (engine != null) engine(dt);
            foreach (Entry e in ticked)
                if (_StillListed(e)) e.Tick.InterpolateTick(0f);
            _ProcessDeletes();
        }

        bool _StillListed(Entry e) { lock (_sync) return _entries.Contains(e); }

        void _ProcessDeletes()
        {
            for (int pass = 0; pass < 4; pass++)
            {
                List<TorqueObject> dels;
                lock (_sync)
                {
                    if (_deletes.Count == 0) return;
                    dels = new List<TorqueObject>(_deletes);
                    _deletes.Clear();
                }
                foreach (TorqueObject o in dels)
                    if (o.IsRegistered && o.MarkForDelete)
                        TorqueObjectDatabase.Instance.Unregister(o);
            }
        }

        public void SetMoveManager(TorqueObject obj, MoveManager moveManager) { InputManager.Instance.SetMoveManager(obj, moveManager); }
        public void clearMoveManagers() { InputManager.Instance.ClearMoveManagers(); }

        /// <summary>Empties the tick list and the pending deletes and unpauses (a fresh start; tests call it first).</summary>
        public void Clear()
        {
            lock (_sync) { _entries.Clear(); _deletes.Clear(); }
            IsPaused = false;
            _accumulated = 0;
        }
    }
}
