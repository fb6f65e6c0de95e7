// Stand-in for the Torque X engine: objects that own components, are registered, cloned and deleted.
using System;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.Core
{
    public partial class TorqueObject : TorqueBase, IDisposable
    {
        TorqueComponentContainer _components;
        bool _markForDelete;

        public TorqueObject() { _components = new TorqueComponentContainer(this); }

        public TorqueComponentContainer Components { get { return _components; } }
        public bool IsRegistered { get; internal set; }
        internal bool Unregistering;
        public bool IsPersistent { get; set; }
        public bool IsTemplate { get; set; }

        /// <summary>The folder that holds the object (GUI controls move between folders).</summary>
        public virtual TorqueFolder Folder { get; set; }

        /// <summary>Setting it on a registered object deletes the object at the end of the current (or next) tick.</summary>
        public bool MarkForDelete
        {
            get { return _markForDelete; }
            set
            {
                _markForDelete = value;
                if (value && IsRegistered)
                    ProcessList.Instance.QueueDelete(this);
            }
        }

        public virtual bool OnRegister() { return true; }
        public virtual void OnUnregister() { }

        /// <summary>A new, unregistered object of the same type with this one's state and copies of its components.</summary>
        public virtual TorqueObject Clone()
        {
            TorqueObject obj = (TorqueObject)Activator.CreateInstance(GetType());
            CopyTo(obj);
            return obj;
        }

        /// <summary>Copies this object's state and a copy of each component (made through the component's CopyTo).</summary>
        public virtual void CopyTo(TorqueObject obj)
        {
            obj.IsPersistent = IsPersistent;
            foreach (TorqueComponent c in _components.Snapshot())
            {
                TorqueComponent copy = (TorqueComponent)Activator.CreateInstance(c.GetType());
                c.CopyTo(copy);
                obj.Components.AddComponent(copy);
            }
        }

        public virtual void Dispose()
        {
            if (IsRegistered)
                TorqueObjectDatabase.Instance.Unregister(this);
        }
    }
}
