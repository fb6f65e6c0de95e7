/*
 * Drives every switch between screens and game modes by loading scene files, resetting shared
 * singletons and wiring cameras to GUI scene views. Each game start runs in two steps: a public
 * entry checks sign-in, shows the load screen and passes a second-step method to LevelLoader. That
 * second step clears leftover requirement and score state, loads the overlay and background
 * scenes, then loads the level asynchronously with startGameOnePlayer as the completion callback.
 * Menu screens load one scene and call setUpMenuView, which reads and clears the settingUpLobby
 * flag set by the lobby screens. setToSceneGraph merges loaded objects into one scene graph and
 * runs after most scene loads.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using Lordato.Utils;
using Lordato.Globals;
using Lordato.Dialog;
using Lordato.Managers.Cameras;
using TalbeRix.Dialog;
using TalbeRix.Menu;
using TalbeRix.PauseGUI;
using Lordato;
using GarageGames.Torque.FarseerEngine;
using Lordato.GUI;
using TalbeRix.Networking;
using Game = GarageGames.Torque.PlatformerDemo.Game;

namespace TalbeRix.Utils
{
    /// <summary>
    /// A utility containing methods for starting a game in various ways.
    /// </summary>
    public static class StartUtils
    {
        /// <summary>
        /// Set by the lobby screen starters just before they call setUpMenuView, which builds the
        /// lobby GUI once and resets this to false.
        /// </summary>
        private static bool settingUpLobby;

        /// <summary>
        /// Loads a game with default one player.
        /// </summary>
        public static void loadGameOnePlayerWithLoadScreen()
        {
            // Campaign play from this entry always begins at level 1.
            startCampiagnAtLevel(1);
        }

        /// <summary>
        /// Start campiagn at level
        /// </summary>
        /// <param name="level"></param>
        public static void startCampiagnAtLevel(int level)
        {
            // With invalid sign-in, nothing is loaded: play is flagged off, the process list is
            // paused and QuitUtils.quit runs instead.
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }
            // The load screen is pushed before loading starts, so it covers the canvas while the
            // level is prepared.
            startLoadScreen();
            // LevelLoader receives the second step and the level number as a continuation, rather
            // than this method loading the scenes itself.
            LevelLoader.Instance.loadLevel(startCampiagnAtLevel2, level);
        }

        /// <summary>
        /// Second step of a campaign start. It resets per-level state, queues the level load and
        /// sets up the campaign camera and view before the level finishes loading.
        /// </summary>
        public static void startCampiagnAtLevel2(int level)
        {
            // Any requirement component left from an earlier level is killed before the new one
            // loads.
            if (RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.kill();
            }
            CampaignGlobals.inCampaign = true;
            // CurrentLevel must be set before the requirements text is looked up below, since that
            // lookup reads it.
            LordatoGlobals.CurrentLevel = level;
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
            
            // The menu controller is killed so menu input is not active during play.
            TalbeRix.Menu.MenuController.Instance.kill();
            Game.Instance.load(@"data\levels\CampaignOverlay.txscene"); 
            // The in-game requirement dialog gets the campaign requirement text for the current
            // level from the level select data.
            InGameReqDescriptions.Instance.setDialog(LevelSelectDeserealizer.Instance.getText(LordatoGlobals.CurrentLevel).CampaignReqs2);
            Game.Instance.load(@"data\levels\ghostBackground.txscene");
            // Listeners are notified that campaign loading has begun; startGameOnePlayer later
            // sends the matching loaded event.
            EventRouter.Instance.update("LoadingGameCampaign");

            // Builds the scene path from the level number, for example level 3 gives
            // data\levels\CampLvl3.txscene; startGameOnePlayer runs when the load completes.
            Game.Instance.aSyncLoad("data\\levels\\CampLvl" + level + ".txscene", startGameOnePlayer);

            // The dialog manager is registered with the object database before init is called on
            // it.
            CampaignDialogManager dialogManager = new CampaignDialogManager();
            TorqueObjectDatabase.Instance.Register(dialogManager);
            dialogManager.init();

            // The campaign view is wired now, while the level is still loading, and wired again in
            // startGameOnePlayer.
            campaignView();
        }

        public static void startLoadScreen()
        {
            // Parenting the loading GUI to the canvas and pushing it to the back places it among
            // the canvas children.
            LoadingScreen.Instance.GUI.Folder = GUICanvas.Instance;
            GUICanvas.Instance.PushObjectToBack(LoadingScreen.Instance.GUI);
        }

        /// <summary>
        /// Start challenge at level
        /// </summary>
        /// <param name="level"></param>
        public static void startChallengeAtLevel(int level)
        {
            // Same sign-in guard as the campaign start: invalid sign-in quits instead of loading.
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }
            startLoadScreen();
            LevelLoader.Instance.loadLevel(startChallengeAtLevel2, level);
        }

        /// <summary>
        /// Matches the campaign second step, but clears the campaign flag, sets no requirement
        /// dialog text, creates no dialog manager and also sets up the ghost background view.
        /// </summary>
        public static void startChallengeAtLevel2(int level)
        {
            if (RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.kill();
            }
            // inCampaign false makes startGameOnePlayer unpause the process list once the level
            // has loaded.
            CampaignGlobals.inCampaign = false;
            LordatoGlobals.CurrentLevel = level;
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
            
            TalbeRix.Menu.MenuController.Instance.kill();
            Game.Instance.load(@"data\levels\CampaignOverlay.txscene");            
            Game.Instance.load(@"data\levels\ghostBackground.txscene");
            EventRouter.Instance.update("LoadingGameCampaign");

            // Challenge scenes follow the ChallLvl pattern, for example level 2 gives
            // data\levels\ChallLvl2.txscene.
            Game.Instance.aSyncLoad("data\\levels\\ChallLvl" + level + ".txscene", startGameOnePlayer);

            campaignView();
            ghostBGView();   
        }

        /// <summary>
        /// Start tutorial at level
        /// </summary>
        /// <param name="level"></param>
        public static void startTutorialAtLevel(int level)
        {
            // The tutorial flag is set before the sign-in check, so it is already true even if the
            // sign-in check quits.
            LordatoGlobals.InTutorial = true;
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }
            startLoadScreen();
            LevelLoader.Instance.loadLevel(startTutorialAtLevel2, level);
        }

        /// <summary>
        /// Same steps as the challenge second step, loading a TutLvl scene instead.
        /// </summary>
        public static void startTutorialAtLevel2(int level)
        {
            if (RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.kill();
            }
            CampaignGlobals.inCampaign = false;
            LordatoGlobals.CurrentLevel = level;
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
            TalbeRix.Menu.MenuController.Instance.kill();
            Game.Instance.load(@"data\levels\CampaignOverlay.txscene");

            Game.Instance.load(@"data\levels\ghostBackground.txscene");
            EventRouter.Instance.update("LoadingGameCampaign");

            // Tutorial scenes follow the TutLvl pattern, for example level 1 gives
            // data\levels\TutLvl1.txscene.
            Game.Instance.aSyncLoad("data\\levels\\TutLvl" + level + ".txscene", startGameOnePlayer);

            campaignView();
            ghostBGView();
        }

        /// <summary>
        /// Unlike the other start methods, no load screen is pushed here, and LevelLoader receives
        /// a callback with no level number.
        /// </summary>
        public static void startChallengeMinion()
        {
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }

            LevelLoader.Instance.loadLevel(startChallengeMinion2);
        }

        /// <summary>
        /// Runs the challenge steps for a fixed level, with CurrentLevel set to 0 and the ChallLvl0
        /// scene loaded.
        /// </summary>
        public static void startChallengeMinion2()
        {
            if (RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.kill();
            }
            CampaignGlobals.inCampaign = false;
            LordatoGlobals.CurrentLevel = 0;
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
           
            TalbeRix.Menu.MenuController.Instance.kill();
            Game.Instance.load(@"data\levels\CampaignOverlay.txscene");

            Game.Instance.load(@"data\levels\ghostBackground.txscene");
            EventRouter.Instance.update("LoadingGameCampaign");

            Game.Instance.aSyncLoad("data\\levels\\ChallLvl0.txscene", startGameOnePlayer); 

       
            campaignView();
            ghostBGView();    
        }

        /// <summary>
        /// Loads the game for one player.
        /// </summary>
        public static void startGameOnePlayer(IAsyncResult result)
        {
            // The ghost background is brought to the front first, then campaignView pushes the
            // campaign view to the back of the same container.
            ghostBGView();
            levelView();
            campaignView();
            // Objects from the overlay, background and level scenes are merged into one graph
            // here, so the physics pass below reaches every loaded object.
            setToSceneGraph();

            EventRouter.Instance.update("LoadedGameCampaign");      

            // Physics is applied only after the level objects exist and share one scene graph.
            initPhysicsProperties();
            if (TimerMultiplierComponent.Instance != null)
            {
                TimerMultiplierComponent.Instance.resetClock();
            }
            // Only non-campaign starts are unpaused here; a campaign start leaves the pause state
            // as it is.
            if (!CampaignGlobals.inCampaign)
            {
                GarageGames.Torque.Sim.ProcessList.Instance.IsPaused = false;
            }

            // All lights are cleared from the current scene graph, then the ReRegisterLights event
            // is sent.
            TorqueObjectDatabase.Instance.CurrentSceneGraph.clearLights();
            EventRouter.Instance.update("ReRegisterLights");
        }

        /// <summary>
        /// Starts the game for two players across a network connection.
        /// </summary>
        public static void startNetworkGame()
        {
            CampaignGlobals.inCampaign = false;
            if (RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.kill();
            }
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
            // wereLoadingOverlay is true only while MultiOverlay loads and is set back to false
            // right after.
            MultiGlobals.wereLoadingOverlay = true;
            // Both players' finished flags are cleared so a new match does not start already
            // finished.
            MultiGlobals.WeFinishedPlaying = MultiGlobals.TheyFinishedPlaying = false;
            NetworkGame.Instance.init();
            
            Game.Instance.load(@"data\levels\MultiOverlay.txscene");
            MultiGlobals.wereLoadingOverlay = false;
            campaignView();
            setToSceneGraph();
            // The match is left paused when this method returns.
            ProcessList.Instance.IsPaused = true;
            if (TimerMultiplierComponent.Instance != null)
            {
                TimerMultiplierComponent.Instance.resetClock();
            }
            // The score is zeroed a second time, now after the overlay scene has loaded.
            if (ScoreComponent.Instance != null)
            {
                ScoreComponent.Instance.Score = 0;
            }
        }

        /// <summary>
        /// Everything loaded is unloaded, then the multiplayer menu opens with the
        /// session-terminated flag set.
        /// </summary>
        public static void endNetworkSession()
        {
            Game.Instance.unloadAll();
            startMultiScreen(true);            
        }

        /// <summary>
        /// Start at the title screen
        /// </summary>
        public static void startTitleScreen()
        {
            // Bloom is turned off before the title scene is loaded.
            SuperView.Instance.killBloom();
            LordatoGlobals.InTutorial = false;
            // Trial mode as reported by XNA Guide picks a separate title scene.
            if (Guide.IsTrialMode)
            {
                Game.Instance.load(@"data\levels\titleMenuTrial.txscene");
            }
            else
            {
                Game.Instance.load(@"data\levels\titleMenu.txscene");   
            }
            
            setUpMenuView();
            // The menu view becomes the canvas content, replacing whatever view was shown before.
            GUICanvas.Instance.SetContentControl(MenuView.Instance);
        }

        /// <summary>
        /// Start at the start screen
        /// </summary>
        public static void startStartScreen()
        {
            SuperView.Instance.killBloom();
            // Unlike the title screen, this start screen also merges scene graphs before the menu
            // view is set up.
            Game.Instance.load(@"data\levels\StartScreen.txscene");
            setToSceneGraph();
            setUpMenuView();
            GUICanvas.Instance.SetContentControl(MenuView.Instance);
        }



        /// <summary>
        /// Gathers every 2D scene object into one scene graph and marks every other graph for
        /// deletion. The target is the graph of the first camera whose graph has a parent folder;
        /// if no camera qualifies, the graph created on the first line is used.
        /// </summary>
        public static void setToSceneGraph()
        {
            T2DSceneGraph sceneGraph = new T2DSceneGraph();
            foreach (T2DSceneCamera obj in TorqueObjectDatabase.Instance.FindObjects<T2DSceneCamera>())
            {

                // Only a graph whose Folder is set is chosen; the loop stops at the first match,
                // so camera order decides between several.
                if (obj.SceneGraph.Folder != null)
                {
                    sceneGraph = obj.SceneGraph;
                    break;
                }
            }
 

            // Objects are moved before other graphs are marked for deletion, so no object still
            // points at a graph being removed.
            foreach (ISceneObject2D obj in TorqueObjectDatabase.Instance.FindObjects<ISceneObject2D>())
            {                
                obj.SceneGraph = sceneGraph; 
            }
            foreach (T2DSceneGraph obj in TorqueObjectDatabase.Instance.FindObjects<T2DSceneGraph>())
            {
                if (obj != sceneGraph)
                {
                    obj.MarkForDelete = true;
                }
            }
        }

        /// <summary>
        /// Start multiplayer screen
        /// </summary>
        public static void startMultiScreen(bool sessionTerminated)
        {
            // The global flag always takes the parameter's value.
            if (sessionTerminated)
            {
                MultiGlobals.sessionTerminated = true;
            }
            else
            {
                MultiGlobals.sessionTerminated = false;
            }
            Game.Instance.load(@"data\levels\multiMenu.txscene");
            setUpMenuView();
        }

        /// <summary>
        /// Start invite screen
        /// </summary>
        public static void startInviteScreen()
        {
            // The current scene is unloaded before the lobby scene loads. The flag is set before
            // setUpMenuView, which is the step that reads it.
            Game.Instance.unload();
            Game.Instance.load(@"data\levels\invitematchLobby.txscene");
            settingUpLobby = true;
            setUpMenuView();
        }

        /// <summary>
        /// Start quickmatch screen
        /// </summary>
        public static void startQuickmatchScreen()
        {
            // Same steps as the invite screen, with the quickmatch lobby scene.
            Game.Instance.unload();
            Game.Instance.load(@"data\levels\quickmatchLobby.txscene");
            settingUpLobby = true;
            setUpMenuView();
        }

        /// <summary>
        /// Start host match screen
        /// </summary>
        public static void startHostmatchScreen()
        {
            // Same steps as the invite screen, with the host match lobby scene.
            Game.Instance.unload();
            Game.Instance.load(@"data\levels\hostmatchLobby.txscene");
            settingUpLobby = true;
            setUpMenuView();
        }

        /// <summary>
        /// Start Find Match Screen
        /// </summary>
        public static void startFindmatchScreen()
        {
            // Same steps as the invite screen, with the find match lobby scene.
            Game.Instance.unload();
            Game.Instance.load(@"data\levels\findmatchLobby.txscene");
            settingUpLobby = true;
            setUpMenuView();
        }

        public static void startLevelSelectScreen()
        {
            // Same sign-in guard as the game starts.
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }
            startLoadScreen();
            // The level select data is prepared in campaign mode before LevelLoader continues to
            // the second step.
            LevelSelectDeserealizer.Instance.doCampaign();
            LevelLoader.Instance.loadLevel(startLevelSelectScreen2);
        }

        public static void startLevelSelectScreen2()
        {
            Game.Instance.unload();
            // CampaignStuff is true for the campaign selector and set to false by the challenge
            // selector.
            LordatoGlobals.CampaignStuff = true;
            Game.Instance.load(@"data\levels\levelSelector.txscene");
            setUpMenuView();
        }

        public static void startChallengeLevelSelectScreen()
        {
            if (LordatoGlobals.SignInNotValid)
            {
                LordatoGlobals.PlayingGame = false;
                ProcessList.Instance.IsPaused = true;
                QuitUtils.quit();
                return;
            }
            startLoadScreen();
            // Challenge data is prepared instead of campaign data; otherwise the steps match the
            // campaign level select.
            LevelSelectDeserealizer.Instance.doChallenge();
            LevelLoader.Instance.loadLevel(startChallengeLevelSelectScreen2);
        }

        public static void startChallengeLevelSelectScreen2()
        {
            Game.Instance.unload();
            LordatoGlobals.CampaignStuff = false;
            Game.Instance.load(@"data\levels\levelSelectorChallenge.txscene");
            setUpMenuView();
        }

        /// <summary>
        /// Start options screen
        /// </summary>
        public static void startOptionsScreen()
        {
            // unloadAll clears every loaded scene before the options scene loads, and the graph
            // merge runs after the menu view is set.
            Game.Instance.unloadAll();
            Game.Instance.load(@"data\levels\SoundControl2.txscene");
            setUpMenuView();
            setToSceneGraph();
        }

        public static void startCreditsScreen()
        {
            Game.Instance.unloadAll();
            // The menu controller is killed, then the credits scene is shown through both the
            // campaign and menu views.
            TalbeRix.Menu.MenuController.Instance.kill();
            Game.Instance.load(@"data\levels\credits.txscene");
            campaignView();
            setUpMenuView();
            setToSceneGraph();
        }

        /// <summary>
        /// Sets up the campaign view.
        /// </summary>
        public static void campaignView()
        {
            T2DSceneCamera cam = TorqueObjectDatabase.Instance.FindObject("CampaignCamera") as T2DSceneCamera;
            if (cam == null)
            {
                cam = new T2DSceneCamera();
                TorqueObjectDatabase.Instance.Register(cam);
            }
            cam.Name = "CampaignCamera";
            // 128 by 72 is a 16:9 area; the camera sits at y -350, apart from the level camera at
            // the origin.
            cam.Extent = new Vector2(128.0f, 72.0f);
            cam.Position = new Vector2(0.0f, -350.0f);

            GUISceneview menuView = CampaignView.Instance;
            menuView.Name = "OurScreen";
            // The view fills the whole canvas area.
            menuView.Size = GUICanvas.Instance.Area;
            menuView.Folder = SuperView.Instance;
            menuView.Position = new Vector2(0, 0);
            menuView.Camera = cam;

            GUICanvas.Instance.SetContentControl(SuperView.Instance);
            SuperView.Instance.PushObjectToBack(menuView);

            DialogView.Instance.Folder = GUICanvas.Instance;
            GUICanvas.Instance.PushObjectToBack(DialogView.Instance);
        }

        /// <summary>
        /// Sets up ghost background view
        /// </summary>
        public static void ghostBGView()
        {
            T2DSceneCamera backgroundCam = TorqueObjectDatabase.Instance.FindObject("GhostBackgroundCamera") as T2DSceneCamera;
            if (backgroundCam == null)
            {
                backgroundCam = new T2DSceneCamera();
                TorqueObjectDatabase.Instance.Register(backgroundCam);
            }
            backgroundCam.Name = "GhostBackgroundCamera";
            backgroundCam.Extent = new Vector2(128.0f, 72.0f);
            // Same 128 by 72 extent as the campaign camera, placed further along y at -1050.
            backgroundCam.Position = new Vector2(0.0f, -1050.0f);

            GUISceneview backGroundMenuView = GhostBackgroundView.Instance;
            backGroundMenuView.Name = "GhostScreen";
            backGroundMenuView.Size = GUICanvas.Instance.Area;
            backGroundMenuView.Folder = SuperView.Instance;
            backGroundMenuView.Position = new Vector2(0, 0);
            backGroundMenuView.Camera = backgroundCam;

            // The ghost view is brought to the front of SuperView; campaignView pushes the
            // campaign view to the back of the same container.
            SuperView.Instance.BringObjectToFront(backGroundMenuView);
        }

        /// <summary>
        /// Initialise the protagonist's physics properties depending on which character they are
        /// </summary>
        public static void initPhysicsProperties()
        {
            // Friction, bounce and gravity come from the entry in Characters.nameToClass for the
            // main avatar's name.
            Character c = Characters.nameToClass[MainAvatar.Instance.MainAvatarName];
            List<T2DSceneObject> objs = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            // Every registered 2D object is checked; objects with a geometry component get the
            // character's friction and bounce and are moved to layer 15.
            foreach (T2DSceneObject obj in objs)
            {
                FSGeomComponent geomComponent = obj.Components.FindComponent<FSGeomComponent>();
                if (geomComponent != null)
                {
                    geomComponent.FrictionCoefficient = c.Friction;
                    geomComponent.RestitutionCoefficient = c.Bounce;
                    obj.Layer = 15;
                }
                FSPhysicsManagerComponent physComp = obj.Components.FindComponent<FSPhysicsManagerComponent>();
                if (physComp != null)
                {
                    // Gravity acts along y only, with the character's value.
                    physComp.Gravity = new Vector2(0, c.Gravity);
                }
            }
        }

        /// <summary>
        /// Sets up the level view.
        /// </summary>
        public static void levelView()
        {
            // LevelCamera gets its extent and origin position only when created, so an existing
            // camera keeps its position. 512 by 288 is four times the 128 by 72 menu area.
            T2DSceneCamera cam = TorqueObjectDatabase.Instance.FindObject("LevelCamera") as T2DSceneCamera;
            if (cam == null)
            {
                cam = new T2DSceneCamera();
                cam.Name = "LevelCamera";
                cam.Extent = new Vector2(512.0f, 288.0f);
                cam.Position = new Vector2(0f, 0f);
                TorqueObjectDatabase.Instance.Register(cam);
            }
            
            GUISceneview menuView = LevelView.Instance;
            menuView.Name = "OurScreen";
            menuView.Size = GUICanvas.Instance.Area;
            menuView.Folder = SuperView.Instance;
            menuView.Position = new Vector2(0, 0);
            menuView.Camera = cam;
            // The level camera operator gets the same camera the level view shows.
            LevelCameraOperator.Instance.Camera = cam;

            GUICanvas.Instance.SetContentControl(SuperView.Instance);
        }

        /// <summary>
        /// Sets up the network view.
        /// </summary>
        public static void networkdView()
        {
            T2DSceneCamera ourCam = TorqueObjectDatabase.Instance.FindObject("ourCam") as T2DSceneCamera;
            if (ourCam == null)
            {
                ourCam = new T2DSceneCamera();
                ourCam.Name = "ourCam";
                CameraNetworking.Instance.setOurCamera(ourCam);
                // 256 by 288 is half the width of the level camera's 512 by 288 extent, matching a
                // half-width screen.
                ourCam.Extent = new Vector2(256.0f, 288.0f);                
                TorqueObjectDatabase.Instance.Register(ourCam);
            }

            T2DSceneCamera theirCam = TorqueObjectDatabase.Instance.FindObject("theirCam") as T2DSceneCamera;
            if (theirCam == null)
            {
                theirCam = new T2DSceneCamera();
                theirCam.Name = "theirCam";
                // The remote camera copies the local extent and is placed at the local camera's
                // position plus MultiGlobals.theirCameraOffset, only when first created.
                theirCam.Extent = ourCam.Extent;
                CameraNetworking.Instance.setTheirCamera(theirCam);
                TorqueObjectDatabase.Instance.Register(theirCam);

                theirCam.Position = ourCam.Position + MultiGlobals.theirCameraOffset;
            }

            GUISceneview ourCamView = OurNetworkView.Instance;
            GUIStyle style1 = new GUIStyle();
            ourCamView.Style =style1;
            ourCamView.Name = "OurScreen";
            // Each view is the canvas area minus half its width; for a 1280 by 720 canvas both
            // views are 640 by 720.
            ourCamView.Size = GUICanvas.Instance.Area - new Vector2(GUICanvas.Instance.Area.X / 2, 0);
            ourCamView.Folder = SuperView.Instance;
            ourCamView.Position = new Vector2(0, 0);


            GUISceneview theirCamView = TheirNetworkView.Instance;
            GUIStyle style2 = new GUIStyle();
            theirCamView.Style = style2;
            theirCamView.Name = "ThierScreen";
            theirCamView.Size = GUICanvas.Instance.Area- new Vector2(GUICanvas.Instance.Area.X / 2, 0);
            theirCamView.Folder = SuperView.Instance;
            // The remote view starts at half the canvas width, for example x 640 on a 1280-wide
            // canvas.
            theirCamView.Position = new Vector2(GUICanvas.Instance.Area.X /2, 0);

            ourCamView.Camera = ourCam;
            theirCamView.Camera = theirCam;

            GUICanvas.Instance.SetContentControl(SuperView.Instance);
            // These pushes run in order, so after the last one the campaign view is first among
            // SuperView's children, then the local view, then the remote view.
            SuperView.Instance.PushObjectToBack(theirCamView);
            SuperView.Instance.PushObjectToBack(ourCamView);
            SuperView.Instance.PushObjectToBack(CampaignView.Instance);
        }

        /// <summary>
        /// Sets up the menu view
        /// </summary>
        public static void setUpMenuView()
        {
            
            // An existing Camera is reused only if its extent is 128 by 72 and its position is
            // zero.
            T2DSceneCamera cam = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");
            if (cam == null || cam.Extent != new Vector2(128.0f, 72.0f) ||
                cam.Position != Vector2.Zero)
            {
                 // In every other case a new camera is registered under the same name, and the
                 // existing one is not removed here.
                 cam = new T2DSceneCamera();
                 cam.Extent = new Vector2(128.0f, 72.0f);
                TorqueObjectDatabase.Instance.Register(cam);
                cam.Name = "Camera";
            }

            GUISceneview menuView = MenuView.Instance;
            menuView.Camera = cam;
            menuView.Name = "MenuScreen";
            menuView.Folder = GUICanvas.Instance;

            // The lobby GUI is built and parented to the canvas only after a lobby screen has set
            // the flag, and the flag is cleared so the next menu does not rebuild it.
            if (settingUpLobby)
            {
                LobbyDisplayGUI.Instance.init();
                LobbyDisplayGUI.Instance.GUI.Folder = GUICanvas.Instance;    
                settingUpLobby = false;
            }
            
        }

        /// <summary>
        /// Returns a level format string for our level names
        /// </summary>
        /// <param name="level"></param>
        public static string levelToString(int level)
        {
            // For example, level 2 gives data\levels\level_2.txscene.
            return "data\\levels\\level_" + level + ".txscene";
        }

        /// <summary>
        /// Returns a level format string for our level names for networked games
        /// </summary>
        /// <param name="level"></param>
        public static string networkLevelToString(int level)
        {
            // For example, level 2 gives data\levels\level_2_networked.txscene.
            return "data\\levels\\level_" + level + "_networked.txscene";
        }

        /// <summary>
        /// Set up death spy log menu
        /// </summary>
        public static void setupSpyLog()
        {
            // The current scene is unloaded, the stat screen becomes the canvas content, and init
            // runs after it is placed.
            Game.Instance.unload();
            GUICanvas.Instance.SetContentControl(StatScreen.Instance);
            StatScreen.Instance.init();
        }
    }
}
