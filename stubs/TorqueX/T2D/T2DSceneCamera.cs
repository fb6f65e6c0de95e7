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
        /// <summary>Clears the scene's list of lights, for the lights of the level that starts to register again. Lighting is
        /// not drawn and the stand-in keeps no such list: the light components stay as their objects left them.</summary>
        public void clearLights()
        {
        }
    }
}
