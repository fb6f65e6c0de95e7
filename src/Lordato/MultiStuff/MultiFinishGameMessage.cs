/*
 * Shows the end-of-match screen of a two-player game and lets the player flip between their own
 * multiplayer stats and the other player's. On registration the component positions its owner,
 * takes the menu controller's input and asks for ticks. On its first tick it builds nine centred
 * text objects mounted on the owner's link points 1 to 9. Every tick then rewrites all nine texts
 * from MultiGlobals, LordatoGlobals.Stats and the gamertags held by LobbyDisplayGUI. The bumpers
 * toggle which player's stats are shown, and releasing Back disposes the shared network session.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.Materials;
using GarageGames.Torque.XNA;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;




using Lordato.Globals;
using Lordato.Utils;
using GarageGames.Torque.PlatformerDemo;
using Lordato.GUI;



namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class MultiFinishGameMessage : TorqueComponent, ITickObject, TalbeRix.Menu.IMenuControllable
    {
        private static int succesfulClones = 0;

        private InSceneTextElement _topMessage;
        private InSceneTextElement _middleMessage;

        private InSceneTextElement _bottomMessage;
        private InSceneTextElement _Stat1;
        private InSceneTextElement _Stat2;
        private InSceneTextElement _Stat3;
        private InSceneTextElement _Stat4;
       


        private InSceneTextElement _instruction1;
        private InSceneTextElement _instruction2;


        /// <summary>
        /// Set on the first tick, so the text objects are created only once.
        /// </summary>
        private bool _doneSetup = false;

        private T2DSceneObject _myTextCloneable;

        public T2DSceneObject MyTextCloneable
        {
            get { return _myTextCloneable; }
            set { _myTextCloneable = value; }
        }




        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region ITickObject Members



        #region IMenuControllable Members
        public void moveLeft()
        {
        }

        public void moveRight()
        {
        }

        public void moveDown()
        {
        }

        public void moveUp()
        {
        }

        public void stop()
        {
        }

        public void press()
        {
        }

        public void release()
        {
        }
        bool _pressB;
        bool _backPressed;
        /// <summary>
        /// Only records the press; the session is torn down on release, so a release with no
        /// recorded press does nothing.
        /// </summary>
        public void pressBack()
        {
            _backPressed = true;
        }

        public void releaseBack()
        {

            if (_backPressed)
            {

                releaseAll();
                
                // Dispose runs only on a live session, but the global is cleared either way, so
                // later code sees no session.
                if (TalbeRix.NetworkingGlobals.networkSession != null)
                    TalbeRix.NetworkingGlobals.networkSession.Dispose();
                TalbeRix.NetworkingGlobals.networkSession = null;

             
            }
        }

        public void pressB()
        {
        }

        public void releaseB()
        {
        }

        public void pressX()
        {
        }

        public void releaseX()
        {
        }

        public void back()
        {
        }

        public void start()
        {
        }



        /// <summary>
        /// Shared by both bumpers; set on press and cleared by releaseAll.
        /// </summary>
        bool _bumperPressed = false;
       
        public void rBumperPress()
        {
           _bumperPressed=true;
        }

        public void rBumperRelease()
        {

            // Toggles only when a press was recorded since the last releaseAll, so one press and
            // release gives exactly one flip.
            if (_bumperPressed)
            {
                releaseAll();
                
                ourStats = !ourStats;

            }

        }



        public void lBumperPress()
        {
            _bumperPressed = true;
        }

        /// <summary>
        /// Clears pending presses and flips the stats view without checking _bumperPressed.
        /// </summary>
        public void lBumperRelease()
        {
            releaseAll();
            ourStats = !ourStats;

        }







        public void onUnPosses()
        {

        }

        public void onPosses()
        {
        }

        /// <summary>
        /// Clears the bumper and Back flags together, so after any of these releases, a release of
        /// another button does nothing until that button is pressed again.
        /// </summary>
        private void releaseAll()
        {
            _bumperPressed = false;
            _backPressed = false;
        }

        #endregion



        /// <summary>
        /// True shows the local player's stats and false the other player's. It starts false, so
        /// the opponent's stats appear first.
        /// </summary>
        private bool ourStats;
        public virtual void ProcessTick(Move move, float dt)
        {
            // The text objects are built here rather than in _OnRegister, so they first exist on
            // the component's first tick. The order of the calls fixes which link point carries
            // each line.
            if (!_doneSetup)
            {

                _doneSetup = true;
                _topMessage = cloneText(1);
                _middleMessage = cloneText(2);
                _bottomMessage = cloneText(3);
                _Stat1 = cloneText(4);
                _Stat2 = cloneText(5);
                _Stat3 = cloneText(6);
                _Stat4 = cloneText(7);
                _instruction1 = cloneText(8);
                _instruction2 = cloneText(9);



            }

            




            // Until the other player has finished, the screen shows a wait message instead of a
            // result.
            if (MultiGlobals.TheyFinishedPlaying)
            {
                if (MultiGlobals.youWon)
                {
                    _topMessage.Text = "You Won!";
                }
                else
                {
                    _topMessage.Text = "You Lost.";
                }
                _middleMessage.Text = "";
            }
            else
            {
                _topMessage.Text = "Please Wait.";
                _middleMessage.Text = "Quiting early will be punished";

            }


            // ourStats chooses both the heading's gamertag and the source of the figures, so the
            // heading always matches the stats below it.
            if (ourStats)
            {
                _bottomMessage.Text=LobbyDisplayGUI.Instance.LocalPlayerGamertag + "'s Multi-Player Stats.";
                _Stat1.Text = "Wins: " + LordatoGlobals.Stats.MultiWins;
                _Stat2.Text = "Losses: " + LordatoGlobals.Stats.MultiLoses;
                _Stat3.Text = "Did not finish: " + LordatoGlobals.Stats.MultiDNF;
                _Stat4.Text = "Average score: " + LordatoGlobals.Stats.MultiAvgScore;
            }
            else
            {

                _bottomMessage.Text = LobbyDisplayGUI.Instance.NonLocalPlayerGamertag + "'s Multi-Player Stats.";
                _Stat1.Text = "Wins: " + MultiGlobals.TheirMultiWins;
                _Stat2.Text = "Losses: " + MultiGlobals.TheirMultiLosses;
                _Stat3.Text = "Did not finish: " + MultiGlobals.TheirDNFs;
                _Stat4.Text = "Average score: " + MultiGlobals.TheirAvgScore;
 

            }


            _instruction1.Text = "Press (RB) or (LB) to see stats";
            _instruction2.Text = "Press (Back) to exit";



        }




        /// <summary>
        /// Creates a text object as wide as the owner minus 2 and 6 tall, registers it and mounts
        /// it on the link point named LinkPoint plus the given number (for example LinkPoint4 for
        /// the first stat line). ProcessTick replaces the placeholder text on the same tick.
        /// </summary>
        private InSceneTextElement cloneText(int mountPoint)
        {
            T2DSceneObject textObject = new T2DSceneObject();
            textObject.Size = new Vector2(SceneObject.Size.X-2,6);
            InSceneTextElement ourComponent = new InSceneTextElement();
            ourComponent.OurJustify = GarageGames.Torque.GUI.TextAlignment.JustifyCenter;
            ourComponent.Text = "000000000000000's Multi-Player Stats.";
            textObject.Components.AddComponent(ourComponent);
            TorqueObjectDatabase.Instance.Register(textObject);
            textObject.Mount(SceneObject, "LinkPoint" + mountPoint, true);

            succesfulClones += 1;
            return ourComponent;

        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            if (!(owner is T2DSceneObject)) return false;

            // The owner is centred horizontally on 16:9 screens and shifted less far left
            // otherwise. For a width of 600, X is -300 or -200, and Y is fixed at -350 in both
            // cases.
            if (ResolutionUtils.is16x9())
            {
                SceneObject.Position = new Vector2(-SceneObject.Size.X / 2, -350);
            }
            else
            {
                
                SceneObject.Position = new Vector2(-SceneObject.Size.X / 3, -350);

            }

            // The controller is killed before this component claims it as the target for menu
            // input.
            TalbeRix.Menu.MenuController.Instance.kill();
            TalbeRix.Menu.MenuController.Instance.Controllable = this;
            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();

        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
