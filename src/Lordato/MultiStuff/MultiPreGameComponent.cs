/*
 * Holds an object at a display spot and shows it when the "StartChooseAvatar" event fires. If
 * AlsoRemove is set, the "WereLoadingLevel" event moves it to LordatoGlobals.offScreen. The
 * display spot is the owner's position at registration, unless a marker object is set. With a
 * marker, the marker's position is used, the marker is hidden at registration and the first
 * onScreen call deletes it. ProcessTick is empty, and this component does not add itself to the
 * tick list.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.GUI;
using Lordato.Globals;
using GarageGames.Torque.GameUtil;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class MultiPreGameComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Optional placeholder object whose position becomes the display spot.
        /// </summary>
        private T2DSceneObject _multiPreGameMarker = null;
        /// <summary>
        /// Serialized flag, read at both registration and unregistration. It must have the same
        /// value at both times so the matching "WereLoadingLevel" handler is removed.
        /// </summary>
        private bool _alsoRemove = false;

        /// <summary>
        /// Position used by onScreen. It is set from the owner, or from the marker when one is
        /// present.
        /// </summary>
        Vector2 onScreenVec;

        /// <summary>
        /// Gets the scene object associated to this component.
        /// </summary>
        /// <returns>T2DSceneObject</returns>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        //
        // PROPERTIES
        //

        public T2DSceneObject MultiPreGameMarker
        {
            get { return _multiPreGameMarker; }
            set { _multiPreGameMarker = value; }
        }

        [TorqueXmlSchemaType()]
        public bool AlsoRemove
        {
            get { return _alsoRemove; }
            set { _alsoRemove = value; }
        }

        #region overrides

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        #endregion overrides

        #region ITickObject Members

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region TorqueComponent overrides

        /// <summary>
        /// Assists in copying the settings of one particular component to another.
        /// </summary>
        /// <param name="obj">TorqueComponent</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            MultiPreGameComponent component = obj as MultiPreGameComponent;

            // Copies refer to the same marker object rather than separate ones.
            component.MultiPreGameMarker = MultiPreGameMarker;
            component.AlsoRemove = AlsoRemove;
        }

        #endregion TorqueComponent overrides

        #region Utility Functions

        public void onScreen()
        {
            // The first call takes the marker's position, deletes the marker and clears the field.
            // Later calls reuse the stored position.
            if (_multiPreGameMarker != null)
            {
                onScreenVec = MultiPreGameMarker.Position;
                MultiPreGameMarker.MarkForDelete = true;
                _multiPreGameMarker = null;
            }
            // offScreen only moves the object and never hides it, so visibility set here stays on.
            SceneObject.Visible = true;
            SceneObject.Position = onScreenVec;
        }

        public void offScreen()
        {
            // Moves the object only; onScreenVec is kept, so a later onScreen returns it to the
            // same spot.
            SceneObject.Position = LordatoGlobals.offScreen;
        }

        #endregion
        /// <summary>
        /// Register any interfaces (mostly Managers) that this component uses/interacts with.
        /// </summary>
        /// <param name="owner">TorqueObject</param>
        /// <returns>success</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Defaults to the owner's own position when no marker is given.
            onScreenVec = SceneObject.Position;
            EventRouter.Instance.add("StartChooseAvatar", new EventRouter.eventDelegate(this.onScreen));
            if (_alsoRemove)
            {
                EventRouter.Instance.add("WereLoadingLevel", new EventRouter.eventDelegate(this.offScreen));
            }
            if (_multiPreGameMarker != null)
            {
                // The marker is hidden but kept until onScreen deletes it.
                _multiPreGameMarker.Visible = false;
                onScreenVec = MultiPreGameMarker.Position;
            }
            return true;
        }

        /// <summary>
        /// Unregister any interfaces (mostly Managers) registered as part of _OnRegister.
        /// </summary>
        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove("StartChooseAvatar", new EventRouter.eventDelegate(this.onScreen));
            if (_alsoRemove)
            {
                EventRouter.Instance.remove("WereLoadingLevel", new EventRouter.eventDelegate(this.offScreen));
            }
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
