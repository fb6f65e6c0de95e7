// Stand-in for the Torque X engine: the finite state machine (states registered per object by name).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GarageGames.Torque.Util
{
    public interface IFSMObject
    {
        FSMState CurrentState { get; set; }
        FSMState PreviousState { get; set; }
    }

    public abstract partial class FSMState
    {
        public string StateName { get; set; }
        public virtual void Enter(IFSMObject obj) { }
        public virtual void Exit(IFSMObject obj) { }
        /// <summary>Returns the name of the state to go to, or null to stay.</summary>
        public virtual string Execute(IFSMObject obj) { return null; }
    }

    public partial class FSM
    {
        static FSM _instance = new FSM();
        public static FSM Instance { get { return _instance; } }

        readonly ConditionalWeakTable<IFSMObject, Dictionary<string, FSMState>> _states =
            new ConditionalWeakTable<IFSMObject, Dictionary<string, FSMState>>();

        Dictionary<string, FSMState> _For(IFSMObject obj) { return _states.GetOrCreateValue(obj); }

        public T RegisterState<T>(IFSMObject obj, string name) where T : FSMState, new()
        {
            T state = new T();
            state.StateName = name;
            Dictionary<string, FSMState> d = _For(obj);
            lock (d) d[name] = state;
            return state;
        }

        public FSMState GetState(IFSMObject obj, string name)
        {
            if (obj == null || name == null) return null;
            Dictionary<string, FSMState> d = _For(obj);
            FSMState s;
            lock (d) return d.TryGetValue(name, out s) ? s : null;
        }

        /// <summary>Runs the current state; a non-null result names the next state: Exit, previous/current set, Enter.</summary>
        public void Execute(IFSMObject obj)
        {
            FSMState current = obj.CurrentState;
            if (current == null) return;
            string next = current.Execute(obj);
            if (next == null) return;
            FSMState state = GetState(obj, next);
            if (state == null) return;
            current.Exit(obj);
            obj.PreviousState = current;
            obj.CurrentState = state;
            state.Enter(obj);
        }
    }
}
