/*
 * Keeps a session-terminated dialog object only when its is16x9 flag matches the current screen
 * shape and MultiGlobals.sessionTerminated is set. Otherwise it marks its owner for deletion
 * during registration, so authoring one 16:9 and one 4:3 copy leaves at most one alive. The tick
 * methods do nothing.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lordato.Globals;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class SessionTerminatedDialog : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        private bool _is16x9;

        public bool is16x9
        {
            get { return _is16x9; }
            set { _is16x9 = value; }
        }

        #region ITickObject Members
        public virtual void ProcessTick(Move move, float dt)
        {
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
                return false;

            // If they don't match, we delete ourself
            if (Lordato.Utils.ResolutionUtils.is16x9())
            {
                if (!_is16x9)
                    SceneObject.MarkForDelete = true;
            }
            else if (_is16x9)
                SceneObject.MarkForDelete = true;

            // The session check only matters when the resolution matched. For example, a 16:9 copy
            // on a 16:9 screen is still deleted while sessionTerminated is false.
            if (!SceneObject.MarkForDelete)
                if (!MultiGlobals.sessionTerminated)
                    SceneObject.MarkForDelete = true;

            // The position is reset to the origin even when the owner has just been marked for
            // deletion.
            SceneObject.Position = Vector2.Zero;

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
        #endregion
    }
}
