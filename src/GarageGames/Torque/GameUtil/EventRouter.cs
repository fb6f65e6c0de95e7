/*
 * A string-keyed multicast of parameterless handlers. update(name) calls every handler added under
 * that name; handlers may add and remove handlers while update runs, and removing one that was
 * never added does nothing.
 */
using System;
using System.Collections.Generic;

namespace GarageGames.Torque.GameUtil
{
    public class EventRouter
    {
        public delegate void eventDelegate();

        private static readonly EventRouter _instance = new EventRouter();
        private readonly Dictionary<string, List<eventDelegate>> _events = new Dictionary<string, List<eventDelegate>>();

        public static EventRouter Instance
        {
            get { return _instance; }
        }

        public void add(string name, eventDelegate handler)
        {
            lock (_events)
            {
                List<eventDelegate> handlers;
                if (!_events.TryGetValue(name, out handlers))
                    _events[name] = handlers = new List<eventDelegate>();
                handlers.Add(handler);
            }
        }

        public void remove(string name, eventDelegate handler)
        {
            lock (_events)
            {
                List<eventDelegate> handlers;
                if (_events.TryGetValue(name, out handlers))
                    handlers.Remove(handler);
            }
        }

        public void update(string name)
        {
            eventDelegate[] handlers;
            lock (_events)
            {
                List<eventDelegate> list;
                if (!_events.TryGetValue(name, out list))
                    return;
                handlers = list.ToArray();
            }
            foreach (eventDelegate handler in handlers)
                handler();
        }
    }
}
