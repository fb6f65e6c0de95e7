using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.FarseerEngine;


namespace Lordato.GhostBackground
{
    /// <summary>
    /// <para>
    /// TorqueComponent that emits drifting "ghost" copies of shapes in the background. It is also an ITickable itself.
    /// </para>
    /// <para>
    /// Ghost templates are queued by addToList and emitted from scene objects whose names contain "Emit".
    /// It is also a child of TorqueComponent and must override abstract methods.
    /// </para>
    /// </summary>
    [TorqueXmlSchemaType()]
    public class GhostBackground : TorqueComponent, ITickObject
    {
        #region Static Members

        /// <summary>
        /// static ref made available to other classes in xml.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static GhostBackground Instance = null;

        #endregion

        #region Class Properties / Accessors


        /// <summary>
        /// A property that casts the Owner object as T2DSceneObject.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        
        #region Protected Members

        /// <summary>
        /// A list of positions from which ghost objects are emitted
        /// </summary>
        List<Vector2> emmisionPoints = new List<Vector2>();

        /// <summary>
        /// Queue of ghost templates waiting to be emitted. It is populated by addToList
        /// and consumed one entry at a time by tryEmit.
        /// </summary>
        List<T2DSceneObject> _creationQueue = new List<T2DSceneObject>();

        /// <summary>
        /// Private float that counts down to the next ghost emission.
        /// When this value drops below zero, a new ghost is created and emitElapsed is
        /// reset to a random value within _intermission.
        /// </summary>
        float emitElapsed = 0;

        /// <summary>
        /// Index reference to emmisionPoints. Used to test that we don't create two
        /// ghosts at the same spot consecutively.
        /// </summary>
        int _lastEmitIndex;

        #endregion
        #region Private Members

        /// <summary>
        /// This Vector2 tracks the min/max range values for the time delay when new
        /// ghost objects are created.
        /// </summary>
        private Vector2 _intermission;

        /// <summary>
        /// A Vector2 that tracks the min/max values for the speed at which new ghost objects are created.
        /// These values are passed into the created ghost objects.
        /// </summary>
        private Vector2 _minMaxSpeed;

        /// <summary>
        /// A Vector2 that tracks the min/max values for the angular velocity at which new ghost
        /// objects are created. These values are passed into the created ghost objects.
        /// </summary>
        private Vector2 _angularVelocityRange;

        private T2DSceneObject _ghost45;
        private T2DSceneObject _ghostSmallRect;
        private T2DSceneObject _ghostBullet;
        private T2DSceneObject _ghostHourglass;
        private T2DSceneObject _ghostCircle;
        private T2DSceneObject _ghostEqua;
        private T2DSceneObject _ghostY;
        private T2DSceneObject _ghostCross;
        private T2DSceneObject _ghostSidewaysT;
        private T2DSceneObject _ghostLargeRect;
        private T2DSceneObject _ghostSquare;

        #endregion

        #region Accessors

        /// <summary>
        /// Accessor for _intermission, a Vector2 that tracks the min/max range values for the time
        /// delay when new ghost objects are created.
        /// </summary>
        [TorqueXmlSchemaType()]
        public Vector2 Intermission
        {
            get { return _intermission; }
            set { _intermission = value; }
        }

        /// <summary>
        /// Accessor for _minMaxSpeed, a Vector2 that sets the min and max speed for when ghost
        /// objects are created.
        /// </summary>
        [TorqueXmlSchemaType()]
        public Vector2 MinMaxSpeed
        {
            get { return _minMaxSpeed; }
            set { _minMaxSpeed = value; }
        }

