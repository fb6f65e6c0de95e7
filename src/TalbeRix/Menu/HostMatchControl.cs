/*
 * Hosts a two-player system link match from a menu control. On registration it takes menu control,
 * creates a network session and shows the local gamertag if any gamer is signed in, and marks this
 * machine as host. While it holds control, each tick copies session gamertags into the lobby
 * display and updates the session. When two gamers are present it hands control to the ready
 * button. Pressing and then releasing B disposes the session, clears the shared network state and
 * returns to the multiplayer screen.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalbeRix.Globals;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;


using GarageGames.Torque.Materials;

using Microsoft.Xna.Framework.Media;

using TalbeRix.Utils;

using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Lordato.Game;

namespace TalbeRix.Menu
{
    [TorqueXmlSchemaType]
    public class HostMatchControl : TorqueComponent, ITickObject, IMenuControllable
    {
        private T2DAnimatedSprite me;
        private T2DSceneObject _readyButton;

        /// <summary>
        /// Captured at registration. The sprite is shown at largeSize (1.2 times originalSize)
        /// while it holds control.
        /// </summary>
        private Vector2 originalSize;
        private Vector2 largeSize;

        /// <summary>
        /// ProcessTick subtracts dt from this each tick, and it is reset to 0.25 seconds on gaining
        /// or losing control.
        /// </summary>
        private float coolDown;

        /// <summary>
        /// Set by pressB so that releaseB acts only after a B press reached this control.
        /// </summary>
        private bool pressedB;

        private bool sessionCreated;

        private bool backedOut;

        /// <summary>
        /// While false, ProcessTick returns early and skips both the lobby update and the session
        /// update.
        /// </summary>
        private bool possessed;

        #region Properties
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

        #endregion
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

        public void back()
        {
            backedOut = true;
            // The session is disposed before the shared reference is cleared, so no later code can
            // reach a disposed session through it.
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

        public void releaseB()
        {
            if (pressedB)
            {
                // back runs before releaseAll, so pressedB is still true during the scene unload.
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

        public void onPosses()
        {
            MenuController.Instance.Controllable = this;
            me.Size = largeSize;
            coolDown = 0.25f;
            // The session is created only when someone is signed in. The loop overwrites the
            // gamertag for each signed-in gamer, so with two gamers the last one listed is shown.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                CreateSession();
                foreach (SignedInGamer sg in SignedInGamer.SignedInGamers)
                {
                    LobbyDisplayGUI.Instance.LocalPlayerGamertag = sg.Gamertag;
                }
            }
            possessed = true;
        }
        #endregion
        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
            me.PauseAnimation();
            coolDown -= dt;
            if (!possessed)
                return;
            if (NetworkingGlobals.networkSession != null)
            {
                // Every gamer is written to one of two lobby fields, so with several remote gamers
                // the last one listed wins.
                foreach (NetworkGamer gamer in NetworkingGlobals.networkSession.AllGamers)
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
                // The hand-off requires exactly two gamers, even though the session allows up to
                // 8. After onUnPosses, possessed is false, so this component stops updating the
                // session.
                if (NetworkingGlobals.networkSession.AllGamers.Count == 2)
                {
                    IMenuControllable readybtn = ReadyButton.Components.FindComponent<ReadyBtnControl>();
                    readybtn.onPosses();
                    this.onUnPosses();
                }
            }
            // Reached only while possessed, after the gamer check on the same tick.
            if (NetworkingGlobals.networkSession != null)
                NetworkingGlobals.networkSession.Update();
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion
        #region Overrides
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
            {
                return false;
            }

            me = owner as T2DAnimatedSprite;
            // Both sizes are captured before onPosses enlarges the sprite, so originalSize is the
            // unscaled size.
            originalSize = new Vector2(me.Size.X, me.Size.Y);
            largeSize = Vector2.Multiply(me.Size, 1.2f);
            
            // Taking control during registration means the session is created as soon as the
            // control loads.
            onPosses();

            ProcessList.Instance.AddTickCallback(Owner, this);

            // Set whether or not a session was actually created.
            NetworkingGlobals.isHost = true;
            return true;
        }

        private void releaseAll()
        {
            pressedB = false;
        }

        private void CreateSession()
        {
            // Creates a system link session with 1 local gamer, at most 8 gamers and 2 private
            // slots. Host migration and join-in-progress are enabled next.
            NetworkingGlobals.networkSession = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8, 2, null);
            NetworkingGlobals.networkSession.AllowHostMigration = true;
            NetworkingGlobals.networkSession.AllowJoinInProgress = true;
            HookSessionEvents();
        }

        private void HookSessionEvents()
        {
            NetworkingGlobals.networkSession.GamerJoined +=
                new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
        }

        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        #endregion
    }
}
