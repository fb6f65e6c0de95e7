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
        /// <summary>A world size as pixels of this view; world units as pixels while the view has no camera yet
        /// (a scene's GUI objects register before StartUtils gives the view its camera).</summary>
        public Vector2 toScreenSize(Vector2 worldSize)
        {
            if (Camera == null) return worldSize;
            return worldSize * Size / Camera.Extent;
        }

        /// <summary>A world point as pixels from this view's top-left corner.</summary>
        public Vector2 toScreenCoordinates(Vector2 worldPoint)
        {
            if (Camera == null) return worldPoint;
            return toScreenSize(worldPoint - (Camera.Position - Camera.Extent / 2));
        }

        /// <summary>Drops the bloom: the view's post-processor.</summary>
        public void killBloom()
        {
            PostProcessor = null;
        }
    }
}