        /// <summary>
        /// Accessor for _angularVelocityRange, a Vector2 that tracks the min/max values
        /// for the angular velocity at which new ghost objects are created.
        /// </summary>
        public Vector2 AngularVelocityRange
        {
            get { return _angularVelocityRange; }
            set { _angularVelocityRange = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject Ghost45
        {
            get { return _ghost45; }
            set { _ghost45 = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostSmallRect
        {
            get { return _ghostSmallRect; }
            set { _ghostSmallRect = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostBullet
        {
            get { return _ghostBullet; }
            set { _ghostBullet = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostHourglass
        {
            get { return _ghostHourglass; }
            set { _ghostHourglass = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostCircle
        {
            get { return _ghostCircle; }
            set { _ghostCircle = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostEqua
        {
            get { return _ghostEqua; }
            set { _ghostEqua = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostY
        {
            get { return _ghostY; }
            set { _ghostY = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostCross
        {
            get { return _ghostCross; }
            set { _ghostCross = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostSidewaysT
        {
            get { return _ghostSidewaysT; }
            set { _ghostSidewaysT = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostLargeRect
        {
            get { return _ghostLargeRect; }
            set { _ghostLargeRect = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject GhostSquare
        {
            get { return _ghostSquare; }
            set { _ghostSquare = value; }
        }

        #endregion
        #endregion

        #region Implementation of ITickObject

        /// <summary>
        /// Implements ITickObject interface. Handles creating ghost objects.
        /// </summary>
        /// <param name="move">Inherited param from ITickObject that is not used.</param>
        /// <param name="dt">Elapsed time passed in from ProcessList</param>
        public virtual void ProcessTick(Move move, float dt)
        {
            //Don't do anything if an abnormal amount of time has passed (usually after being
            // destroyed and recreated. Things, like this, will take over a second to
            // catch up. you don't want that.
            if (dt > 0.25f)
                return;

            //attempt to emit a new ghost object every possible second.
            //should be random timing
            emitElapsed -= dt;

            if (emitElapsed < 0)
            {
                tryEmit();
                emitElapsed = TorqueUtil.GetFastRandomFloat(_intermission.X, _intermission.Y);
            }

            if (emmisionPoints.Count < 1)
                findEmissionPoints();

        }

        #endregion

        #region ProcessTick Helper Methods
        /// <summary>
        /// calls creation queue, creates a ghost object, applies physics to it,
        /// randomly chooses emission point, registers Torque Object, and
        /// removes it from creationQueue.
        /// </summary>
        private void tryEmit()
        {
            //Emit only if we have stuff to emit and somewhere to emit it from
            if (_creationQueue.Count > 0 && emmisionPoints.Count > 0)
            {
                //Clone
                T2DSceneObject newGhost = _creationQueue[0].Clone() as T2DSceneObject;

                //physics
                T2DPhysicsComponent physics = new T2DPhysicsComponent();
                newGhost.Components.AddComponent(physics);
                physics.Velocity = new Vector2(0.0f, -TorqueUtil.GetFastRandomFloat(_minMaxSpeed.X, _minMaxSpeed.Y));

                //Choose a random spot to emit this guy, but make sure it isn't the same
                //spot as the previous emmission.
                int randomEmitIndex = TorqueUtil.GetFastRandomInt(0, emmisionPoints.Count - 1);
                while (randomEmitIndex == _lastEmitIndex && emmisionPoints.Count > 1)
                {
                    randomEmitIndex = TorqueUtil.GetFastRandomInt(0, emmisionPoints.Count - 1);
                }

                //attach lifetime component
                LifetimeComponent lifetime = new LifetimeComponent();
                lifetime.LifeTime = 20f;
                newGhost.Components.AddComponent(lifetime);

                _lastEmitIndex = randomEmitIndex; //assign new index

                //set position
                newGhost.Position = emmisionPoints[randomEmitIndex];

                //set random angular velocity. During testing, the best range I found to be
                //enitrely satisfactory was between 0.25f and 1.25f.
                physics.AngularVelocity = TorqueUtil.GetFastRandomFloat(_angularVelocityRange.X, _angularVelocityRange.Y);

                //register
                TorqueObjectDatabase.Instance.Register(newGhost);
                //remove
                _creationQueue.RemoveAt(0);
                newGhost.IsPersistent = true;
            }
        }//end emit()

        /// <summary>
        /// Populates the emmisionPoints list.
        /// </summary>
        private void findEmissionPoints()
        {
            //this will get the absolute positions
            IEnumerable<T2DSceneObject> EmitPoints;
            EmitPoints = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            foreach (T2DSceneObject tso in EmitPoints)
            {
                if (tso.Name.IndexOf("Emit") > -1)
                {
                    //I'm going to add this manually for no real reason but it better
                    //explains what's going on:
                    this.emmisionPoints.Add(tso.Position);
                }
            }
        }//end findEmissionPoints

        #endregion

        /// <summary>
        /// Implements ITickObject interface. Interpolates between ProcessTick intervals
        /// </summary>
        /// <param name="k">An interpolation coefficient.</param>
        public virtual void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// Copy selected information from passed in Object. Not really used, but 
        /// extremely handy. Also not sure if necessarily.
        /// </summary>
        /// <param name="obj"> TorqueComponent object reference, use it to copy from other instance</param>
        /// <see cref="TorqueComponent.CopyTo"/>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Examines the ShapeMaterial of the passed in object and queues the
        /// matching ghost for emission.
        /// </summary>
        /// <param name="obj">T2DSceneObject whose shape decides which ghost is queued.</param>
        public void addToList(T2DSceneObject obj)
        {
            if (!obj.IsRegistered)
                return;
            //This object has to have a FSBodyComponent 
            FSBodyComponent fsb = obj.Components.FindComponent<FSBodyComponent>();
            if (fsb == null)
                return;
            //This body has to have a ShapeMaterial  assigned to it
            GarageGames.Torque.Materials.RenderMaterial myMaterial = fsb.ShapeMaterial;
            if (myMaterial == null)
                return;
            //Step through the list, if the name of the ShapeMaterial  contains "X"
            //we create a ghost object of type "X".
            string myName = myMaterial.Name;
            if (myName.IndexOf("hourglass") > -1)
                _creationQueue.Add(this._ghostHourglass);
            else if (myName.IndexOf("largeRect") > -1)
                _creationQueue.Add(this._ghostLargeRect);            
            else if (myName.IndexOf("miniBullet") > -1)
                _creationQueue.Add(this._ghostBullet);            
            else if (myName.IndexOf("smallRect") > -1)
                _creationQueue.Add(this._ghostSmallRect);
            else if (myName.IndexOf("sidewaysT") > -1)
                _creationQueue.Add(this._ghostSidewaysT);                    
            else if (myName.IndexOf("circleShape") > -1)            
                _creationQueue.Add(this._ghostCircle);
            else if (myName.IndexOf("yShape") > -1)
                _creationQueue.Add(this._ghostY);            
            else if (myName.IndexOf("squareShape") > -1)
                _creationQueue.Add(this._ghostSquare);            
            else if (myName.IndexOf("equa") > -1)
                _creationQueue.Add(this._ghostEqua);            
            else if (myName.IndexOf("fortyfive") > -1)
                _creationQueue.Add(this._ghost45);           
        }

        #region Destruction methods

        /// <summary>
        /// Implements TorqueComponent abstract method. Preforms object registration, sets a static
        /// ref for this object in xml, registers object with ITickable.
        /// </summary>
        /// <param name="owner">TorqueObject reference made available by TorqueComponent. Describes the owner object</param>
        /// <returns>A boolean value describing whether or not the call from the base class succeded.</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || (!(owner is T2DSceneObject)))
                return false;

            Instance = this;
            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }// end _OnRegister method

        /// <summary>
        /// Implements TorqueComponent abstract method.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Implements TorqueComponent abstract method.
        /// </summary>
        /// <param name="owner">The TorqueObject reference describing the object that owns this class</param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        #endregion
    }//end class GhostBackground
}//end namespace
