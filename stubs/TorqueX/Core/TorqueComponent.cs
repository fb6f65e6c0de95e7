// Stand-in for the Torque X engine: components and the component container of a TorqueObject.
using System;
using System.Collections;
using System.Collections.Generic;
using GarageGames.Torque.Util;

namespace GarageGames.Torque.Core
{
    public partial class TorqueComponent
    {
        public TorqueObject Owner { get; internal set; }

        /// <summary>Copies this component's settings to obj, a new component of the same type (Clone calls it). The base
        /// copies nothing: each component copies its own settings, leaving out those it marks TorqueCloneIgnore.</summary>
        public virtual void CopyTo(TorqueComponent obj) { }

        protected virtual bool _OnRegister(TorqueObject owner) { Owner = owner; return true; }
        protected virtual void _OnUnregister() { }
        protected virtual void _RegisterInterfaces(TorqueObject owner) { }
        protected virtual void _PostRegister() { }

        internal bool Registered;

        internal void _DoRegisterInterfaces(TorqueObject owner) { Owner = owner; _RegisterInterfaces(owner); }

        internal bool _DoRegister(TorqueObject owner)
        {
            Owner = owner;
            if (!_OnRegister(owner))
                return false;
            Registered = true;
            return true;
        }
        internal void _DoPostRegister() { _PostRegister(); }
        internal void _DoUnregister() { if (Registered) { Registered = false; _OnUnregister(); } }
    }

    public partial class TorqueComponentContainer : IEnumerable<TorqueComponent>
    {
        readonly TorqueObject _owner;
        readonly List<TorqueComponent> _list = new List<TorqueComponent>();

        public TorqueComponentContainer(TorqueObject owner) { _owner = owner; }

        internal List<TorqueComponent> Snapshot() { return TorqueUtil.Snapshot(_list); }

        /// <summary>Adds a component; on a registered owner the component is registered at once.</summary>
        public bool AddComponent(TorqueComponent component)
        {
            if (component == null) return false;
            lock (_list)
            {
                if (_list.Contains(component)) return false;
                _list.Add(component);
            }
            component.Owner = _owner;
            if (_owner.IsRegistered && !_owner.IsTemplate)
            {
                component._DoRegisterInterfaces(_owner);
                if (!component._DoRegister(_owner)) { RemoveComponent(component); return false; }
                component._DoPostRegister();
            }
            return true;
        }

        public bool RemoveComponent(TorqueComponent component)
        {
            lock (_list)
                if (!_list.Remove(component)) return false;
            component._DoUnregister();
            return true;
        }

        public T FindComponent<T>() where T : class
        {
            foreach (TorqueComponent c in Snapshot())
                if (c is T) return c as T;
            return null;
        }

        public T FindComponentAs<T>() where T : class { return FindComponent<T>(); }

        public IEnumerator<TorqueComponent> GetEnumerator() { return Snapshot().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
