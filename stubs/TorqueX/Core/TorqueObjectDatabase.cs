// Stand-in for the Torque X engine: the database of registered objects (register, unregister, find by name or type).
using System;
using System.Collections.Generic;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.Core
{
    public partial class TorqueObjectDatabase
    {
        static TorqueObjectDatabase _instance = new TorqueObjectDatabase();
        public static TorqueObjectDatabase Instance { get { return _instance; } }

        internal readonly object Sync = new object();
        readonly List<TorqueObject> _objects = new List<TorqueObject>();

        T2DSceneGraph _sceneGraph;

        /// <summary>The scene graph that scene objects join when registered. No scene file is written, so one shared
        /// graph stands for the loaded scenes: made on first use and kept in a folder, as a loaded scene's graph is.</summary>
        public T2DSceneGraph CurrentSceneGraph
        {
            get { lock (Sync) { if (_sceneGraph == null) _sceneGraph = new T2DSceneGraph { Folder = new TorqueFolder() }; return _sceneGraph; } }
            set { lock (Sync) _sceneGraph = value; }
        }

        /// <summary>Registers the object: the object's OnRegister, then per component Owner and _RegisterInterfaces,
        /// then each component's _OnRegister (a false return fails the register), then each _PostRegister.
        /// A template (IsTemplate) is only entered by name: its components are not registered and it does not act.</summary>
        public bool Register(TorqueObject obj)
        {
            if (obj == null) return false;
            lock (Sync)
            {
                if (obj.IsRegistered) return true;
                _objects.Add(obj);
                obj.IsRegistered = true;
                obj.Unregistering = false;
            }
            if (obj.IsTemplate) return true;
            if (!obj.OnRegister())
            {
                _Remove(obj);
                return false;
            }
            List<TorqueComponent> comps = obj.Components.Snapshot();
            foreach (TorqueComponent c in comps)
                c._DoRegisterInterfaces(obj);
            foreach (TorqueComponent c in comps)
            {
                if (!c._DoRegister(obj))
                {
                    Unregister(obj);
                    return false;
                }
            }
            foreach (TorqueComponent c in comps)
                c._DoPostRegister();
            if (obj.MarkForDelete)
                ProcessList.Instance.QueueDelete(obj);
            return true;
        }

        /// <summary>Unregisters the object once: components' _OnUnregister, the object's OnUnregister, then off the tick list.</summary>
        public void Unregister(TorqueObject obj)
        {
            if (obj == null) return;
            lock (Sync)
            {
                if (!obj.IsRegistered || obj.Unregistering) return;
                obj.Unregistering = true;
            }
            foreach (TorqueComponent c in obj.Components.Snapshot())
                c._DoUnregister();
            obj.OnUnregister();
            _Remove(obj);
        }

        void _Remove(TorqueObject obj)
        {
            lock (Sync)
            {
                _objects.Remove(obj);
                obj.IsRegistered = false;
            }
            ProcessList.Instance.RemoveObject(obj);
        }

        /// <summary>Finds a registered object by its current name.</summary>
        public TorqueObject FindObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (Sync)
            {
                foreach (TorqueObject o in _objects)
                    if (string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)) return o;
            }
            return null;
        }

        public T FindObject<T>(string name) where T : class { return FindObject(name) as T; }

        public List<T> FindObjects<T>() where T : class
        {
            List<T> found = new List<T>();
            lock (Sync)
                foreach (TorqueObject o in _objects)
                    if (o is T) found.Add(o as T);
            return found;
        }

        /// <summary>Forgets every object (a fresh start for the process; also what tests call first).</summary>
        public void Clear()
        {
            List<TorqueObject> all;
            lock (Sync) { all = new List<TorqueObject>(_objects); _objects.Clear(); }
            foreach (TorqueObject o in all) o.IsRegistered = false;
            CurrentSceneGraph = null;
        }
    }
}
