/*
 * Three static helpers that replace the GUICanvas content control with a new GUISceneview named
 * "MenuScreen". The view renders through the scene camera registered under the name "Camera".
 * setBloomView adds a bloom post processor, resetView installs a plain view, and setUpMenuView
 * installs a plain view and then sets up the lobby display and debug GUIs on the canvas. Each call
 * builds a new view rather than changing the one already installed.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerDemo;

namespace TalbeRix.Utils
{
    public class ViewUtils
    {
        public static void setBloomView()
        {
            // The camera is looked up by name on every call, so it must already be registered when
            // a helper runs.
            T2DSceneCamera sceneCam = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");
            GUISceneview contentControl = new GUISceneview();
            GUIStyle Gcontrol = new GUIStyle();
            contentControl.Style = Gcontrol;
            contentControl.Camera = sceneCam;
            contentControl.Name = "MenuScreen";

            BloomPostProcessor bloom = new BloomPostProcessor();
            // The processor is attached to the view, then its extract, blur and combine materials
            // are tuned between Setup and Cleanup.
            contentControl.PostProcessor = bloom;
            bloom.Setup(20, 20);
            // Bloom starts at 0.5; the final image mixes the base at 0.9 intensity and saturation
            // with the bloom at 1.5 intensity and full saturation.
            bloom.ExtractMaterial.BloomThreshold = 0.5f;
            bloom.BlurMaterial.IsTranslucent = true;
            bloom.BlurMaterial.Size = new Microsoft.Xna.Framework.Vector2(1, 1);
            bloom.BlurMaterial.BlurAmount = 5;
            bloom.CombineMaterial.BaseIntensity = .9f;
            bloom.CombineMaterial.BloomIntensity = 1.5f;
            bloom.CombineMaterial.BaseSaturation = .9f;
            bloom.CombineMaterial.BloomSaturation = 1;
            bloom.Cleanup();
            GUICanvas.Instance.SetContentControl(contentControl);
        }

        public static void resetView()
        {
            T2DSceneCamera sceneCam = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");
            GUISceneview contentControl = new GUISceneview();
            GUIStyle Gcontrol = new GUIStyle();
            contentControl.Style = Gcontrol;
            contentControl.Camera = sceneCam;
            contentControl.Name = "MenuScreen";
            GUICanvas.Instance.SetContentControl(contentControl);
        }
        public static void setUpMenuView()
        {

            T2DSceneCamera sceneCam = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");
            GUISceneview contentControl = new GUISceneview();
            GUIStyle Gcontrol = new GUIStyle();
            contentControl.Style = Gcontrol;
            contentControl.Camera = sceneCam;
            contentControl.Name = "MenuScreen";
            // The content view is installed first, and the two overlay GUIs are then placed in the
            // canvas folder alongside it.
            GUICanvas.Instance.SetContentControl(contentControl);

            // Each overlay's init runs before its GUI is read and attached to the canvas.
            GarageGames.Torque.PlatformerDemo.LobbyDisplayGUI.Instance.init();
            GarageGames.Torque.PlatformerDemo.LobbyDisplayGUI.Instance.GUI.Folder = GUICanvas.Instance;
            StarterGame2D.debugGUI.Instance.init();
            StarterGame2D.debugGUI.Instance.GUI.Folder = GUICanvas.Instance;
            
        }

    }
}
