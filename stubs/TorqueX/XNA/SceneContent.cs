// Stand-in for the Torque X engine: what a loaded scene holds. The scene files are not written, so the tests may
// give, per scene path, the code that makes and registers what the scene would hold; loading the scene runs it,
// and unloading the scene unregisters the objects registered while it loaded (persistent ones stay).
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.XNA
{
    public partial class SceneLoader
    {
        /// <summary>Per scene path as the game names it: what loading that scene registers.</summary>
        internal readonly Dictionary<string, Action> Content = new Dictionary<string, Action>();
        readonly Dictionary<string, List<TorqueObject>> _sceneObjects = new Dictionary<string, List<TorqueObject>>();

        void _LoadContent(string path)
        {
            Action build;
            if (path == null || !Content.TryGetValue(path, out build)) return;
            HashSet<TorqueObject> before = new HashSet<TorqueObject>(TorqueObjectDatabase.Instance.FindObjects<TorqueObject>());
            build();
            _sceneObjects[path] = TorqueObjectDatabase.Instance.FindObjects<TorqueObject>().FindAll(o => !before.Contains(o));
        }

        void _UnloadContent(string path)
        {
            List<TorqueObject> objects = new List<TorqueObject>();
            foreach (KeyValuePair<string, List<TorqueObject>> scene in new List<KeyValuePair<string, List<TorqueObject>>>(_sceneObjects))
                if (path == null || scene.Key == path) { objects.AddRange(scene.Value); _sceneObjects.Remove(scene.Key); }
            foreach (TorqueObject o in objects)
                if (o.IsRegistered && !o.IsPersistent) TorqueObjectDatabase.Instance.Unregister(o);
        }
    }
}
