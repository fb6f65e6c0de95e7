// Stand-in for the Torque X engine: events scheduled to fire after a delay, run by the process list's ticks.
using System;
using System.Collections.Generic;

namespace GarageGames.Torque.Sim
{
    public delegate void ScheduledEventDelegate(object sender, ScheduledEventArguments args);

    public partial class ScheduledEventArguments : EventArgs
    {
        public object DataToSend { get; set; }
    }

    public partial class ScheduledEvents
    {
        class Pending { public double DueMS; public ScheduledEventDelegate Callback; public object Data; }
        readonly List<Pending> _pending = new List<Pending>();
        double _nowMS;

        /// <summary>Calls callback with data once delayMS milliseconds of ticks have passed.</summary>
        public void Schedule(int delayMS, ScheduledEventDelegate callback, object data)
        {
            lock (_pending) _pending.Add(new Pending { DueMS = _nowMS + delayMS, Callback = callback, Data = data });
        }

        /// <summary>Moves the schedule's clock on by dt seconds and fires what has come due (the engine calls it each tick).</summary>
        public void Advance(float dt)
        {
            List<Pending> due = new List<Pending>();
            lock (_pending)
            {
                _nowMS += dt * 1000f;
                foreach (Pending p in _pending) if (p.DueMS <= _nowMS) due.Add(p);
                foreach (Pending p in due) _pending.Remove(p);
            }
            foreach (Pending p in due)
                p.Callback(this, new ScheduledEventArguments { DataToSend = p.Data });
        }
    }
}
