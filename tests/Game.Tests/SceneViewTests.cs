using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game.Tests
{
    public class SceneViewTests
    {
        [Fact]
        public void ToScreenCoordinatesMapsTheCameraCentreAndCornersToTheViewsPixels()
        {
            // Set up as StartUtils.campaignView sets up the CampaignView.
            T2DSceneCamera cam = new T2DSceneCamera();
            cam.Extent = new Vector2(128.0f, 72.0f);
            cam.Position = new Vector2(0.0f, -350.0f);
            T2DSceneView view = new T2DSceneView();
            view.Size = GUICanvas.Instance.Area;
            view.Camera = cam;

            Assert.Equal(new Vector2(640, 360), view.toScreenCoordinates(new Vector2(0, -350)));
            Assert.Equal(Vector2.Zero, view.toScreenCoordinates(new Vector2(-64, -386)));
            Assert.Equal(new Vector2(1280, 720), view.toScreenCoordinates(new Vector2(64, -314)));
            Assert.Equal(new Vector2(160, 90), view.toScreenSize(new Vector2(16, 9)));
        }
    }
}
