/*
 * A scene view of the game's GUI: a GUISceneview that converts world units seen by its camera into
 * the view's own pixels, so that GUI text can be laid over scene objects.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.GUI;

namespace GarageGames.Torque.T2D
{
    public class T2DSceneView : GUISceneview
    {
        /// <summary>A world size as pixels of this view.</summary>
        public Vector2 toScreenSize(Vector2 worldSize)
        {
            return worldSize * Size / Camera.Extent;
        }

        /// <summary>A world point as pixels from this view's top-left corner.</summary>
        public Vector2 toScreenCoordinates(Vector2 worldPoint)
        {
            return toScreenSize(worldPoint - (Camera.Position - Camera.Extent / 2));
        }

        /// <summary>Drops the bloom: the view's post-processor.</summary>
        public void killBloom()
        {
            PostProcessor = null;
        }
    }
}
