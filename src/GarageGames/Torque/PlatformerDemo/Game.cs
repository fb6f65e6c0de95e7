/*
 * Wraps scene switching and pausing behind a lazily created singleton. load and aSyncLoad first
 * call unload, record the new scene name in TalbeRix.Globals.Globals.currentScene, and then pass
 * the name to the synchronous or asynchronous scene loader of StarterGame2D.Game. unload reads
 * that same global to decide what to release, so the name has to be recorded at each switch for
 * the old scene to be torn down later. Pausing goes through the shared ProcessList flag.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;

using GarageGames.Torque.FarseerEngine;



using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using TalbeRix.Utils;
using TalbeRix.Managers;
using Microsoft.Xna.Framework.Net;



using GarageGames.Torque.XNA;




namespace GarageGames.Torque.PlatformerDemo
{
    class Game
    {
        private static Game _game;

        public static Game Instance
        {
            get
            {
                // Created on first access; every later access returns the same instance.
                if (_game == null)
                {
                    _game = new Game();
                }

                return _game;
            }
        }

       

        List<TorqueObject> _players = new List<TorqueObject>();

        public Game()
        {

        }

        public void load(string level)
        {



            // Runs before the name is overwritten, because unload reads currentScene to find the
            // scene to release.
            unload();

            TalbeRix.Globals.Globals.currentScene = level;

            StarterGame2D.Game.Instance.SceneLoader.Load((level));                        

        }


        /// <summary>
        /// on slower machines, use this for loading levels that arnt a seperate level
        /// </summary>
        public void aSyncLoad(string level,AsyncCallback callback)
        {
            unload();
            TalbeRix.Globals.Globals.currentScene = level;

            StarterGame2D.Game.Instance.AsyncSceneLoader.LoadScene(level, new List<Assembly>(), callback, new object());



        }
        public void unload()
        {

            // Scenes whose name contains one of these markers after its first character are left
            // loaded, together with the physics state.
            if (TalbeRix.Globals.Globals.currentScene.IndexOf("CampaignOverlay") > 0)
            {
                return;
            }


            if (TalbeRix.Globals.Globals.currentScene.IndexOf("ghostBackground") > 0)
            {
                return;
            }


            if (TalbeRix.Globals.Globals.currentScene.IndexOf("MultiOverlay") > 0)
            {
                return;
            }


            // Skipped once an earlier unload has cleared the name, so repeated calls do not
            // release the same scene twice.
            if (TalbeRix.Globals.Globals.currentScene != "")
            {
                StarterGame2D.Game.Instance.SceneLoader.Unload((TalbeRix.Globals.Globals.currentScene));
                TalbeRix.Globals.Globals.currentScene = "";


                // The physics simulator is cleared along with the scene. A forced collection then
                // runs, and the calling thread blocks for one second.
                FSPhysicsSwitchboard.SimulatorInstance.Clear();


                System.GC.Collect();
                System.Threading.Thread.Sleep(1000);
            }


        }





        /// <summary>
        /// Unlike unload, this releases every loaded scene with no overlay exceptions. It always
        /// clears the physics simulator, collects and sleeps for one second.
        /// </summary>
        public void unloadAll()
        {
            StarterGame2D.Game.Instance.SceneLoader.UnloadAllScenes();
            TalbeRix.Globals.Globals.currentScene = "";


            FSPhysicsSwitchboard.SimulatorInstance.Clear();

            System.GC.Collect();
            System.Threading.Thread.Sleep(1000);
        }



        public void pauseGame()
        {
            ProcessList.Instance.IsPaused = true;
        }

        /// <summary>
        /// Flips the same global flag that pauseGame sets.
        /// </summary>
        public void togglePause()
        {

            if (ProcessList.Instance.IsPaused)
            {
                ProcessList.Instance.IsPaused = false;


            }
            else
            {
                ProcessList.Instance.IsPaused = true;

            }
        }
    }
}
