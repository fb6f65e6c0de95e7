// Stand-in for the Torque X engine: the 2D camera (position, extent, shake, mounting) and the scene graph.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.T2D
{
    public partial class T2DSceneCamera : T2DSceneObject
    {
        float _shakeTime;

        public T2DSceneCamera() { Extent = new Vector2(100, 75); }

        /// <summary>The width and height of the world that the camera shows.</summary>
        public Vector2 Extent { get { return Size; } set { Size = value; } }

        /// <summary>Shakes the drawn view by up to magnitude for time seconds. Nothing is drawn, so only the time runs
        /// (the camera's Position, which views map through, stays put).</summary>
        public void StartShake(float magnitude, float time) { _shakeTime = time; }

        protected override void _UpdateTick(float dt)
        {
            base._UpdateTick(dt);
            if (_shakeTime > 0) _shakeTime = Math.Max(0, _shakeTime - dt);
        }
    }

    public partial class T2DSceneGraph : TorqueObject
    {
        public T2DSceneGraph() { }

        /// <summary>Registered scene objects that belong to this scene graph.</summary>
        List<T2DSceneObject> Objects
        {
            get
            {
                List<T2DSceneObject> list = new List<T2DSceneObject>();
                foreach (T2DSceneObject o in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
                    if (o.SceneGraph == this) list.Add(o);
                return list;
            }
        }

        /// <summary>Switches off every light component of the scene (lighting is not drawn).</summary>
        public void clearLights()
        {
            foreach (T2DSceneObject o in Objects)
            {
                T2DLightComponent l = o.Components.FindComponent<T2DLightComponent>();
                if (l != null) l.IsEnabled = false;
            }
        }
    }
}
