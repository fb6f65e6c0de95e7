/*
 * Defines lazily created singleton T2DSceneViews, one per screen layer. Each gets a fresh GUIStyle
 * the first time its Instance is read. The public constructors do not touch the static field, so
 * only objects obtained through Instance are shared. DialogView also sets itself up inside the
 * getter: it finds or creates a camera named "DialogCamera" and attaches itself to the GUI canvas.
 * Its kill method clears the singleton, so the next Instance read builds and initialises a new
 * view.
 */
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Materials;
using TalbeRix.Utils;
using GarageGames.Torque.PlatformerDemo;

namespace Lordato
{
    /// <summary>
    /// Full-screen layer. It is the only view here that sets ApplyPostProcessingToChildren, so
    /// post-processing on it also reaches its child controls.
    /// </summary>
    public class SuperView : T2DSceneView
    {
        //covers the entire screen and cannot be bypassed
        static SuperView _instance;
        public SuperView()
            : base()
        {
        }
        public static SuperView Instance
        {
            get
            {
                // The view is created on first read and the same object is returned after that.
                if (_instance == null)
                {
                    _instance = new SuperView();
                    _instance.Style = new GUIStyle();
                    _instance.ApplyPostProcessingToChildren = true;
                }
                return _instance;
            }
        }
    }
    
    /// <summary>
    /// Singleton layer over the campaign squares. It is created with only a GUIStyle, and placement
    /// and camera are left to its callers.
    /// </summary>
    public class CampaignView : T2DSceneView
    {
        //covers the squares
        
        static CampaignView _instance;
        public CampaignView()
            : base()
        {
        }
        public static CampaignView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CampaignView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }
        

    }

    /// <summary>
    /// Singleton layer for the ghost background, set up the same way as CampaignView.
    /// </summary>
    public class GhostBackgroundView : T2DSceneView
    {
        //ghost background
        static GhostBackgroundView _instance;
        public GhostBackgroundView()
            : base()
        {
        }
        public static GhostBackgroundView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GhostBackgroundView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }
    }
    
    /// <summary>
    /// Singleton layer for our network orbit.
    /// </summary>
    public class OurNetworkView : T2DSceneView
    {
        //our network orbit
        static OurNetworkView _instance;
        public OurNetworkView()
            : base()
        {
            
        }
        public static OurNetworkView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OurNetworkView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Singleton layer for menus.
    /// </summary>
    public class MenuView : T2DSceneView
    {
        static MenuView _instance;
        public MenuView()
            : base()
        {

        }
        public static MenuView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MenuView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Singleton layer for their network orbit.
    /// </summary>
    public class TheirNetworkView : T2DSceneView
    {
        //their network orbit
        static TheirNetworkView _instance;
        public TheirNetworkView()
            : base()
        {
        }
        public static TheirNetworkView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TheirNetworkView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Singleton layer for level placement.
    /// </summary>
    public class LevelView : T2DSceneView
    {
        //level placement view
        static LevelView _instance;
        public LevelView()
            : base()
        {
        }
        public static LevelView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LevelView();
                    _instance.Style = new GUIStyle();
                }
                return _instance;
            }
        }

    }

    /// <summary>
    /// Unlike the other views, this one sets up its own camera, size and canvas placement when it
    /// is first created.
    /// </summary>
    public class DialogView : T2DSceneView
    {
        //dialog screen
        static DialogView _instance;
        public DialogView()
            : base()
        {
        }
        public static DialogView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DialogView();
                    _instance.Style = new GUIStyle();
                    // init runs once per created instance, inside the getter, so the first read of
                    // Instance registers a camera and changes the canvas.
                    _instance.init();
                }
                return _instance;
            }
        }

        public void kill()
        {
            // Swaps in a new empty folder in place of the canvas, then clears the singleton. The
            // next read of Instance builds a new view and runs init again.
            Folder = new TorqueFolder();
            _instance = null;
        }

        public void init() 
        {
            // Reuses an existing camera by name, so calling init again after kill does not
            // register a second camera.
            T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject("DialogCamera") as T2DSceneCamera;
            if (camera == null)
            {
                camera = new T2DSceneCamera();
                TorqueObjectDatabase.Instance.Register(camera);
            }
            // The name is set after the lookup so that a newly created camera is found on later
            // calls.
            camera.Name = "DialogCamera";
            // A 128 by 72 extent gives a 16:9 view.
            camera.Extent = new Vector2(128f, 72f);
            camera.Position = new Vector2(0, -750);

            Name = "OurScreen";
            // The view covers the whole canvas area, starting at the origin set below.
            Size = GUICanvas.Instance.Area;
            Folder = GUICanvas.Instance; // adds this to global canvas (i believe)
            Position = new Vector2(0f, 0f);
            Camera = camera;
            // Places the view behind the canvas's other children.
            GUICanvas.Instance.PushObjectToBack(this);

            StartUtils.setToSceneGraph();
        }

        public void killBloom()
        {
            // Works on the current singleton, not on this, so a DialogView instance must exist
            // when it is called.
            _instance.PostProcessor = null;
        }

    }
}
