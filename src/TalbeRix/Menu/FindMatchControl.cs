/*
 * Menu control for joining a system-link match. On registration it takes menu focus, marks this
 * machine as not the host and asks the process list to tick it. On each tick while it has focus,
 * if no session exists and a gamer is signed in, it searches, joins the first session found and
 * hooks its events. Once a session exists it copies gamertags to the lobby display and, when two
 * gamers are present, hands focus to the ready button. Backing out disposes the session and
 * returns to the multiplayer screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using TalbeRix.Utils;
using GarageGames.Torque.PlatformerDemo;

namespace TalbeRix.Menu
{
    /// <summary>
    /// Find a match over system link, join the first session that is hosting a multiplayer game
    /// </summary>
    [TorqueXmlSchemaType]
    public class FindMatchControl : TorqueComponent, ITickObject, IMenuControllable
    {
        /// <summary>
        /// The owner as an animated sprite, resized between originalSize and largeSize to show
        /// focus.
        /// </summary>
        T2DAnimatedSprite me;
        T2DSceneObject _readyButton;

        Vector2 originalSize;
        /// <summary>
        /// 1.2 times the size at registration, used while this control has focus.
        /// </summary>
        Vector2 largeSize;

        float coolDown;

        /// <summary>
        /// Cleared by onUnPosses; while false, ProcessTick returns after the cooldown step, so no
        /// searching or session updates happen here.
        /// </summary>
        bool possessed = true;


        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject ReadyButton
        {
            get { return _readyButton; }
            set { _readyButton = value; }
        }

        #region IMenuControllable Members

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



            bool backedOut = false;
            /// <summary>
            /// Disposes any joined session and nulls both shared networking fields before unloading
            /// the scene and showing the multiplayer screen.
            /// </summary>
            public void back()
            {
                backedOut = true;
                NetworkingGlobals.availableSessions = null;
                if (NetworkingGlobals.networkSession != null)
                    NetworkingGlobals.networkSession.Dispose();
                NetworkingGlobals.networkSession = null;
                GarageGames.Torque.PlatformerDemo.Game.Instance.unload();
                StartUtils.startMultiScreen(false);
            }

            public void start()
            {
            }

            public void onUnPosses()
            {
                me.Size = originalSize;
                coolDown = 0.25f;
                possessed = false;
            }

            bool pressedB = false;
            /// <summary>
            /// Back runs only on a release that follows a press seen by this control, so a lone
            /// release does nothing; releaseAll then clears the flag.
            /// </summary>
            public void releaseB()
            {
                if (pressedB)
                {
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
            /// Makes this the MenuController's target and enlarges the sprite.
            /// </summary>
            public void onPosses()
            {
                MenuController.Instance.Controllable = this;
                me.Size = largeSize;
                coolDown = 0.25f;
                possessed = true;
            }

        #endregion

        public virtual void ProcessTick(Move move, float dt)
        {
            // The animation is paused every tick, so the sprite stays on its current frame.
            me.PauseAnimation();
            coolDown -= dt;


            if (!possessed) return;

            // A search runs only when no search result or session is held and a gamer is signed
            // in. If nothing is found, both fields stay null and the search repeats on the next
            // tick.
            if (NetworkingGlobals.availableSessions == null && NetworkingGlobals.networkSession == null && Gamer.SignedInGamers.Count > 0)
            {
                // Find blocks until the system-link search completes; 1 is the maximum number of
                // local gamers.
                NetworkingGlobals.availableSessions = NetworkSession.Find(NetworkSessionType.SystemLink, 1, null);
                NetworkingGlobals.selectedSessionIndex = 0;

                if (NetworkingGlobals.availableSessions.Count > 0)
                {
                    // selectedSessionIndex was just reset to 0, so the first listed session is the
                    // one joined.
                    NetworkingGlobals.networkSession = NetworkSession.Join(NetworkingGlobals.availableSessions[NetworkingGlobals.selectedSessionIndex]);
                    HookSessionEvents();
                }
                // The result collection is disposed and dropped whether or not a session was
                // joined.
                NetworkingGlobals.availableSessions.Dispose();
                NetworkingGlobals.availableSessions = null;
            }

                
                
            if (NetworkingGlobals.networkSession != null)
            {
                foreach (NetworkGamer gamer in NetworkingGlobals.networkSession.AllGamers)
                {
                    if (gamer.IsLocal)
                        LobbyDisplayGUI.Instance.LocalPlayerGamertag = gamer.Gamertag;
                    else
                        LobbyDisplayGUI.Instance.NonLocalPlayerGamertag = gamer.Gamertag;
                }

                // With exactly two gamers, focus moves to the ReadyButton's ReadyBtnControl, and
                // onUnPosses clears possessed so later ticks stop early.
                if (NetworkingGlobals.networkSession.AllGamers.Count == 2)
                {
                    IMenuControllable readyBtn = _readyButton.Components.FindComponent<ReadyBtnControl>();
                    readyBtn.onPosses();
                    onUnPosses();
                }
            }

            if (NetworkingGlobals.networkSession != null)
            {
                // Pumps the session on each tick while this control has focus, which is what
                // delivers events such as GamerJoined.
                NetworkingGlobals.networkSession.Update();
            }
        }

        public virtual void InterpolateTick(float k)
        {}

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            

            me = (owner as T2DAnimatedSprite);

            originalSize = new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);

            // Calling onPosses here gives this control menu focus as soon as it is registered.
            onPosses();

            GarageGames.Torque.Sim.ProcessList.Instance.AddTickCallback(Owner, this);

            // The joining side is not the host; loadFirstMultiLevel reads this flag to pick the
            // level order.
            NetworkingGlobals.isHost = false;
            return true;
        }




        void HookSessionEvents()
        {
            NetworkingGlobals.networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
            
        }

        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {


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
