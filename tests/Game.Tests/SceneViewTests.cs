/*
 * Checks that the campaign view, once StartUtils.campaignView builds it, uses the CampaignCamera
 * and maps world points and sizes onto the 1280x720 canvas.
 */
using GarageGames.Torque.Core;
using Lordato;
using Microsoft.Xna.Framework;
using TalbeRix.Utils;
using Xunit;

namespace Game.Tests
{
    public class SceneViewTests
    {
        [Fact]
        public void TheCampaignViewMapsTheCampaignCamerasCentreAndCornersToTheCanvasPixels()
        {
            TheGame.StartClean();
            StartUtils.campaignView();
            CampaignView view = CampaignView.Instance;
            Assert.Same(TorqueObjectDatabase.Instance.FindObject("CampaignCamera"), view.Camera);
            Assert.Same(SuperView.Instance, view.Folder);

            // The camera centre (0,-350) maps to the canvas centre. The corners 64 and 36 units
            // away map to (0,0) and (1280,720), so 10 pixels per unit, as the 16x9 to 160x90 size
            // check also shows.
            Assert.Equal(new Vector2(640, 360), view.toScreenCoordinates(new Vector2(0, -350)));
            Assert.Equal(Vector2.Zero, view.toScreenCoordinates(new Vector2(-64, -386)));
            Assert.Equal(new Vector2(1280, 720), view.toScreenCoordinates(new Vector2(64, -314)));
            Assert.Equal(new Vector2(160, 90), view.toScreenSize(new Vector2(16, 9)));
        }
    }
}
