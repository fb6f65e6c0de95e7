// Stand-in for the Torque X engine: the 2D camera (position, extent, shake, mounting) and the scene graph.
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.T2D
{
    public partial class T2DSceneCamera : T2DSceneObject
    {
        public T2DSceneCamera() { Extent = new Vector2(100, 75); }

        /// <summary>The width and height of the world that the camera shows.</summary>
        public Vector2 Extent { get { return Size; } set { Size = value; } }

        /// <summary>Shakes the drawn view by up to magnitude for time seconds. Nothing is drawn, so nothing changes
        /// (the camera's Position, which views map through, stays put).</summary>
        public void StartShake(float magnitude, float time) { }
    }

    public partial class T2DSceneGraph : TorqueObject
    {
        /// <summary>Switches off every light component of the registered objects of this scene (lighting is not drawn).</summary>
        public void clearLights()
        {
            foreach (T2DSceneObject o in TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>())
            {
                T2DLightComponent l = o.SceneGraph == this ? o.Components.FindComponent<T2DLightComponent>() : null;
                if (l != null) l.IsEnabled = false;
            }
        }
    }
}
