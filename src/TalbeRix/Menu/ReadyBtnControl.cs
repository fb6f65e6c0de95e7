/*
 * Drives the lobby ready button of a networked two-player match through the menu controller. While
 * possessed, the button is shown enlarged, and each tick it writes both gamertags into
 * LobbyDisplayGUI. If fewer than two gamers are in the session, it hands control back to the host
 * or find-match button. It lets the host start the game once everyone is ready, pumps the session
 * and, when the session reaches Playing, leaves the process list and starts the network game.
 * Press and release mark local gamers ready; B first cancels readiness and otherwise leaves the
 * session. All of this reads the shared TalbeRix.NetworkingGlobals.networkSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;



using TalbeRix.Utils;
using Lordato.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using GarageGames.Torque.PlatformerDemo;
using Microsoft.Xna.Framework.GamerServices;



namespace TalbeRix.Menu
{
        [TorqueXmlSchemaType]
        public class ReadyBtnControl : TorqueComponent, ITickObject, IMenuControllable
        {
            private T2DAnimatedSprite me;
            private T2DSceneObject _waitButton;

            /// <summary>
            /// originalSize is the size at registration and largeSize is 1.2 times it, so a 200 by
            /// 50 button grows to 240 by 60 while possessed.
            /// </summary>
            private Vector2 originalSize; Vector2 largeSize;

            /// <summary>
            /// Set to 0.25 seconds on every change of possession and counted down each tick with no
            /// floor. release is ignored while it is above zero, so a release within a quarter
            /// second of gaining focus does nothing.
            /// </summary>
            private float coolDown = 0;
            private bool pressedB = false;

            private bool pressed = false;
            private bool backedOut = false;
            private bool possessed = false;


            public T2DSceneObject SceneObject
            {
                get { return Owner as T2DSceneObject; }
            }

            /// <summary>
            /// Must carry a HostMatchControl or a FindMatchControl, which receives control when the
            /// session has fewer than two gamers.
            /// </summary>
            [TorqueXmlSchemaType]
            public T2DSceneObject WaitButton
            {
                get { return _waitButton; }
                set { _waitButton = value; }
            }
            #region ITickObject Members






            public void rBumperPress()
            {
            }

            public void rBumperRelease()
            {
            }


            public void lBumperPress()
            {

            }

            public void lBumperRelease()
            {

            }



            public void pressBack()
            {
            }

            public void releaseBack()
            {
            }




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

                pressed = true;
            }






            /// <summary>
            /// Marks every local gamer ready and shows frame 1. It needs a live session, because
            /// networkSession is read without a null check.
            /// </summary>
            public void release()
            {

                if (coolDown > 0)
                    return;

                if (pressed)
                {



                    //get local sesions
                    foreach (NetworkGamer gamer in TalbeRix.NetworkingGlobals.networkSession.AllGamers)
                    {
                        if (gamer.IsLocal)
                        {
                            
                            gamer.IsReady = true;

                            me.SetAnimationFrame(1);

                        }
                    }

                }

               





            }
            /// <summary>
            /// Leaves the match: clears the list of available sessions, disposes and clears the
            /// session, unloads the current scene and returns to the multiplayer screen.
            /// </summary>
            public void back()
            {
                backedOut = true;
                TalbeRix.NetworkingGlobals.availableSessions = null;
                if (TalbeRix.NetworkingGlobals.networkSession != null)
                    TalbeRix.NetworkingGlobals.networkSession.Dispose();
                TalbeRix.NetworkingGlobals.networkSession = null;

                GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
                StartUtils.startMultiScreen(false);
                


            }



            public void start()
            {
            }
            #endregion


            /// <summary>
            /// Restores the normal size, hides the button on frame 0 and restarts the cooldown;
            /// ProcessTick keeps the button hidden while possessed is false.
            /// </summary>
            public void onUnPosses()
            {
                me.Size = originalSize;

                coolDown = .25f;
                possessed = false;
                me.Visible = false;
                me.SetAnimationFrame(0);
             
               

            }





            public void releaseB()
            {


                // A B release acts only after a B press. If a local gamer is ready, the first one
                // found is set to not ready and the method returns, so backing out takes another B
                // press once no local gamer is ready.
                if (pressedB)
                {

                    if (TalbeRix.NetworkingGlobals.networkSession!=null)
                    {


                        

                        //get local sessions
                        foreach (NetworkGamer gamer in TalbeRix.NetworkingGlobals.networkSession.AllGamers)
                        {
                            if (gamer.IsLocal && gamer.IsReady)
                            {
                                releaseAll();
                                gamer.IsReady = false;
                                me.SetAnimationFrame(0);

                                return;

                             

                            }
                        }
                        // Pumps the session once more before back disposes it.
                        TalbeRix.NetworkingGlobals.networkSession.Update();
                    }
                    

                    back();
                    

                    releaseAll();

                }


              
            }



            public void pressB()
            {

                pressedB = true;


            }



            public void releaseX()
            {

            }

            public void pressX()
            {


            }

            




            /// <summary>
            /// Claims the menu controller, enlarges and shows the button on frame 0, and starts the
            /// cooldown.
            /// </summary>
            public void onPosses()
            {
             


                MenuController.Instance.Controllable = this;
                me.Size = largeSize;

                coolDown = .25f;
                possessed = true;
                me.Visible = true;

                me.SetAnimationFrame(0);
                
            }








        















            public virtual void ProcessTick(Move move, float dt)
            {

               

                // Paused every tick so the sprite stays on the frame the code sets: 0 for not
                // ready, 1 for ready.
                me.PauseAnimation();


                coolDown -= dt;



                if (!possessed)
                {
                    me.Visible = false;
                    me.SetAnimationFrame(0);
                    return;
                }



                // With fewer than two gamers, control moves to the wait button's HostMatchControl,
                // or to its FindMatchControl if there is none. That control is possessed before
                // this one gives up control.
                if (TalbeRix.NetworkingGlobals.networkSession.AllGamers.Count < 2)
                {

                    IMenuControllable waitControl = _waitButton.Components.FindComponent<HostMatchControl>();

                    if(waitControl==null)
                    {
                        waitControl=  _waitButton.Components.FindComponent<FindMatchControl>();
                    }
                    


                    waitControl.onPosses();
                    onUnPosses();

                    return;
                }



                if (TalbeRix.NetworkingGlobals.networkSession != null)
                {
                    // Both tags are cleared and refilled each tick; with more than one remote
                    // gamer, the last one listed is shown.
                    LobbyDisplayGUI.Instance.LocalPlayerGamertag = "";
                    LobbyDisplayGUI.Instance.NonLocalPlayerGamertag = "";

                    //get local sessions
                    foreach (NetworkGamer gamer in TalbeRix.NetworkingGlobals.networkSession.AllGamers)
                    {
                            if (gamer.IsLocal)
                            {
                                LobbyDisplayGUI.Instance.LocalPlayerGamertag = gamer.Gamertag;

                            }
                            else
                            {
                                LobbyDisplayGUI.Instance.NonLocalPlayerGamertag = gamer.Gamertag;

                            }
                    }

                   
                }



                

                //if it is the host and everyone is ready
                if (TalbeRix.NetworkingGlobals.networkSession.IsHost && TalbeRix.NetworkingGlobals.networkSession.IsEveryoneReady && TalbeRix.NetworkingGlobals.networkSession.SessionState==NetworkSessionState.Lobby)
                {
                    //change session state
                    TalbeRix.NetworkingGlobals.networkSession.StartGame();



                }



                


             

                //for clients, if its priv sessions then once all gamers are ready the session state will
                //go to playing
                //see if the sessions updated
                if (TalbeRix.NetworkingGlobals.networkSession != null)
                {
                    // Pumping the session here lets a state change, such as the host's StartGame,
                    // show up in SessionState before the check below.
                    TalbeRix.NetworkingGlobals.networkSession.Update();
                }





                //change state for both
                if (TalbeRix.NetworkingGlobals.networkSession.SessionState == NetworkSessionState.Playing)
                {
                    // Removing the sprite from the process list stops further ticks, so the
                    // network game is started once.
                    onUnPosses();
                    ProcessList.Instance.RemoveObject(me);
                    StartUtils.startNetworkGame();
                   


                }


             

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

                // The owner must be a T2DAnimatedSprite; the check above only ensures a
                // T2DSceneObject.
                me = (owner as T2DAnimatedSprite);


                originalSize = new Vector2(me.Size.X, me.Size.Y);
                largeSize = Vector2.Multiply(me.Size, 1.2f);


                // Stays hidden until onPosses makes it visible.
                me.Visible = false;


                ProcessList.Instance.AddTickCallback(owner, this);

                return true;
            }


            private void releaseAll()
            {
                pressedB = false;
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
