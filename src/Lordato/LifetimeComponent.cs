/*
 * Counts down a lifetime on a 2D scene object each tick and deletes the object once the time runs
 * out. The component attaches only to T2DSceneObject owners and adds itself to the tick list when
 * it registers. Once the time drops below zero, it marks the owner for deletion and removes the
 * owner from the process list.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class LifetimeComponent : TorqueComponent, ITickObject, IPauseable
    {
        #region CONSTRUCTORS

        public LifetimeComponent() { }

        #endregion

        #region GENERAL METHODS

        public void ProcessTick(Move move, float dt)
        {
            LifeTime -= dt;

            // The test is strictly below zero, so a LifeTime of 0 survives until the first tick
            // subtracts dt. A negative starting value is deleted on the first tick.
            if (LifeTime < 0)
            {
                SceneObject.MarkForDelete = true;
                ProcessList.Instance.RemoveObject(SceneObject);
            }
        }

        /// <summary>
        /// Interpolate the ObjectState from last tick to current tick.  This is done so the
        /// scenegraph gets a nice smoothly changing signal for where this object is rendered.
        /// </summary>
        /// <param name="k">How much to interpolate (a value between 0 and 1).</param>
        public void InterpolateTick(float k) { }

        #endregion

        #region HELPER METHODS

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            LifetimeComponent cloneObject = obj as LifetimeComponent;
            // Copies the current value, so a clone made after time has passed gets the remaining
            // time, not the starting one.
            cloneObject.LifeTime = LifeTime;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for owners that are not T2DSceneObjects, because SceneObject is
            // what gets marked for deletion.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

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

        #endregion

        #region PUBLIC ACCESSORS

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public float LifeTime
        {
            get { return _lifeTime; }
            set { _lifeTime = value; }
        }

        #endregion


        #region PRIVATE MEMBER VARIABLES
        private float _lifeTime;
        #endregion
    }
}
